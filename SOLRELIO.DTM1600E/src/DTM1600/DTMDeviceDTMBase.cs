/*
 * Specializes EthernetIPDeviceDTMBase so that downloads run through a DTMDownloadManager and so
 * that the DTM remembers whether an upload has succeeded. OnUploadFinished sets the upload flag
 * from the upload result. WriteToStream saves the flag under the key "IsUploadPerformed" after the
 * base data, and ReadFromStream restores it after the base data is read, so the flag survives a
 * save and reload. The download manager reads this flag and refuses to download until an upload
 * has succeeded.
 */
using System;

using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.CIPDTM;

using NLog;
using SOLRELIO.Core;

namespace SOLRELIO.DTM1600
{
      public class DTMDeviceDTMBase : EthernetIPDeviceDTMBase
      {
            #region Private Members
            private readonly Logger _Log = LogManager.GetCurrentClassLogger();

            #endregion

            #region Constructors

            // Constructors
            public DTMDeviceDTMBase(Logger logger, SOLRELIO.DTM.IDPIDTMApplication solrelioApplication, System.String dtmDevTypeID, System.String activeXProgID) : base(logger, solrelioApplication, dtmDevTypeID, activeXProgID)
            {
                  // The logger passed in replaces the class logger created by the field
                  // initializer, so this class logs to the same logger given to the base.
                  _Log = logger;
            }

            #endregion

            #region Methods

            protected override void StartDownload(string invokeId, CancellationToken cancelToken)
            {
                  // Each download gets a new manager, wired to this DTM, the call's invoke id and
                  // the system tag; Start runs the whole download synchronously and reports the
                  // outcome through OnDownloadFinished.
                  DTMDownloadManager downloadManager = new DTMDownloadManager(_Log);
                  downloadManager.Dtm = this;
                  downloadManager.InvokeID = invokeId;
                  downloadManager.SystemTag = base._SystemTag;
                  downloadManager.Start(cancelToken);
            }

            protected override bool ReadFromStream(ReadPersistManager persistManager)
            {
                  bool ret = base.ReadFromStream(persistManager);
                  Object value = null;
                  // The key must match the one written by WriteToStream; the value was stored as
                  // the flag's ToString text, which Convert.ToBoolean parses back.
                  ret = persistManager.Read("IsUploadPerformed", ref value);
                  /* Abort if there is a failure */
                  if (ret == false)
                  {
                        // On a failed read the flag keeps whatever value it had.
                        return ret;
                  }
                  _IsUploadedPerformed = Convert.ToBoolean(value);
                  return ret;
            }

            protected override bool WriteToStream(WritePersistManager persistManager)
            {
                  base.WriteToStream(persistManager);
                  return persistManager.Write("IsUploadPerformed", IsUploadedPerformed.ToString());
            }

            public override void OnUploadFinished(string invokeId, bool result)
            {
                  base.OnUploadFinished(invokeId, result);

                  if (result == true)
                  {
                        // A successful upload sets the flag and any failed upload clears it, so a
                        // later download is refused until a new upload succeeds.
                        _IsUploadedPerformed = true;
                  }
                  else
                  {
                        _IsUploadedPerformed = false;
                  }
            }
            #endregion
      }
}
