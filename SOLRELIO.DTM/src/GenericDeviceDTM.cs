/*
 * Implements the FDT device DTM COM interfaces as an abstract base. Almost every interface member
 * forwards its arguments to the DeviceDTMBase core in _DtmBase and returns the core's result
 * unchanged. ReadSync, ReadDispatcherSync and WriteSync add a translation layer: they deserialize
 * XML request strings into typed collections, call the core, and serialize the typed results back
 * into XML strings. Subclasses supply the logger, the Initialize step and the language and package
 * hooks. The constructor calls InitializeLogger. The persistence InitNew and Load paths call
 * Initialize before the core sees the call.
 */
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;

using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;
using NLog;

namespace SOLRELIO.DTM
{

    /// <summary>
    /// Abstract because InitializeLogger, Initialize, OnLanguageChanged,
    /// NotifyActiveXOnOnlineStateChanged, OnUploadFinished and GetPackageAssemblyInfo have no body
    /// here; a concrete DTM must provide all six.
    /// </summary>
    public abstract class GenericDeviceDTM : IGenericDeviceDTM
    {


        //--------------------------------------------------------------------
        protected DeviceDTMBase _DtmBase;

        /// <summary>
        /// Read-only view of the same core object held in _DtmBase; OnDisconnectResponse reaches
        /// the core through this property rather than the field.
        /// </summary>
        public DeviceDTMBase DtmBase
        {
            get { return _DtmBase; }
        }

        protected string _DTMPath = string.Empty;


        /// <summary>
        /// Assigned by a field initializer, so it already exists when the constructor calls
        /// InitializeLogger. Every message this class writes, including those routed through Log,
        /// goes to this logger rather than to _Log.
        /// </summary>
        protected NLog.Logger _ClassLogger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The product DTM's logger, created by its InitializeLogger.
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log;

 

        //--------------------------------------------------------------------
        /// <summary>
        /// DTM Constructor
        /// </summary>
        public GenericDeviceDTM()
        {

            //Initialize Logger
            this.InitializeLogger();

  


        }//end of constructor


        //--------------------------------------------------------------------
        // Functions related to IDTM.cs Implementation.
        //--------------------------------------------------------------------
        bool IDtm.Environment(string systemTag, Jigfdt.Fdt100.IFdtContainer container)
        {
            // Like the other IDtm members, this passes its arguments straight to the core and
            // returns the core's bool; there is no null check, so _DtmBase must be assigned before
            // the container calls in.
            return _DtmBase.IDtm_Environment(systemTag, container);
        }
        bool IDtm.PrepareToRelease()
        {
            return _DtmBase.IDtm_PrepareToRelease();
        }
        bool IDtm.InitNew(string deviceType)
        {
            return _DtmBase.IDtm_InitNew(deviceType);
        }
        bool IDtm.Config(string userInfo)
        {
            return _DtmBase.IDtm_Config(userInfo);
        }  
        bool IDtm.SetCommunication(Jigfdt.Fdt100.IFdtCommunication communication)
        {
            return _DtmBase.IDtm_SetCommunication(communication);
        }
        bool IDtm.PrepareToReleaseCommunication()
        {
            return _DtmBase.IDtm_PrepareToReleaseCommunication();
        }
        bool IDtm.ReleaseCommunication()
        {
            return _DtmBase.IDtm_ReleaseCommunication();
        }
        bool IDtm.PrepareToDelete()
        {
            return _DtmBase.IDtm_PrepareToDelete();
        }
        bool IDtm.SetLanguage(int languageId)
        {
            // The core handles the new language id first, so the subclass hook runs after the core
            // has processed it.
            bool result = _DtmBase.IDtm_SetLanguage(languageId);
            // The hook runs whatever the core returned, so subclasses are notified even when the
            // core reports false.
            OnLanguageChanged(languageId);
            return result;
        }
        string IDtm.GetFunctions(string operationPhaseXML)
        {
            return _DtmBase.IDtm_GetFunctions(operationPhaseXML);
        }
        bool IDtm.InvokeFunctionRequest(string invokeId, string functionXML)
        {
            return _DtmBase.IDtm_InvokeFunctionRequest(invokeId, functionXML);
        }
        bool IDtm.PrivateDialogEnabled(bool enabled)
        {
            return _DtmBase.IDtm_PrivateDialogEnabled(enabled);
        }
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        // Functions related to IDTMInformation.cs Implementation.
        //--------------------------------------------------------------------
        string IDtmInformation.GetInformation()
        {
            return _DtmBase.IDtmInformation_GetInformation();
        }

