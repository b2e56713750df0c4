using NLog;
using SOLRELIO.DTM;

namespace SOLRELIO.CIPDTM
{
    /// <summary>
    /// Download manager of the EtherNet/IP DTMs; the download itself is DownloadManager's. The
    /// product managers log through the NLog logger they are given.
    /// </summary>
    public class CIPDownloadManager : DownloadManager
    {
        protected new Logger _Log;

        public CIPDownloadManager(Logger logger)
            : base(new SOLRELIO.Util.Logger(logger))
        {
            _Log = logger;
        }
    }
}
