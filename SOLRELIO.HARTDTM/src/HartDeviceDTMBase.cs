/*
 * Gives the HART device DTMs a DeviceDTMBase whose downloads are run by a HartDownloadManager.
 */
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.HARTDTM
{
    /// <summary>
    /// Device DTM core of the HART DTMs: downloads run a HartDownloadManager.
    /// </summary>
    public class HartDeviceDTMBase : DeviceDTMBase
    {
        public HartDeviceDTMBase(ILogger logger, IDPIDTMApplication solrelioApplication, string dtmDevTypeID, string activeXProgID)
            : base(logger, solrelioApplication, dtmDevTypeID, activeXProgID)
        {
        }

        protected override void StartDownload(string invokeId, CancellationToken cancelToken)
        {
            // Each download gets a new manager, with this DTM, the invoke id and the system tag
            // set before Start.
            DownloadManager downloadManager = new HartDownloadManager(_Log)
            {
                Dtm = this,
                InvokeID = invokeId,
                SystemTag = _SystemTag
            };
            downloadManager.Start(cancelToken);
        }
    }
}