        //--------------------------------------------------------------------
        // Functions related to UCOMIPersistPropertyBag.cs Implementation.
        //--------------------------------------------------------------------
        void UCOMIPersistPropertyBag.InitNew()
        {
            // The subclass's Initialize runs before the core's InitNew, so anything the core needs
            // from the subclass must be ready by the time Initialize returns.
            Initialize();
            // Both the property-bag InitNew and the stream InitNew end in this same core method.
            _DtmBase.IDtm_UCOMIPersistPropertyBag_InitNew();
        }
        void UCOMIPersistPropertyBag.Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog)
        {
            // As with InitNew, Initialize runs before the core reads the property bag.
            Initialize();
            _DtmBase.IDtm_UCOMIPersistPropertyBag_Load(pPropBag, pErrorLog);
        }
        void UCOMIPersistPropertyBag.Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties)
        {
            // Logged at Warn level on every save, so these entries appear even when only warnings
            // are enabled.
            _ClassLogger.Warn("GenericDeviceDTM::UCOMIPersistPropertyBag.Save");
            // Save does not call Initialize; it assumes an earlier InitNew or Load has already
            // prepared the object.
            _DtmBase.IDtm_UCOMIPersistPropertyBag_Save(pPropBag, fClearDirty, fSaveAllProperties);
        }
        void UCOMIPersistPropertyBag.GetClassID(out System.Guid pClassID)
        {
            _ClassLogger.Warn("GenericDeviceDTM::UCOMIPersistPropertyBag.GetClassID");
            _DtmBase.IDtm_UCOMIPersistPropertyBag_GetClassID(out pClassID);
        }

        //--------------------------------------------------------------------
        // Functions related to UCOMIPersist.cs Implementation.
        //--------------------------------------------------------------------
        void UCOMIPersist.GetClassID(out System.Guid pClassID)
        {
            _ClassLogger.Warn("GenericDeviceDTM::UCOMIPersist.GetClassID");
            // UCOMIPersist and UCOMIPersistPropertyBag both ask the same core method, so the two
            // interfaces return the same class id.
            _DtmBase.IDtm_UCOMIPersistPropertyBag_GetClassID(out pClassID);
        }
        //--------------------------------------------------------------------
        // Functions related to UCOMIPersistStreamInit.cs Implementation.
        //--------------------------------------------------------------------
        void UCOMIPersistStreamInit.GetClassID(out System.Guid pClassID)
        {
            // The stream-init interface has its own core method for the class id, unlike the two
            // persistence interfaces above.
            _DtmBase.IDtm_UCOMIPersistStreamInit_GetClassID(out pClassID);
        }
        void UCOMIPersistStreamInit.GetSizeMax(out long pcbSize)
        {
            // The maximum stream size comes from the core unchanged.
            _DtmBase.IDtm_UCOMIPersistStreamInit_GetSizeMax(out pcbSize);
        }
        void UCOMIPersistStreamInit.InitNew()
        {
            // Same order as the property-bag InitNew: the subclass's Initialize first, then the
            // shared core InitNew.
            Initialize();
            _DtmBase.IDtm_UCOMIPersistPropertyBag_InitNew();
        }
        int UCOMIPersistStreamInit.IsDirty()
        {
            // The int from the core is returned to COM as is.
            return _DtmBase.IDtm_UCOMIPersistStreamInit_IsDirty();
        }
        void UCOMIPersistStreamInit.Load(System.Runtime.InteropServices.UCOMIStream pStream)
        {
            // Initialize runs before the core reads the stream, matching the property-bag Load.
            Initialize();
            _DtmBase.IDtm_UCOMIPersistStreamInit_Load(pStream);
        }
        void UCOMIPersistStreamInit.Save(System.Runtime.InteropServices.UCOMIStream pStream, bool fClearDirty)
        {
            // Like the property-bag Save, this does not call Initialize.
            _DtmBase.IDtm_UCOMIPersistStreamInit_Save(pStream, fClearDirty);
        }

 
        #region "IDTMImportExport.cs Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMImportExport.cs Implementation.
        //--------------------------------------------------------------------
        bool IDtmImportExport.Export(System.Runtime.InteropServices.UCOMIStream stream)
        {

            // Export and Import are the only IDtm-family members here that check _DtmBase; without
            // a core they report false instead of forwarding.
            bool rtVal = false;
            if (_DtmBase != null)
            {
                // The core writes the export data to the given stream and supplies the return
                // value.
                rtVal = _DtmBase.HandleExport(stream);
            }
            return rtVal;
 

        }
        bool IDtmImportExport.Import(System.Runtime.InteropServices.UCOMIStream stream)
        {
            bool rtVal = false;
            if (_DtmBase != null)
            {
                // The core reads the import data from the stream and decides the result.
                rtVal = _DtmBase.HandleImport(stream);
            }
            return rtVal;
           
        }
        #endregion

        #region "Device Operations"
        //--------------------------------------------------------------------
        public int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // Starts as Bad so that each early return below reports Bad without further
            // assignment.
            StatusCode status = StatusCode.Bad;
            // Both outputs are set before any return because C# requires out parameters to be
            // assigned; after a failed parse they stay empty strings.
            result = string.Empty;
            diagInfo = string.Empty;

            ItemCollection items = null;

            // The items are parsed before the context. If they fail, the context is never parsed
            // and the method returns Bad.
            object outdata = this.Deserialize(itemsToRead, typeof(ItemCollection));

            // The type test also rejects the null that Deserialize returns for empty input or a
            // missing type.
            if (outdata is ItemCollection)
            {
                items = outdata as ItemCollection;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::ReadSync: Failed to Deserialize itemsToRead Data,Returning Bad StatusCode");
                return status.Code;
            }


            DTMOperationContext opContext = null;
            // The context is parsed second, with the same rules: empty or unparseable text makes
            // the method return Bad.
            outdata = this.Deserialize(context, typeof(DTMOperationContext));
            if (outdata is DTMOperationContext)
            {
                opContext = outdata as DTMOperationContext;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::ReadSync: Failed to Deserialize context Data, returning Bad StatusCode");
                return status.Code;
            }

            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diag = null;

            // Only this core call can change the status; both collections come back through the
            // out parameters.
            status = _DtmBase.Read(opContext, items, out values, out diag);

            // If the core leaves values or diag null, Serialize returns an empty string for that
            // output rather than XML.
            result = this.Serialize(typeof(ItemValueResultCollection), values);
            diagInfo = this.Serialize(typeof(DiagnosticInfoCollection), diag);
            

            // The int code of the StatusCode, not the object, is what callers receive.
            return status.Code;
 
        }

        //--------------------------------------------------------------------
        public int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            // Same steps as ReadSync (items first, then context, then the core Read) and the same
            // outputs; only the logged method name differs.
            StatusCode status = StatusCode.Bad;
            result = string.Empty;
            diagInfo = string.Empty;

            ItemCollection items = null;

            // Empty or unparseable text for the items makes the method return Bad before the
            // context is looked at.
            object outdata = this.Deserialize(itemsToRead, typeof(ItemCollection));


            if (outdata is ItemCollection)
            {
                items = outdata as ItemCollection;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::ReadDispatcherSync: Failed to Deserialize itemsToRead Data,Returning Bad StatusCode");
                return status.Code;
            }

            DTMOperationContext opContext = null;
            outdata = this.Deserialize(context, typeof(DTMOperationContext));
            if (outdata is DTMOperationContext)
            {
                opContext = outdata as DTMOperationContext;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::ReadDispatcherSync: Failed to Deserialize context Data,Returning Bad StatusCode");
                return status.Code;
            }

            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diag = null;


            // The status from the core replaces the Bad default, as in ReadSync.
            status = _DtmBase.Read(opContext, items, out values, out diag);


            // The output strings are serialized the same way as in ReadSync, so a null collection
            // from the core yields an empty string.
            result = this.Serialize(typeof(ItemValueResultCollection), values);
            diagInfo = this.Serialize(typeof(DiagnosticInfoCollection), diag);


            return status.Code;


        }

        //--------------------------------------------------------------------
        public int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
 

            // WriteSync follows the ReadSync pattern but reads an ItemValueCollection (items with
            // values to write) and returns an ItemResultCollection.
            StatusCode status = StatusCode.Bad;
            results = string.Empty;
            diagInfo = string.Empty;


            ItemValueCollection items = null;
            // The items to write are parsed first; empty or unparseable text returns Bad before
            // the context is parsed.
            object outdata = this.Deserialize( itemsToWrite, typeof(ItemValueCollection));
          
            if (outdata is ItemValueCollection)
            {
                items = outdata as ItemValueCollection;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::WriteSync: Failed to Deserialize itemsToWrite Data,Returning Bad StatusCode");
                return status.Code;
            }


            DTMOperationContext opContext = null;
            // The context is parsed after the items, and a failure here also returns Bad with both
            // outputs empty.
            outdata = this.Deserialize(context, typeof(DTMOperationContext));
            if (outdata is DTMOperationContext)
            {
                opContext = outdata as DTMOperationContext;
            }
            else
            {
                _ClassLogger.Error("GenericDeviceDTM::WriteSync: Failed to Deserialize context Data,Returning Bad StatusCode");
                return status.Code;
            }

            ItemResultCollection itemResults = null;
            DiagnosticInfoCollection diag = null;


            // The core performs the write; the per-item results and diagnostics come back through
            // the out parameters.
            status = _DtmBase.Write(opContext, items, out itemResults, out diag);


            // Null per-item results from the core serialize to an empty string, the same value
            // used after a parse failure.
            results = this.Serialize( typeof(ItemResultCollection), itemResults);
            diagInfo = this.Serialize(typeof(DiagnosticInfoCollection),diag);
            

            return status.Code;
        }
        #endregion

        #region "IDTMEvents Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMEvents.cs Implementation.
        //--------------------------------------------------------------------
        void IFdtEvents.OnChildParameterChanged(string systemTag)
        {
            // Container events are forwarded to the core without any null check on _DtmBase.
            _DtmBase.IFdtEvents_OnChildParameterChanged(systemTag);
        }
        void IFdtEvents.OnLockDataSet(string systemTag, string userName)
        {
            _DtmBase.IFdtEvents_OnLockDataSet(systemTag, userName);
        }
        void IFdtEvents.OnParameterChanged(string systemTag, string parameter)
        {
            _DtmBase.IFdtEvents_OnParameterChanged(systemTag, parameter);
        }
        bool IFdtEvents.OnUnlockDataSet(string systemTag, string userName)
        {
            // OnUnlockDataSet is the only event here that returns a value; the core's bool goes
            // back to the caller.
            return _DtmBase.IFdtEvents_OnUnlockDataSet(systemTag, userName);
        }
        #endregion

        #region "IDTMCommunicationEvents Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMCommunicationEvents.cs Implementation.
        //--------------------------------------------------------------------
        void IFdtCommunicationEvents.OnAbort(string communicationReference)
        {
            _DtmBase.IFdtCommunicationEvents_OnAbort(communicationReference);
        }
        void IFdtCommunicationEvents.OnConnectResponse(string invokeId, string response)
        {
            _DtmBase.IFdtCommunicationEvents_OnConnectResponse(invokeId, response);
        }
        void IFdtCommunicationEvents.OnDisconnectResponse(string invokeId, string response)
        {
            // Reaches the core through the DtmBase property; it reads the same _DtmBase field as
            // the neighbouring handlers.
            DtmBase.IFdtCommunicationEvents_OnDisconnectResponse(invokeId, response);
        }
        void IFdtCommunicationEvents.OnTransactionResponse(string invokeId, string response)
        {
            // Transaction responses go to the core together with the invokeId, which the core can
            // use to match each response to its request.
            _DtmBase.IFdtCommunicationEvents_OnTransactionResponse(invokeId, response);
        }
        #endregion

        #region "IDTMDocumentation Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMDocumentation.cs Implementation.
        //--------------------------------------------------------------------
        string IDtmDocumentation.GetDocumentation(string functionCall)
        {
            // The documentation string is produced entirely by the core.
            return _DtmBase.IDtmDocumentation_GetDocumentation(functionCall);
        }
        #endregion

        #region "IDTMDiagnosis.cs Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMDiagnosis.cs Implementation.
        //--------------------------------------------------------------------
        bool IDtmDiagnosis.Compare()
        {
            // The offline compare members pass through to the core; any ordering among
            // InitCompare, Compare and ReleaseCompare is up to the core.
            return _DtmBase.IDtmDiagnosis_Compare();
        }
        bool IDtmDiagnosis.InitCompare(string systemTag)
        {
            return _DtmBase.IDtmDiagnosis_InitCompare(systemTag);
        }
        bool IDtmDiagnosis.ReleaseCompare()
        {
            return _DtmBase.IDtmDiagnosis_ReleaseCompare();
        }
        bool IDtmDiagnosis.Verify()
        {
            return _DtmBase.IDtmDiagnosis_Verify();
        }
        #endregion

        #region "IDTMActiveXInformation Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMActiveXInformation.cs Implementation.
        //--------------------------------------------------------------------        
        string IDtmActiveXInformation.GetActiveXGuid(string functionCall)
        {
            // The GUID and ProgID for a function call both come from the core.
            return _DtmBase.IDtmActiveXInformation_GetActiveXGuid(functionCall);
        }
        string IDtmActiveXInformation.GetActiveXProgId(string functionCall)
        {
            return _DtmBase.IDtmActiveXInformation_GetActiveXProgId(functionCall);
        }
        #endregion

        #region "IDTMParameter Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMParameter.cs Implementation.
        //--------------------------------------------------------------------
        string IDtmParameter.GetParameters(string parameterPath)
        {
            // Parameter reads and writes use the core's FDT XML handling, with no translation in
            // this class.
            return _DtmBase.IDtmParameter_GetParameters(parameterPath);
        }
        bool IDtmParameter.SetParameters(string parameterPath, string FdtXmlDocument)
        {
            return _DtmBase.IDtmParameter_SetParameters(parameterPath, FdtXmlDocument);
        }
        #endregion

        #region "IDTMOnlineParameter implementation"
        //--------------------------------------------------------------------
        // Functions related to IDTMOnlineParameter.cs Implementation.
        //--------------------------------------------------------------------
        bool IDtmOnlineParameter.CancelAction(string invokeId)
        {
            // The invokeId passed here is the one the container used for the download or upload
            // request below.
            return _DtmBase.IDtmOnlineParameter_CancelAction(invokeId);
        }
        bool IDtmOnlineParameter.DownloadRequest(string invokeId, string parameterPath)
        {
            return _DtmBase.IDtmOnlineParameter_DownloadRequest(invokeId, parameterPath);
        }
        bool IDtmOnlineParameter.UploadRequest(string invokeId, string parameterPath)
        {
            return _DtmBase.IDtmOnlineParameter_UploadRequest(invokeId, parameterPath);
        }
        #endregion

        #region "IDTMOnlineDiagnosis Implementation"
        //--------------------------------------------------------------------
        // Functions related to  IDTMOnlineDiagnosis.cs Implementation.
        //--------------------------------------------------------------------
        string IDtmOnlineDiagnosis.Compare()
        {
            // Online compare and device status return the core's string unchanged.
            return _DtmBase.IDtmOnlineDiagnosis_Compare();
        }
        string IDtmOnlineDiagnosis.GetDeviceStatus()
        {
            return _DtmBase.IDtmOnlineDiagnosis_GetDeviceStatus();
        }
        #endregion

        //--------------------------------------------------------------------
        // Functions related to IGenericAuditTrail.cs Implentation.
        //--------------------------------------------------------------------
        #region "Audit Trail,IGenericAuditTrail.cs"
        /// <summary>
        ///  Start Sequence of Audit Trail - IGenericAuditTrail.cs 
        /// </summary>
        public bool StartAuditSequence()
        {
            // Starts an audit sequence in the core; EndAuditSequence closes it, and the core
            // decides what happens between the two calls.
            return _DtmBase.IGenericAuditTrail_StartAuditSequence();
        }


        /// <summary>
        ///  End Sequence of Audit Trail - IGenericAuditTrail.cs
        /// </summary>
        public bool EndAuditSequence()
        {
            return _DtmBase.IGenericAuditTrail_EndAuditSequence();
        }


        /// <summary>
        /// Log an event    - 
        /// </summary>
        public void AuditTrailEvent(string logEntry)
        {
            // Each entry goes to the core's audit trail, not to this class's logger.
            _DtmBase.IGenericAuditTrail_AuditTrailEvent(logEntry);
        }
        #endregion

        #region "IDtmChannel Implementation"
        //--------------------------------------------------------------------
        // Functions related to IDtmChannel.cs Implementation.
        //--------------------------------------------------------------------
        IFdtChannelCollection IDtmChannel.GetChannels()
        {
            // The channel collection is built by the core.
            return _DtmBase.IDtmChannel_GetChannels();
        }
        #endregion

        #region "Utility Functions"
        //--------------------------------------------------------------------
        /// <summary>
        /// Serializes the specified object.
        /// </summary>
        /// <param name="type">The type of object that is to be serialized.</param>
        /// <param name="instance">The pointer to the serializable object.</param>
        /// <returns>Serialized XML as String</returns>
        protected string Serialize(Type type, object instance)
        {
            // Starts empty and is returned unchanged on either null check below.
            string rtVal = string.Empty;

            // A null type or a null instance is logged and turns into an empty string, which looks
            // the same to callers as a serialized null result in ReadSync and WriteSync.
            if (type == null)
            {
                _ClassLogger.Error("GenericDeviceDTM::Serialize: Couldn't find the Type, type attribute is NULL, Returning an Empty String");
                return rtVal;
            }

            if (instance == null)
            {
                _ClassLogger.Error("GenericDeviceDTM::Serialize: instance Pointer is NULL, Returning an Empty String");
                return rtVal;
            }


            // A new serializer is built for each call, from the type argument rather than the
            // instance's runtime type.
            XmlSerializer serializer = new XmlSerializer(type);

            XmlWriterSettings settings = new XmlWriterSettings();
            // Because the XmlWriter writes into a StringWriter, it takes its encoding from that
            // writer, which is UTF-16.
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = false;
            // Character checking is turned off here and in Deserialize, so text containing
            // characters that XML would reject can be written and read back without an exception.
            settings.CheckCharacters = false;
            // The XML declaration is kept, so every non-empty result starts with one.
            settings.OmitXmlDeclaration = false;



            using (StringWriter textWriter = new StringWriter())
            {
                // The inner XmlWriter must be disposed, which flushes it, before the StringWriter
                // is read; reading inside this block could return partial XML.
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, instance);

                }
                // Runs after the XmlWriter's using block has closed, so the StringWriter holds the
                // complete document.
                rtVal = textWriter.ToString();
            }

            return rtVal;
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Deserializes the specified stream into an object of the specified type.
        /// </summary>
        /// <param name="serializedData">The XML serialized string</param>
        /// <param name="type">The type of object that is to be deserialized.</param>
        /// <returns>A new object of the specified type.  The object will need cast into its actual type.
        ///          This function returns NULL if an error is encountered.
        /// </returns>
        protected object Deserialize(string serializedData, Type type)
        {
            // Stays null on either precondition failure. Callers such as ReadSync then see a null
            // and treat it as a failed parse.
            object rtVal = null;

            // Null and "" are both treated as missing input; each is logged and null is returned.
            if (string.IsNullOrEmpty(serializedData))
            {
                _ClassLogger.Error("GenericDeviceDTM::Deserialize: serializedData is Empty, Returning NULL object");
                return rtVal;
            }

            if (type == null)
            {
                _ClassLogger.Error("GenericDeviceDTM::Deserialize: Culdn't find the Type, type Pointer is NULL, Returning NULL object");
                return rtVal;
            }


            XmlReaderSettings settings = new XmlReaderSettings();
            // Matches CheckCharacters in Serialize, so strings that Serialize produced with such
            // characters can be read back.
            settings.CheckCharacters = false;

            using (StringReader stringReader = new StringReader(serializedData))
            {

                using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(type);
                    // XmlSerializer throws InvalidOperationException for text it cannot map to the
                    // type; nothing in this method catches it, so it reaches the caller.
                    rtVal = serializer.Deserialize(xmlReader);
                    xmlReader.Close();
                }

            }

            return rtVal;
        }
        #endregion

        #region "Log Functions"
        /// <summary>
        /// Maps a level name to an _ClassLogger call; names are matched exactly and are
        /// case-sensitive.
        /// </summary>
        public void Log(string logType, string message)
        {
            // A null or unmatched logType, such as "warning" in lower case, matches no case and
            // the message is dropped without any log entry.
            switch (logType)
            {
                case "Debug":
                    _ClassLogger.Debug(message);
                    break;
                case "Info":
                    _ClassLogger.Info(message);
                    break;
                case "Warning":
                    _ClassLogger.Warn(message);
                    break;
                case "Error":
                    _ClassLogger.Error(message);
                    break;
                case "Fatal":
                    _ClassLogger.Fatal(message);
                    break;
                // EnterBlock and LeaveBlock have no level of their own and are both written at
                // Warn.
                case "EnterBlock":
                    _ClassLogger.Warn(message);
                    break;
                case "LeaveBlock":
                    _ClassLogger.Warn(message);
                    break;
            }
        }


        #endregion

        #region "Abstract functions for working around FDT.  These are defined by children classes"
        //--------------------------------------------------------------------
        // Abstract functions for working around FDT.
        //--------------------------------------------------------------------
        public abstract void NotifyActiveXOnOnlineStateChanged(bool state);
        /// <summary>
        /// Called by IDtm.SetLanguage after the core has processed the new id.
        /// </summary>
        protected abstract void OnLanguageChanged(int languageID);
        public abstract void OnUploadFinished();

        //--------------------------------------------------------------------
        protected abstract AssemblyPackageInformation GetPackageAssemblyInfo();
        #endregion

        #region "Functions Related to IGenericDeviceDTM Interface"
        /// <summary>
        /// Indicates any language change.
        /// </summary>
        /// <returns>0x00000409, which is for English used by the United States is a value for the language identifier.
        /// </returns>
        public int GetLanguageID()
        {
            // Without a core the language falls back to Constants.ENGLISH; with a core, the core's
            // LanguageID is returned.
            if (_DtmBase != null)
            {
                return _DtmBase.LanguageID;
            }
            //Default to return English used by the United States
            return Constants.ENGLISH;
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Returns user level if any
        /// </summary>
        /// <returns>User level (0 = Service, 1 = Maintenance, 2 = Operator, 3 = Observer)</returns>
        public int GetUserLevel()
        {
            if (_DtmBase != null)
            {
                // With a core present, the level comes from the core's GetUserLevel.
                return _DtmBase.GetUserLevel();
            }
            else
            {
                // Without a core the method returns 0, the first value in the level list above.
                return 0;
            }
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Return information related to the Application like Version,Serial Number etc.
        /// </summary>
        /// <param name="parameterName">Name of the parameter e.g. Version</param>
        /// <returns>The value of the parameter specified</returns>
        public string GetApplicationData(string parameterName)
        {
            // No null check: getting and setting application data both require _DtmBase to be
            // assigned.
            return _DtmBase.HandleGetApplicationData(parameterName);
        }

        //--------------------------------------------------------------------
        public bool SetApplicationData(string parameterName, string parameterValue)
        {
            return _DtmBase.HandleSetApplicationData(parameterName, parameterValue);
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Reads the tag name of the device from the configuration element stored in the FDA.
        /// </summary>
        /// <returns>Tag name of the device</returns>
        public string GetSystemTag()
        {
            // Without a core the tag is an empty string rather than null.
            if (_DtmBase != null)
            {
                return _DtmBase.SystemTag;
            }

            return string.Empty;
        }


        //--------------------------------------------------------------------
        /// <summary>
        /// Gets Channel Data - IGenericDeviceDTM.cs
        /// </summary>
        public string GetChannelData(string parameterPath, string protocolId, string channelName)
        {
            // The channel is identified by parameterPath, protocolId and channelName together; the
            // core interprets all three.
            return _DtmBase.HandleGetChannelData(parameterPath, protocolId, channelName);
        }

        /// <summary>
        /// Set Channel Data - IGenericDeviceDTM.cs
        /// </summary>
        public bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML)
        {
            return _DtmBase.HandleSetChannelData(parameterPath, protocolId, channelName, channelParamXML);
        }



        //--------------------------------------------------------------------
        /// <summary>
        ///  Method to display a message on generic user interface
        /// </summary>
        public string  ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
             // The core shows the dialog and returns its string result, which callers can compare
             // against the msgButtons they passed in.
             return _DtmBase.ShowUserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
        }
 

        //--------------------------------------------------------------------
        public bool IsFeatureSetMatch(int mode, string expressionString)
        {
            // The mode argument is passed through unchanged to each of these three feature
            // queries.
            return _DtmBase.IsFeatureSetMatch(mode, expressionString);
        }

        //--------------------------------------------------------------------
        public bool IsFeatureEnabled(int mode, string name)
        {
            return _DtmBase.IsFeatureEnabled(mode, name);
        }

        //--------------------------------------------------------------------
        public bool IsAllFeaturesInitialized(int mode)
        {
            return _DtmBase.IsAllFeaturesInitialized(mode);
        }
        //--------------------------------------------------------------------
        public void RegisterActiveX(string invokeID, object activeXCtrl)
        {
            // Registration, closing and unregistration are all keyed by the invoke id string; the
            // core holds the control references.
            _DtmBase.RegisterActiveX(invokeID, activeXCtrl);
        }


        //--------------------------------------------------------------------
        public void CloseActiveXControlByInvokeID(string activeXID)
        {
            _DtmBase.CloseActiveXControlByInvokeID(activeXID);
        }


        //--------------------------------------------------------------------
        public void UnRegisterActiveX(string invokeID)
        {
            _DtmBase.UnRegisterActiveX(invokeID);
        }



        //--------------------------------------------------------------------
        public IFdtContainer GetFrameContainer()
        {
            // Returns null when no core is set, so callers must handle a missing container.
            if (_DtmBase != null)
            {
                return _DtmBase.FdtContainer;
            }

            return null;
        }


        //--------------------------------------------------------------------
        public bool SaveRequest()
        {
            // SaveRequest, GetSchemaPath, GetFileAbsolutePath and GetDeviceDTMName all read the
            // core without a null check.
            return _DtmBase.SaveRequest();
        }

        //--------------------------------------------------------------------
        public string GetSchemaPath()
        {
            return _DtmBase.FrameSchemaPath;
        }

        //--------------------------------------------------------------------
        public string GetFileAbsolutePath(string fileName)
        {
            
            return _DtmBase.GetResourcePath(fileName);
            
        }

        //--------------------------------------------------------------------
        public string GetDeviceDTMName()
        {
            // Reads the name from the core's DTMInfo, so both _DtmBase and its DTMInfo must be
            // set.
            return _DtmBase.DTMInfo.Name;
        }

        //--------------------------------------------------------------------
        public bool UnlockDataSet()
        {
            // Data set locking and unlocking are carried out by the core.
            return _DtmBase.UnlockDataSet();
        }

        //--------------------------------------------------------------------
        public bool LockDataSet()
        {
            return _DtmBase.LockDataSet();
        }
        //--------------------------------------------------------------------
        public void RefreshItem(string name, object value)
        {
            // The name and value go to the core unchanged.
            _DtmBase.RefreshItem(name,value);
        }


        /// <summary>
        /// These one-line members forward cache and feature requests to the core; none of them
        /// checks _DtmBase for null.
        /// </summary>
        public bool ExpireCache() { return _DtmBase.ExpireCache(); }
        public bool ExpireCacheParameters(string parameters) { return _DtmBase.ExpireCacheParameters(parameters); }
        public void ExpireAllCachedAndFeatures() { _DtmBase.ExpireAllCachedAndFeatures(); }
        public bool IsFeatureRefreshed() { return _DtmBase.IsFeatureRefreshed(); }
        public void ReadFeature(string featureName) { _DtmBase.ReadFeature(featureName); }

        public void CancelRequests(string sessionID)
        {
            // Cancelling is silently skipped when there is no core, so it can be called at any
            // point in the lifecycle.
            if (_DtmBase != null)
            {
                _DtmBase.CancelRequests(sessionID);
            }
        }

        /// <summary>
        /// Called from the base constructor. Derived field initializers have already run at that
        /// point, but the derived constructor body has not.
        /// </summary>
        protected abstract void InitializeLogger();

        /// <summary>
        /// Called at the start of both InitNew paths and both Load paths, before the core sees the
        /// call, so it may run more than once on the same object.
        /// </summary>
        protected abstract void Initialize();
        #endregion

    }
}//end of SOLRELIO.DTM namespace
