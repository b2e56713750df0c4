using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.HARTDTM
{
    /// <summary>
    /// Download manager of the HART DTMs; the download itself is DownloadManager's.
    /// </summary>
    public class HartDownloadManager : DownloadManager
    {
        public HartDownloadManager(ILogger logger)
            : base(logger)
        {
        }
    }
}
