using NLog;
using SOLRELIO.DTM;

namespace SOLRELIO.CIPDTM
{
    /// <summary>
    /// Device DTM core of the EtherNet/IP DTMs. The CIP frames travel through the application's
    /// EtherNet/IP channel, which DeviceDTMBase hands the frame's communication events; the product
    /// DTM core starts its own download manager (StartDownload).
    /// </summary>
    public abstract class EthernetIPDeviceDTMBase : DeviceDTMBase
    {
        protected EthernetIPDeviceDTMBase(Logger logger, IDPIDTMApplication solrelioApplication, string dtmDevTypeID, string activeXProgID)
            : base(new SOLRELIO.Util.Logger(logger), solrelioApplication, dtmDevTypeID, activeXProgID)
        {
        }
    }
}
