/*
 * Specializes the HART device DTM for this device family. It builds the DTM information XML from a
 * packaged resource and the application's device definitions, and starts downloads through
 * OrionDownloadManager. It also remembers whether an upload has completed. That flag is set in
 * OnUploadFinished, saved and restored under the key IsUploadPerformed, and read by the download
 * manager, which refuses to download while it is false.
 */
using SOLRELIO.DTM;
using SOLRELIO.DTM.Parsers;
using SOLRELIO.HARTDTM;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrion
{
    public class OrionHARTDeviceDTMBase : HartDeviceDTMBase
    {
        public OrionHARTDeviceDTMBase(ILogger logger, IDPIDTMApplication solrelioDtmApp, String dtmDevTypeID, String activeXProgID) : base(logger, solrelioDtmApp, dtmDevTypeID, activeXProgID)
        {
            _Log = logger;
        }

        /// <summary>
        /// Builds the information in steps: load the packaged GetInformation XML, stamp the FDT
        /// version, fill version information from the default device definition, then add one
        /// device type per definition; any failure before the last step returns an empty string,
        /// never partial XML.
        /// </summary>
        protected override String HandleGetInformation()
        {
            String dtmInfoXml = String.Empty;

            // Only the seven listed DTM states may produce information; any other state logs and
            // returns empty.
            if (DTMState.Offline != _DtmState && DTMState.Active != _DtmState && DTMState.Connected != _DtmState
                         && DTMState.Online != _DtmState && DTMState.Overview != _DtmState && DTMState.D2DComm != _DtmState && DTMState.Uploaded != _DtmState)
            {
                _Log.Error(String.Format("OrionHARTDeviceDTMBase::HandleGetInformation: State machine Failed. current DTM State = {0}. Returning Empty DTM Information.", _DtmState));
                return dtmInfoXml;
            }

            if (_SOLRELIOApp == null)
            {

                _Log.Error("OrionHARTDeviceDTMBase::HandleGetInformation: _SOLRELIOApp pointer is null. Failed to get Device Registry. Returning Empty DTM Information");
                return dtmInfoXml;
            }

            String filePath = GetResourcePath("GetInformation");
            if (String.IsNullOrEmpty(filePath))
            {
                _Log.Error("OrionHARTDeviceDTMBase::HandleGetInformation: Failed to get DTM Information xml from resource package. Returning Empty DTM Information");
                return dtmInfoXml;
            }

            DtmInformation dtmInformation = new DtmInformation(_FrameSchemaPath,_FdtReleaseVersion, _SOLRELIOApp.Package, _Log);

            if (dtmInformation.LoadFromFile(filePath) == false)
            {
                _Log.Error("OrionHARTDeviceDTMBase::HandleGetInformation: Failed to load DtmInformation xml. Returning Empty DTM Information");
                return dtmInfoXml;
            }

            if (dtmInformation.UpdateFDTVersion(_FdtMajorVersion, _FdtMinorVersion, _FdtReleaseVersion, _FdtBuildVersion) == false)
            {
                _Log.Error("OrionHARTDeviceDTMBase::HandleGetInformation: Failed to update FDTVersion. Returning Empty DTM Information");
                return dtmInfoXml;
            }

            DTMDeviceDefinition deviceDefinition = _SOLRELIOApp.GetDefaultDeviceDefinition();

            // A missing default definition returns empty without logging.
            if (deviceDefinition == null)
                return dtmInfoXml;

            if (dtmInformation.UpdateFDTVersionInformation(deviceDefinition.Name, deviceDefinition.Vendor, deviceDefinition.Version, deviceDefinition.Descriptor, deviceDefinition.Date) == false)
            {
                _Log.Error("OrionHARTDeviceDTMBase::HandleGetInformation: Failed to update FDT Verion information. Returning Empty DTM Information");
                return dtmInfoXml;
            }

            foreach(DTMDeviceDefinition deviceDef in _SOLRELIOApp.GetDeviceDefinitions())
            {
                if (deviceDef == null)
                    continue;
                // With an FDT release version of 0, each definition's ClassificationId is
                // overwritten with dtmSpecific before it is added.
                if (_FdtReleaseVersion == 0)
                {
                    deviceDef.ClassificationId = "dtmSpecific";
                }
                // A definition that cannot be added is logged and skipped, and the rest still go
                // into the XML.
                if (dtmInformation.AddDeviceDtmType(deviceDef, _SmallIconPath, _DTMInfo.DtmDevTypeID) == false)
                {
                    _Log.Error(String.Format("OrionHARTDeviceDTMBase::HandleGetInformation: Failed add Device DTM Type for the device definition {0}.", deviceDef.Name));
                }
            }

            dtmInfoXml = dtmInformation.Build();
            _Log.Info(String.Format("OrionHARTDeviceDTMBase::HandleGetInformation: Returning DTMInformation {0} ", dtmInfoXml));
            return dtmInfoXml;
        }

        protected override void StartDownload(string invokeId, SOLRELIO.DTM.CancellationToken cancelToken)
        {
            // The manager runs synchronously on the calling thread and reports back through
            // OnDownloadFinished on this DTM.
            var downloadManager = new OrionDownloadManager(_Log) { Dtm = this, InvokeID = invokeId, SystemTag = _SystemTag };
            downloadManager.Start(cancelToken);
        }

        protected override Boolean ReadFromStream(DTM.ReadPersistManager persistManager)
        {
            Boolean result = base.ReadFromStream(persistManager);
            object value = null;
            // The base result is replaced by the result of reading IsUploadPerformed, so a stream
            // without that key returns false and leaves the flag unchanged.
            result = persistManager.Read("IsUploadPerformed", ref value);
            if (!result)
            {
                return result;
            }
            // The value is stored as the text of a bool, such as True, which Convert.ToBoolean
            // parses back.
            _IsUploadedPerformed = Convert.ToBoolean(value);
            return result;
        }

        protected override Boolean WriteToStream(DTM.WritePersistManager persistManager)
        {
            // The return value comes only from the IsUploadPerformed write; the base call's result
            // is not used.
            base.WriteToStream(persistManager);

            //persist IsUploadPerformed
            return persistManager.Write("IsUploadPerformed", IsUploadedPerformed.ToString());
        }
        public override void OnUploadFinished(string invokeId, bool result)
        {
            base.OnUploadFinished(invokeId, result);
            // The flag follows each upload's result, so a failed upload clears a flag set by an
            // earlier successful one.
            _IsUploadedPerformed = result;
        }
    }
}
