/*
 * Extends the HART device DTM with two things: a download step run by the 5700 download manager,
 * and a flag recording whether an upload succeeded. The flag is set when an upload finishes,
 * written to the persistence stream and read back from it.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.HARTDTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using Jigfdt.Fdt100;

namespace SOLRELIO.DTM5700
{
    public class DTM5700DeviceDTMBase : HartDeviceDTMBase
    {
        ILogger _Log;
        public DTM5700DeviceDTMBase(ILogger logger, IDPIDTMApplication solrelioApplication, string dtmDevTypeID, string activeXProgID)
            : base(logger, solrelioApplication, dtmDevTypeID, activeXProgID)
        {
            _Log = logger;

        }

        /// <summary>
        /// Each download gets a new manager bound to this DTM, the caller's invoke ID and the
        /// current system tag. Starting it with the caller's token lets the download be cancelled
        /// from outside.
        /// </summary>
        protected override void StartDownload(string invokeId, CancellationToken cancelToken)
        {
            DownloadManager downloadManager = new DTM5700DownloadManager(_Log)
            {
                Dtm = this,
                InvokeID = invokeId,
                SystemTag = _SystemTag
            };

            downloadManager.Start(cancelToken);
        }

        protected override bool ReadFromStream(ReadPersistManager persistManager)
        {
            var ret = base.ReadFromStream(persistManager);

            object obj = null;
            // The method's result is taken from this read. If the flag cannot be read, false is
            // returned and _IsUploadedPerformed keeps its previous value.
            ret = persistManager.Read("IsUploadPerformed", ref obj);

            if (!ret) { return ret; }
            // WriteToStream stores bool.ToString(), which is "True" or "False", and
            // Convert.ToBoolean parses either one back.
            _IsUploadedPerformed = Convert.ToBoolean(obj);
            return ret;
        }

        protected override bool WriteToStream(WritePersistManager persistManager)
        {
            // The base state is written before the flag, and the method returns only the result of
            // the flag write.
            base.WriteToStream(persistManager);
            return persistManager.Write("IsUploadPerformed", IsUploadedPerformed.ToString());
        }

        public override void OnUploadFinished(string invokeId, bool result)
        {
            base.OnUploadFinished(invokeId, result);
            // The flag follows the result of the latest upload, so a failed upload clears it.
            _IsUploadedPerformed = result;
        }
    }
}
