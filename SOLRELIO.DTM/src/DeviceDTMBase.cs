/*
 * Wraps the frame's FDT calls around one shared IDPIDTMApplication and a data set of parameter
 * texts. The DTM state moves Created to Offline in Initialize, Offline to Active in
 * IDtm_Environment and Active or Offline to Connected in IDtm_SetCommunication. Online is reached
 * only through SetOnlineState after a successful HandleInitialization, and _ConnectionStatus gates
 * every device operation. Device work runs on background threads from RunAsync and is tracked per
 * invokeId in _Operations, so cancel and release requests can reach it. _DataSet, _Operations and
 * _ActiveXControls are each guarded by locking the collection itself. Data set values are kept as
 * invariant text and converted to typed values with the FDA variable definitions' data types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DTM.Parsers;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The device DTM core that GenericDeviceDTM forwards every FDT call to. It keeps the DTM's state,
    /// its offline data set (the parameters of the FDA configuration's downloadSection, persisted with
    /// the DTM) and the user interface controls it has open, and it drives its IDPIDTMApplication:
    /// the online function (InvokeFunctionRequest) connects through the frame's communication and
    /// validates the device; upload copies the device's parameters into the data set, download
    /// (StartDownload, a DownloadManager) copies the data set to the device. Reads and writes whose
    /// DTMOperationContext names the online function go to the device, all others to the data set.
    /// Asynchronous results reach the frame through the IDtmEvents of its container.
    /// </summary>
    public abstract class DeviceDTMBase : IDisposable
    {
        /// <summary>
        /// The DTM function that works on the connected device (online parameterization).
        /// </summary>
        public const int OnlineFunctionId = 1231;

        /// <summary>
        /// FDA configuration section listing, in groups, the parameters of the data set (the order of
        /// upload and download).
        /// </summary>
        public const string DownloadSectionName = "downloadSection";

        /// <summary>
        /// FDA configuration section listing the items of the device status.
        /// </summary>
        public const string DeviceStatusSectionName = "deviceStatusSection";

        #region Fields

        protected ILogger _Log;
        protected IDPIDTMApplication _SOLRELIOApp;
        protected GenericDeviceDTM _GenericDtm;
        protected DTMInfo _DTMInfo;
        /// <summary>
        /// Created until Initialize succeeds, which sets Offline.
        /// </summary>
        protected DTMState _DtmState = DTMState.Created;
        protected string _SystemTag = string.Empty;
        protected string _SystemGuiLabel = string.Empty;
        protected string _DeviceType = string.Empty;
        protected string _FrameSchemaPath = string.Empty;
        /// <summary>
        /// These FDT version defaults are reported until IDtm_HandleFrameInfo replaces them with
        /// numeric attributes from the frame.
        /// </summary>
        protected int _FdtMajorVersion = 1;
        protected int _FdtMinorVersion = 2;
        protected int _FdtReleaseVersion;
        protected int _FdtBuildVersion;
        protected string _SmallIconPath = string.Empty;
        protected bool _IsUploadedPerformed;
        protected IFdtContainer _FdtContainer;
        protected IFdtCommunication _Communication;

        private int _LanguageID = Constants.ENGLISH;
        private int _UserLevel;
        private int _ConnectionStatus = CommunicationStatus.Offline;
        /// <summary>
        /// volatile, so a release flag set on one thread is seen by checks on any other thread.
        /// </summary>
        private volatile bool _IsPrepareToReleaseCalled;
        private bool _IsDirty;
        /// <summary>
        /// Blocks only WriteDataSet, that is parameter and offline writes. Device writes,
        /// RefreshItem and upload still change the data set.
        /// </summary>
        private bool _IsDataSetLocked;
        /// <summary>
        /// Set only when HandleInitialization accepts a device and never cleared. The
        /// identification method also checks the online status before using it.
        /// </summary>
        private DeviceIdentity _DeviceIdentity;
        /// <summary>
        /// Parameter name to value text. Keys come from the downloadSection or a loaded stream.
        /// WriteDataSet, RefreshItem and device writes only replace existing keys, while
        /// StoreInDataSet and ReadFromStream can add new ones.
        /// </summary>
        private readonly Dictionary<string, string> _DataSet = new Dictionary<string, string>();
        private readonly List<ActiveXInformation> _ActiveXControls = new List<ActiveXInformation>();
        /// <summary>
        /// invokeId to the token of a running device operation. A null invokeId is kept under the
        /// empty string.
        /// </summary>
        private readonly Dictionary<string, CancellationToken> _Operations = new Dictionary<string, CancellationToken>();

        #endregion

        protected DeviceDTMBase(ILogger logger, IDPIDTMApplication solrelioApplication, string dtmDevTypeID, string activeXProgID)
        {
            _Log = logger;
            _SOLRELIOApp = solrelioApplication;
            // The name stays empty until Initialize copies it from the device definition.
            _DTMInfo = new DTMInfo(string.Empty, dtmDevTypeID, activeXProgID);
        }

        #region Properties

        public IDPIDTMApplication SOLRELIOApp
        {
            get { return _SOLRELIOApp; }
        }

        public DTMInfo DTMInfo
        {
            get { return _DTMInfo; }
        }

        public DTMState State
        {
            get { return _DtmState; }
        }

        public string SystemTag
        {
            get { return _SystemTag; }
        }

        public int LanguageID
        {
            get { return _LanguageID; }
        }

        public IFdtContainer FdtContainer
        {
            get { return _FdtContainer; }
        }

        public string FrameSchemaPath
        {
            get { return _FrameSchemaPath; }
        }

        /// <summary>
        /// CommunicationStatus.Online once the device is validated, Offline otherwise.
        /// </summary>
        public int ConnectionStatus
        {
            get { return _ConnectionStatus; }
        }

        public bool IsUploadedPerformed
        {
            get { return _IsUploadedPerformed; }
        }

        public bool IsPrepareToReleaseCalled
        {
            get { return _IsPrepareToReleaseCalled; }
        }

        /// <summary>
        /// Software revision of the device found by the last validation.
        /// </summary>
        public int SoftwarRevision { get; set; }

        /// <summary>
        /// The user interface controls registered with the DTM (a copy).
        /// </summary>
        public IEnumerable<ActiveXInformation> ActiveXControlMap
        {
            get
            {
                lock (_ActiveXControls)
                {
                    // The copy is taken under the lock, so callers can enumerate it while controls
                    // register or unregister.
                    return _ActiveXControls.ToArray();
                }
            }
        }

        private IDtmEvents FrameEvents
        {
            // Null while no container is set or when the container does not implement IDtmEvents.
            // Every notification checks it first.
            get { return _FdtContainer as IDtmEvents; }
        }

        #endregion

        #region Life cycle

        /// <summary>
        /// Joins the DTM object and the application; the DTM is then offline, named after the
        /// application's device definition.
        /// </summary>
        public virtual bool Initialize(GenericDeviceDTM dtm)
        {
            _GenericDtm = dtm;
            // Gives the application its back-reference to this DTM before anything else is asked
            // of it.
            _SOLRELIOApp.DeviceDTMBase = this;

            DTMDeviceDefinition definition = _SOLRELIOApp.GetDefaultDeviceDefinition();
            if (definition == null)
            {
                // On failure the state stays Created and the name stays empty.
                _Log.Error("DeviceDTMBase::Initialize: the application has no device definition");
                return false;
            }
            _DTMInfo.Name = definition.Name;
            _DtmState = DTMState.Offline;
            return true;
        }

        public bool IDtm_Environment(string systemTag, IFdtContainer container)
        {
            _SystemTag = systemTag;
            _FdtContainer = container;
            // Only Offline moves to Active. Before Initialize the state stays Created.
            if (_DtmState == DTMState.Offline)
            {
                _DtmState = DTMState.Active;
            }
            return true;
        }

        public bool IDtm_HandleFrameInfo(string frameInfo)
        {
            // Searches the whole document, root included, for an FDTVersion element by local name,
            // so any namespace matches. Example: major="2" minor="x" gives major 2 and leaves
            // minor at its previous value, because ToInt falls back on text that is not a number.
            XElement version = ParseXml(frameInfo)?.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == "FDTVersion");
            if (version != null)
            {
                _FdtMajorVersion = ToInt((string)version.Attribute("major"), _FdtMajorVersion);
                _FdtMinorVersion = ToInt((string)version.Attribute("minor"), _FdtMinorVersion);
                _FdtReleaseVersion = ToInt((string)version.Attribute("release"), _FdtReleaseVersion);
                _FdtBuildVersion = ToInt((string)version.Attribute("build"), _FdtBuildVersion);
            }
            return true;
        }

        public bool IDtm_SetSystemGuiLabel(string systemGuiLabel)
        {
            _SystemGuiLabel = systemGuiLabel;
            return true;
        }

        /// <summary>
        /// A new instance: the data set takes the default values of its parameters.
        /// </summary>
        public bool IDtm_InitNew(string deviceType)
        {
            _DeviceType = deviceType;
            InitializeDataSet();
            return true;
        }

        public bool IDtm_Config(string userInfo)
        {
            XAttribute level = ParseXml(userInfo)?.DescendantsAndSelf().Attributes().FirstOrDefault(a => a.Name.LocalName == "userLevel");
            if (level != null)
            {
                string role = level.Value.ToLowerInvariant();
                // The first matching word wins, in the order observer, operator, maintenance.
                // Example: "Maintenance" lowers to "maintenance" and gives 1. A role with none of
                // these words gives 0. Without a userLevel attribute the level is unchanged.
                _UserLevel = role.Contains("observer") ? 3 : role.Contains("operator") ? 2 : role.Contains("maintenance") ? 1 : 0;
            }
            return true;
        }

        public bool IDtm_SetLanguage(int languageId)
        {
            _LanguageID = languageId;
            string culture = DTMApplication.DefaultCulture;
            try
            {
                // The id is taken as a Windows LCID; for example 1031 gives "de-DE". An unknown id
                // throws ArgumentException, and the default culture is then passed on instead.
                culture = new CultureInfo(languageId).Name;
            }
            catch (ArgumentException)
            {
                _Log.Error(string.Format("DeviceDTMBase::IDtm_SetLanguage: unknown language id {0}, keeping {1}", languageId, culture));
            }
            _SOLRELIOApp.SetLanguage(culture);
            return true;
        }

        public bool IDtm_PrivateDialogEnabled(bool enabled)
        {
            _SOLRELIOApp.SetApplicationData("PrivateDialogEnabled", enabled.ToString());
            return true;
        }

        public bool IDtm_SetCommunication(IFdtCommunication communication)
        {
            // The application must accept the communication first. On refusal _Communication and
            // the state are left unchanged.
            if (!_SOLRELIOApp.SetCommunication(communication))
            {
                _Log.Error("DeviceDTMBase::IDtm_SetCommunication: the application refused the communication");
                return false;
            }
            _Communication = communication;
            // An Online or Uploaded state is not lowered to Connected here.
            if (_DtmState == DTMState.Active || _DtmState == DTMState.Offline)
            {
                _DtmState = DTMState.Connected;
            }
            return true;
        }

        /// <summary>
        /// Cancels what runs on the device; the communication is given back in ReleaseCommunication.
        /// </summary>
        public bool IDtm_PrepareToReleaseCommunication()
        {
            // The operations are only told to cancel; nothing waits for them to stop.
            CancelOperations();
            return true;
        }

        public bool IDtm_ReleaseCommunication()
        {
            // Disconnects while the application still holds the communication, and detaches it
            // only afterwards.
            GoOffline();
            _SOLRELIOApp.SetCommunication(null);
            _Communication = null;
            // Trace from Online: GoOffline drops to Connected because _Communication was still set
            // at that point, and this step then turns Connected into Active.
            if (_DtmState == DTMState.Connected)
            {
                _DtmState = DTMState.Active;
            }
            return true;
        }

        /// <summary>
        /// Goes offline and releases the application's device, data source and channel; the data set
        /// stays for a last Save.
        /// </summary>
        public bool IDtm_PrepareToRelease()
        {
            // Set first, so InvokeFunctionRequest and StartOperation refuse new work while the
            // release runs.
            _IsPrepareToReleaseCalled = true;
            CancelOperations();
            GoOffline();
            _SOLRELIOApp.Dispose();
            // Released is set whatever state the DTM was in.
            _DtmState = DTMState.Released;
            return true;
        }

        public bool IDtm_PrepareToDelete()
        {
            return true;
        }

        public virtual void Dispose()
        {
            if (_SOLRELIOApp != null)
            {
                // The field is set to null afterwards, so a second Dispose does nothing.
                _SOLRELIOApp.Dispose();
                _SOLRELIOApp = null;
            }
        }

        #endregion

        #region Functions and information

        /// <summary>
        /// The functions of the package's GetFunctions.xml, empty when it has none.
        /// </summary>
        public string IDtm_GetFunctions(string operationPhaseXML)
        {
            XDocument functions = LoadPackageXml("GetFunctions.xml");
            // Returns an empty string when the package has no such file. The root is returned
            // unformatted.
            return functions == null ? string.Empty : functions.Root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The online function connects to the device and validates it; the frame learns the result
        /// through IDtmEvents.OnInvokedFunctionFinished (and OnOnlineStateChanged).
        /// </summary>
        public bool IDtm_InvokeFunctionRequest(string invokeId, string functionXML)
        {
            // The functionId attribute is accepted on any element. Text that is not a number
            // becomes -1 and is refused like any other id.
            XAttribute function = ParseXml(functionXML)?.DescendantsAndSelf().Attributes().FirstOrDefault(a => a.Name.LocalName == "functionId");
            if (function == null || ToInt(function.Value, -1) != OnlineFunctionId || _IsPrepareToReleaseCalled)
            {
                _Log.Error("DeviceDTMBase::IDtm_InvokeFunctionRequest: no function to invoke in " + functionXML);
                return false;
            }

            // Runs on a background thread, so the frame call returns at once.
            RunAsync("Online", () =>
            {
                // When already online, the result is true without connecting or validating again.
                bool result = _ConnectionStatus == CommunicationStatus.Online || HandleInitialization();
                IDtmEvents events = FrameEvents;
                if (events != null)
                {
                    events.OnInvokedFunctionFinished(invokeId, result);
                }
            });
            return true;
        }

        public string IDtmInformation_GetInformation()
        {
            return HandleGetInformation();
        }

        /// <summary>
        /// The package's DTM information (GetInformation.xml) completed with the FDT version, the
        /// DTM's version and one device type per device definition.
        /// </summary>
        protected virtual string HandleGetInformation()
        {
            string filePath = GetResourcePath("GetInformation.xml");
            // Needs the application's package, so it is used only while _SOLRELIOApp is set.
            DtmInformation dtmInformation = new DtmInformation(_FrameSchemaPath, _FdtReleaseVersion, _SOLRELIOApp.Package, _Log);
            DTMDeviceDefinition deviceDefinition = _SOLRELIOApp.GetDefaultDeviceDefinition();
            // The checks short-circuit in order. The first failing step logs and returns an empty
            // string, and no device type is added.
            if (deviceDefinition == null || !dtmInformation.LoadFromFile(filePath)
                || !dtmInformation.UpdateFDTVersion(_FdtMajorVersion, _FdtMinorVersion, _FdtReleaseVersion, _FdtBuildVersion)
                || !dtmInformation.UpdateFDTVersionInformation(deviceDefinition.Name, deviceDefinition.Vendor, deviceDefinition.Version, deviceDefinition.Descriptor, deviceDefinition.Date))
            {
                _Log.Error("DeviceDTMBase::HandleGetInformation: no DTM information");
                return string.Empty;
            }

            // Every device definition of the application becomes one device type, sharing
            // _SmallIconPath and the DTM's device type id.
            foreach (DTMDeviceDefinition definition in _SOLRELIOApp.GetDeviceDefinitions())
            {
                dtmInformation.AddDeviceDtmType(definition, _SmallIconPath, _DTMInfo.DtmDevTypeID);
            }
            return dtmInformation.Build();
        }

        /// <summary>
        /// The identity of the device found when the DTM went online; empty while offline.
        /// </summary>
        public string IDtmInformation2_GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // Read once into a local, so both checks and the XML use the same identity.
            DeviceIdentity identity = _DeviceIdentity;
            if (identity == null || _ConnectionStatus != CommunicationStatus.Online)
            {
                return string.Empty;
            }
            return new XElement("DeviceIdentification",
                new XAttribute("manufacturerId", identity.VendorCode),
                new XAttribute("deviceTypeCode", identity.DeviceTypeCode),
                new XAttribute("softwareRevision", identity.SoftwareRevision)).ToString(SaveOptions.DisableFormatting);
        }

        public string IDtmDocumentation_GetDocumentation(string functionCall)
        {
            return string.Empty;
        }

        public string IDtmActiveXInformation_GetActiveXProgId(string functionCall)
        {
            return _DTMInfo.ActiveXProgID;
        }

        /// <summary>
        /// The GUID of the user interface control, looked up by its ProgId among the loaded assemblies.
        /// </summary>
        public string IDtmActiveXInformation_GetActiveXGuid(string functionCall)
        {
            // Scans every loaded assembly. When some types fail to load, the loadable ones are
            // still searched.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    ProgIdAttribute progId = type.GetCustomAttributes(typeof(ProgIdAttribute), false).FirstOrDefault() as ProgIdAttribute;
                    if (progId != null && progId.Value == _DTMInfo.ActiveXProgID)
                    {
                        // Format "B" gives the GUID in braces, made upper case. An empty string
                        // means no type carries the ProgId.
                        return type.GUID.ToString("B").ToUpperInvariant();
                    }
                }
            }
            return string.Empty;
        }

        public IFdtChannelCollection IDtmChannel_GetChannels()
        {
            // A device DTM has no channels of its own.
            return null;
        }

        public string HandleGetChannelData(string parameterPath, string protocolId, string channelName)
        {
            return string.Empty;
        }

        public bool HandleSetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML)
        {
            return false;
        }

        public string GetResourcePath(string fileName)
        {
            return _SOLRELIOApp.Package.GetFileAbsoultePath(fileName);
        }

        #endregion

        #region Persistence

        public void IDtm_UCOMIPersistPropertyBag_InitNew()
        {
            InitializeDataSet();
        }

        public void IDtm_UCOMIPersistPropertyBag_Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog)
        {
            // The property bag holds the same two entries as the stream. A partial read is logged
            // but still applied.
            if (!ReadFromStream(new ReadPersistManager(pPropBag, pErrorLog, _Log)))
            {
                _Log.Error("DeviceDTMBase::IDtm_UCOMIPersistPropertyBag_Load: the property bag was not read completely");
            }
            // The dirty flag is cleared even when the read was incomplete.
            _IsDirty = false;
        }

        public void IDtm_UCOMIPersistPropertyBag_Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties)
        {
            if (!WriteToStream(new WritePersistManager(pPropBag, _Log)))
            {
                _Log.Error("DeviceDTMBase::IDtm_UCOMIPersistPropertyBag_Save: the property bag was not written completely");
            }
            if (fClearDirty)
            {
                _IsDirty = false;
            }
        }

        public void IDtm_UCOMIPersistPropertyBag_GetClassID(out Guid pClassID)
        {
            // DtmDevTypeID must be GUID text; otherwise the Guid constructor throws
            // FormatException.
            pClassID = new Guid(_DTMInfo.DtmDevTypeID);
        }

        public void IDtm_UCOMIPersistStreamInit_GetClassID(out Guid pClassID)
        {
            pClassID = new Guid(_DTMInfo.DtmDevTypeID);
        }

        /// <summary>
        /// S_OK (0) when the DTM has unsaved changes, S_FALSE (1) otherwise.
        /// </summary>
        public int IDtm_UCOMIPersistStreamInit_IsDirty()
        {
            return _IsDirty ? 0 : 1;
        }

        public void IDtm_UCOMIPersistStreamInit_GetSizeMax(out long pcbSize)
        {
            WritePersistManager persistManager = new WritePersistManager(_Log);
            WriteToStream(persistManager);
            // The size is found by serializing the whole data set into a buffer.
            pcbSize = persistManager.GetBytes().Length + 4;
        }

        public void IDtm_UCOMIPersistStreamInit_Load(UCOMIStream pStream)
        {
            // The result of the read is not looked at, and the DTM counts as unchanged afterwards.
            ReadFromStream(new ReadPersistManager(pStream, _Log));
            _IsDirty = false;
        }

        public void IDtm_UCOMIPersistStreamInit_Save(UCOMIStream pStream, bool fClearDirty)
        {
            WritePersistManager persistManager = new WritePersistManager(_Log);
            WriteToStream(persistManager);
            persistManager.Save(pStream);
            if (fClearDirty)
            {
                _IsDirty = false;
            }
        }

        public bool HandleExport(UCOMIStream stream)
        {
            WritePersistManager persistManager = new WritePersistManager(_Log);
            bool result = WriteToStream(persistManager);
            // The stream is written even when one of the entries failed, and the result reports
            // that failure.
            persistManager.Save(stream);
            return result;
        }

        public bool HandleImport(UCOMIStream stream)
        {
            bool result = ReadFromStream(new ReadPersistManager(stream, _Log));
            // Imported content came from outside the saved state, so the DTM counts as changed.
            _IsDirty = true;
            return result;
        }

        /// <summary>
        /// Reads the device type and the data set; false when either is missing.
        /// </summary>
        protected virtual bool ReadFromStream(ReadPersistManager persistManager)
        {
            object deviceType = null;
            object dataSet = null;
            // The non-short-circuit & makes both reads run even when the first fails. The result
            // is false when either entry is missing.
            bool result = persistManager.Read("DeviceType", ref deviceType) & persistManager.Read("DataSet", ref dataSet);
            if (deviceType != null)
            {
                _DeviceType = deviceType.ToString();
            }

            // The data set is replaced only when DataSet parses as XML. Otherwise the current
            // values stay.
            XElement values = ParseXml(dataSet as string);
            if (values != null)
            {
                lock (_DataSet)
                {
                    _DataSet.Clear();
                    // Only Parameter child elements are read, each by its name and value
                    // attributes.
                    foreach (XElement value in values.Elements("Parameter"))
                    {
                        _DataSet[(string)value.Attribute("name")] = (string)value.Attribute("value");
                    }
                }
            }
            return result;
        }

        protected virtual bool WriteToStream(WritePersistManager persistManager)
        {
            // Both entries are always written, and the result is false when either write failed.
            return persistManager.Write("DeviceType", _DeviceType) & persistManager.Write("DataSet", DataSetToXml().ToString(SaveOptions.DisableFormatting));
        }

        #endregion

        #region Going online and offline

        /// <summary>
        /// Connects through the frame's communication and lets the application validate the device:
        /// a supported device (also one of another software revision, with a warning to the user)
        /// takes the DTM online, its features reading the device; a device that cannot be identified
        /// or is another device is refused with its message and the DTM disconnects.
        /// </summary>
        protected virtual bool HandleInitialization()
        {
            // The frame must have called IDtm_SetCommunication before the online function can
            // connect.
            if (_Communication == null)
            {
                ReportErrorToFrame(GetString("res_NoCommunication"));
                return false;
            }

            DiagnosticInfo diagnosticInfo;
            if (!StatusCode.IsGood(_SOLRELIOApp.Connect(out diagnosticInfo)))
            {
                ReportErrorToFrame(GetString("res_ConnectFailed"));
                // Disconnects after a failed connect, so no half-open connection is left.
                _SOLRELIOApp.Disconnect();
                return false;
            }

            DeviceValidationCallBackResult validation = _SOLRELIOApp.ValidateDevice();
            // A device without an identity cannot be matched against the definitions, so it is
            // refused like a failed connect.
            if (validation == null || validation.DeviceIdentity == null)
            {
                ReportErrorToFrame(GetString("res_DeviceNotIdentified"));
                _SOLRELIOApp.Disconnect();
                return false;
            }

            DeviceIdentity identity = validation.DeviceIdentity;
            switch (validation.Result)
            {
                case DeviceValidationResult.Valid:
                    break;
                // A device of another software revision is reported to the user with its revision
                // but still accepted.
                case DeviceValidationResult.OlderRevisionFound:
                    ReportErrorToFrame(string.Format(GetString("res_OlderDeviceRevision"), identity.SoftwareRevision));
                    break;
                case DeviceValidationResult.NewerRevisonFound:
                    ReportErrorToFrame(string.Format(GetString("res_NewerDeviceRevision"), identity.SoftwareRevision));
                    break;
                // Every other validation result refuses the device. The message names its vendor
                // and device type codes.
                default:
                    ReportErrorToFrame(string.Format(GetString("res_DeviceNotSupported"), identity.VendorCode, identity.DeviceTypeCode));
                    _SOLRELIOApp.Disconnect();
                    return false;
            }

            // Identity and revision are recorded only for an accepted device.
            _DeviceIdentity = identity;
            SoftwarRevision = identity.SoftwareRevision;
            // The revision is also published as application data in invariant text; for example
            // revision 3 gives "3".
            _SOLRELIOApp.SetApplicationData("SoftwareRevision", identity.SoftwareRevision.ToString(CultureInfo.InvariantCulture));

            // The features, built with the client device while no device was reachable, read the
            // device's codes again.
            ClientFDADevice device = _SOLRELIOApp.Device as ClientFDADevice;
            if (device != null)
            {
                device.ExpireAllCachedAndFeatures();
                device.InitializeFeatures();
            }
            // Goes online last, so the features are read again before the frame and the controls
            // learn of it.
            SetOnlineState(true);
            return true;
        }

        protected void GoOffline()
        {
            // The status change is signalled only when online, but the application always
            // disconnects, so calling this again is harmless.
            if (_ConnectionStatus == CommunicationStatus.Online)
            {
                SetOnlineState(false);
            }
            _SOLRELIOApp.Disconnect();
        }

        private void SetOnlineState(bool online)
        {
            // The device's DeviceCommunicationStatus always mirrors _ConnectionStatus.
            _ConnectionStatus = online ? CommunicationStatus.Online : CommunicationStatus.Offline;
            if (_SOLRELIOApp.Device != null)
            {
                _SOLRELIOApp.Device.DeviceCommunicationStatus = _ConnectionStatus;
            }

            if (online)
            {
                _DtmState = DTMState.Online;
            }
            else if (_DtmState == DTMState.Online || _DtmState == DTMState.Uploaded)
            {
                // Going offline drops Online or Uploaded to Connected while a communication is
                // held, else to Active. Other states are kept.
                _DtmState = _Communication != null ? DTMState.Connected : DTMState.Active;
            }

            IDtmEvents events = FrameEvents;
            if (events != null)
            {
                // The frame and the open controls are told on every call, even if the status did
                // not change. _GenericDtm must be set by Initialize before this runs.
                events.OnOnlineStateChanged(_SystemTag, online);
            }
            _GenericDtm.NotifyActiveXOnOnlineStateChanged(online);
        }

        public void IFdtCommunicationEvents_OnConnectResponse(string invokeId, string response)
        {
            // Communication responses are passed to the application's channel, when it handles
            // these events.
            IFdtCommunicationEvents channel = _SOLRELIOApp.Channel as IFdtCommunicationEvents;
            if (channel != null)
            {
                channel.OnConnectResponse(invokeId, response);
            }
        }

        public void IFdtCommunicationEvents2_OnConnectResponse2(string invokeId, string parentinformation, string response)
        {
            IFdtCommunicationEvents channel = _SOLRELIOApp.Channel as IFdtCommunicationEvents;
            if (channel != null)
            {
                // The parent information is not passed on; the channel gets the plain connect
                // response.
                channel.OnConnectResponse(invokeId, response);
            }
        }

        public void IFdtCommunicationEvents_OnTransactionResponse(string invokeId, string response)
        {
            IFdtCommunicationEvents channel = _SOLRELIOApp.Channel as IFdtCommunicationEvents;
            if (channel != null)
            {
                channel.OnTransactionResponse(invokeId, response);
            }
        }

        public void IFdtCommunicationEvents_OnDisconnectResponse(string invokeId, string response)
        {
            IFdtCommunicationEvents channel = _SOLRELIOApp.Channel as IFdtCommunicationEvents;
            if (channel != null)
            {
                channel.OnDisconnectResponse(invokeId, response);
            }
        }

        /// <summary>
        /// The frame ended the connection: the DTM is offline.
        /// </summary>
        public void IFdtCommunicationEvents_OnAbort(string communicationReference)
        {
            IFdtCommunicationEvents channel = _SOLRELIOApp.Channel as IFdtCommunicationEvents;
            if (channel != null)
            {
                channel.OnAbort(communicationReference);
            }
            // When the connection was online, the DTM goes offline without disconnecting, because
            // the frame has already ended the connection.
            if (_ConnectionStatus == CommunicationStatus.Online)
            {
                SetOnlineState(false);
            }
        }

        #endregion

        #region Upload and download

        /// <summary>
        /// Starts copying the device's parameters into the data set; false while the DTM is offline.
        /// The frame gets IDtmEvents.OnUploadFinished.
        /// </summary>
        public bool IDtmOnlineParameter_UploadRequest(string invokeId, string parameterPath)
        {
            // Null when offline or releasing. The frame then gets false and no OnUploadFinished.
            CancellationToken cancelToken = StartOperation(invokeId);
            if (cancelToken == null)
            {
                return false;
            }

            RunAsync("Upload", () =>
            {
                // Order: the operation is ended, OnUploadFinished updates the dirty flag and
                // state, then the frame is told, and last the GenericDeviceDTM.
                bool result = Upload(cancelToken);
                EndOperation(invokeId);
                OnUploadFinished(invokeId, result);
                IDtmEvents events = FrameEvents;
                if (events != null)
                {
                    events.OnUploadFinished(_SystemTag, invokeId, result);
                }
                _GenericDtm.OnUploadFinished();
            });
            return true;
        }

        /// <summary>
        /// Starts the download (StartDownload); false while the DTM is offline. The frame gets
        /// IDtmEvents.OnDownloadFinished.
        /// </summary>
        public bool IDtmOnlineParameter_DownloadRequest(string invokeId, string parameterPath)
        {
            CancellationToken cancelToken = StartOperation(invokeId);
            if (cancelToken == null)
            {
                return false;
            }

            RunAsync("Download", () =>
            {
                try
                {
                    // The finish notice is left to StartDownload's download manager through
                    // OnDownloadFinished.
                    StartDownload(invokeId, cancelToken);
                }
                finally
                {
                    // finally removes the operation even when StartDownload throws.
                    EndOperation(invokeId);
                }
            });
            return true;
        }

        public bool IDtmOnlineParameter_CancelAction(string invokeId)
        {
            lock (_Operations)
            {
                CancellationToken cancelToken;
                // False for an unknown invokeId, or for one whose operation has already ended.
                if (!_Operations.TryGetValue(invokeId, out cancelToken))
                {
                    return false;
                }
                cancelToken.Cancel();
                return true;
            }
        }

        /// <summary>
        /// Reads the data set's parameters from the device, group by group; the good values replace
        /// the data set's. True when every group was read.
        /// </summary>
        protected virtual bool Upload(CancellationToken cancelToken)
        {
            List<List<string>> groups = GetDownloadItemsOrderMap();
            // An empty downloadSection makes the upload count as failed.
            bool result = groups.Count > 0;
            int done = 0;
            foreach (List<string> group in groups)
            {
                // Cancelling, or going offline between groups, stops the upload with false. Groups
                // already read are kept.
                if (cancelToken.IsCancellationRequested || _ConnectionStatus != CommunicationStatus.Online)
                {
                    result = false;
                    break;
                }
                // Example: with 4 groups the progress reads 0, 25, 50 and 75, and the final call
                // reports 100 and hides the bar.
                ReportProgress((short)(done * 100 / groups.Count), GetString("res_UploadProgress"), true);

                ItemCollection items = new ItemCollection();
                foreach (string name in group)
                {
                    items.Add(new Item(name));
                }

                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnosticInfo;
                // The device is read directly with the online function, so the offline check in
                // Read is not used. A failed group marks the result false but the loop goes on.
                StatusCode status = _SOLRELIOApp.Device.Read(new DTMOperationContext { Function = OnlineFunctionId }, items, out values, out diagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    result = false;
                }
                // Good values of the group are stored even when the overall status was not good.
                StoreInDataSet(values, group);
                done++;
            }
            ReportProgress(100, string.Empty, false);
            return result;
        }

        /// <summary>
        /// Called when an upload ended, before the frame is told; the data set changed when it worked.
        /// </summary>
        public virtual void OnUploadFinished(string invokeId, bool result)
        {
            // Only a successful upload marks the DTM changed.
            if (result)
            {
                _IsDirty = true;
                if (_DtmState == DTMState.Online)
                {
                    // Uploaded is reached only from Online. Later offline transitions treat it
                    // like Online.
                    _DtmState = DTMState.Uploaded;
                }
            }
        }

        /// <summary>
        /// Runs the DTM's download manager on the download's worker thread.
        /// </summary>
        protected abstract void StartDownload(string invokeId, CancellationToken cancelToken);

        /// <summary>
        /// Called by the download manager when the download ended; the frame gets it.
        /// </summary>
        public virtual void OnDownloadFinished(string invokeId, bool result)
        {
            IDtmEvents events = FrameEvents;
            if (events != null)
            {
                events.OnDownloadFinished(_SystemTag, invokeId, result);
            }
        }

        /// <summary>
        /// The parameter groups of the FDA configuration's downloadSection, in their order.
        /// </summary>
        public List<List<string>> GetDownloadItemsOrderMap()
        {
            // Empty when there is no device, no configuration or no downloadSection.
            List<List<string>> groups = new List<List<string>>();
            Section section = GetFDASection(DownloadSectionName);
            if (section == null)
            {
                return groups;
            }
            // Only GroupDefinition children count. Inside them only GroupItemDefinition names are
            // taken, and empty groups are kept.
            foreach (GroupDefinition group in section.Children.OfType<GroupDefinition>())
            {
                groups.Add(group.Children.OfType<GroupItemDefinition>().Select(item => item.Name).ToList());
            }
            return groups;
        }

        public FDAVariableDefinition GetVariableDefinition(string name)
        {
            // Null when there is no device, no configuration or no such variable.
            FDADeviceConfiguration configuration = _SOLRELIOApp.Device == null ? null : _SOLRELIOApp.Device.FDADeviceConfiguration;
            return configuration == null ? null : configuration.GetDataItemTag(name);
        }

        /// <summary>
        /// Shows the message to the user through the frame.
        /// </summary>
        public void ReportErrorToFrame(string message)
        {
            // The message is logged even when the frame cannot show it.
            _Log.Error("DeviceDTMBase::ReportErrorToFrame: " + message);
            IDtmEvents events = FrameEvents;
            if (events != null)
            {
                events.OnErrorMessage(_SystemTag, message);
            }
        }

        /// <summary>
        /// Progress of an upload or download in the frame's status bar.
        /// </summary>
        public void ReportProgress(short percent, string description, bool show)
        {
            IDtmEvents events = FrameEvents;
            if (events != null)
            {
                events.OnProgress(_SystemTag, percent, description, show);
            }
        }

        #endregion

        #region Reading and writing

        /// <summary>
        /// Reads the device when the context names the online function (Bad while offline), else the
        /// data set.
        /// </summary>
        public virtual StatusCode Read(DTMOperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Every other function number, 0 included, reads the data set.
            if (context.Function != OnlineFunctionId)
            {
                return ReadDataSet(itemsToRead, out values, out diagnosticInfo);
            }

            if (_ConnectionStatus != CommunicationStatus.Online)
            {
                values = new ItemValueResultCollection();
                diagnosticInfo = new DiagnosticInfoCollection();
                foreach (Item item in itemsToRead)
                {
                    // Offline, every requested item is answered with Bad, so callers still get one
                    // result per item.
                    values.Add(new ItemValueResult(item.Name, StatusCode.Bad.Code));
                }
                return StatusCode.Bad;
            }
            return _SOLRELIOApp.Device.Read(context, itemsToRead, out values, out diagnosticInfo);
        }

        public ItemValueResultCollection ReadSync(DTMOperationContext context, ItemCollection itemsToRead, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueResultCollection values;
            // The status is dropped; callers read the per-item results.
            Read(context, itemsToRead, out values, out diagnosticInfo);
            return values;
        }

        /// <summary>
        /// Writes the device when the context names the online function (Bad while offline), keeping
        /// what it took in the data set too; else writes the data set.
        /// </summary>
        public virtual StatusCode Write(DTMOperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Every other function number writes the data set, which checks the data set lock.
            if (context.Function != OnlineFunctionId)
            {
                return WriteDataSet(itemsToWrite, out results, out diagnosticInfo);
            }

            if (_ConnectionStatus != CommunicationStatus.Online)
            {
                results = new ItemResultCollection();
                diagnosticInfo = new DiagnosticInfoCollection();
                foreach (ItemValue item in itemsToWrite)
                {
                    results.Add(new ItemResult(new Item(item.Name), StatusCode.Bad.Code));
                }
                return StatusCode.Bad;
            }

            // The data set lock is not checked on the device path.
            StatusCode status = _SOLRELIOApp.Device.Write(context, itemsToWrite, out results, out diagnosticInfo);
            lock (_DataSet)
            {
                foreach (ItemValue item in itemsToWrite)
                {
                    // Example: writing A = 5 and B = 7 where only A is accepted by the device
                    // stores "5" for A and leaves B unchanged. Names not in the data set are never
                    // added.
                    ItemResult result = results.Contains(item.Name) ? results[item.Name] : null;
                    if (result != null && StatusCode.IsGood(result.StatusCode) && _DataSet.ContainsKey(item.Name))
                    {
                        _DataSet[item.Name] = ToText(item.Value);
                        _IsDirty = true;
                    }
                }
            }
            return status;
        }

        public void RefreshItem(string name, object value)
        {
            lock (_DataSet)
            {
                // A name that is not in the data set is ignored.
                if (_DataSet.ContainsKey(name))
                {
                    _DataSet[name] = ToText(value);
                    _IsDirty = true;
                }
            }
        }

        public void CancelRequests(string sessionID)
        {
            if (_SOLRELIOApp.Device != null)
            {
                _SOLRELIOApp.Device.CancelRequests(sessionID);
            }
        }

        private StatusCode ReadDataSet(ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            lock (_DataSet)
            {
                foreach (Item item in itemsToRead)
                {
                    string text;
                    if (_DataSet.TryGetValue(item.Name, out text))
                    {
                        FDAVariableDefinition definition = GetVariableDefinition(item.Name);
                        // Status is Good even when the text does not convert, in which case the
                        // value is null. Without a definition the text itself is returned.
                        values.Add(new ItemValueResult(item.Name, StatusCode.Good.Code) { Value = ToValue(text, definition == null ? null : definition.DataType) });
                    }
                    else
                    {
                        // A missing parameter makes the whole call Bad, but the other items are
                        // still answered.
                        values.Add(new ItemValueResult(item.Name, StatusCode.BadNotSupported.Code));
                        status = StatusCode.Bad;
                    }
                }
            }
            return status;
        }

        private StatusCode WriteDataSet(ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            lock (_DataSet)
            {
                foreach (ItemValue item in itemsToWrite)
                {
                    // While the data set is locked, every item is refused. The value is stored as
                    // text without any check of its data type.
                    if (_IsDataSetLocked || !_DataSet.ContainsKey(item.Name))
                    {
                        results.Add(new ItemResult(new Item(item.Name), StatusCode.BadNotSupported.Code));
                        status = StatusCode.Bad;
                        continue;
                    }
                    _DataSet[item.Name] = ToText(item.Value);
                    _IsDirty = true;
                    results.Add(new ItemResult(new Item(item.Name), StatusCode.Good.Code));
                }
            }
            return status;
        }

        private void StoreInDataSet(ItemValueResultCollection values, IEnumerable<string> names)
        {
            if (values == null)
            {
                return;
            }
            lock (_DataSet)
            {
                foreach (string name in names)
                {
                    // Names missing from the results, or with a bad status, keep their old value.
                    // A good value for a name not yet in the data set adds it.
                    if (values.Contains(name) && StatusCode.IsGood(values[name].StatusCode))
                    {
                        _DataSet[name] = ToText(values[name].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Every parameter of the downloadSection with its default value (the variable's value).
        /// </summary>
        private void InitializeDataSet()
        {
            lock (_DataSet)
            {
                // The data set is rebuilt from the downloadSection. A parameter without a
                // definition or default gets an empty string.
                _DataSet.Clear();
                foreach (string name in GetDownloadItemsOrderMap().SelectMany(group => group))
                {
                    FDAVariableDefinition definition = GetVariableDefinition(name);
                    _DataSet[name] = definition == null || definition.Value == null ? string.Empty : definition.Value;
                }
            }
            // A fresh data set is not an uploaded one and still needs saving.
            _IsUploadedPerformed = false;
            _IsDirty = true;
        }

        private XElement DataSetToXml()
        {
            XElement parameters = new XElement("Parameters");
            lock (_DataSet)
            {
                foreach (KeyValuePair<string, string> value in _DataSet)
                {
                    // One element per entry in the dictionary's enumeration order. A null value is
                    // written as an empty string.
                    parameters.Add(new XElement("Parameter", new XAttribute("name", value.Key), new XAttribute("value", value.Value ?? string.Empty)));
                }
            }
            return parameters;
        }

        #endregion

        #region FDT parameter and item access

        /// <summary>
        /// The data set: Parameters with one Parameter (name, value) each.
        /// </summary>
        public string IDtmParameter_GetParameters(string parameterPath)
        {
            return DataSetToXml().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Sets the data set's parameters named in the document; false when one is not in the data set.
        /// </summary>
        public bool IDtmParameter_SetParameters(string parameterPath, string FdtXmlDocument)
        {
            // Each value is converted to its parameter's type first. Text that does not convert
            // becomes null and is then stored as an empty string. The path is not used.
            ItemValueCollection items = ToItemValues(FdtXmlDocument, "Parameter");
            if (items == null)
            {
                return false;
            }
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfo;
            // Parameters unknown to the data set, or a locked data set, make the result false. The
            // known ones are still written.
            return StatusCode.IsGood(WriteDataSet(items, out results, out diagnosticInfo));
        }

        /// <summary>
        /// The DTM's items (the data set's parameters): ItemList with Item (name, label, dataType, access).
        /// </summary>
        public string IDtmSingleInstanceDataAccess_GetItemList()
        {
            XElement list = new XElement("ItemList");
            foreach (string name in GetDownloadItemsOrderMap().SelectMany(group => group))
            {
                FDAVariableDefinition definition = GetVariableDefinition(name);
                // The label comes from the resources with the definition's label as key. Without a
                // definition or label the name is used.
                list.Add(new XElement("Item", new XAttribute("name", name),
                    new XAttribute("label", definition == null || definition.Label == null ? name : GetString(definition.Label)),
                    new XAttribute("dataType", definition == null || definition.DataType == null ? string.Empty : definition.DataType),
                    new XAttribute("access", definition == null || definition.Access == null ? string.Empty : definition.Access)));
            }
            return list.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads the selected items (ItemSelectionList of ItemSelection name) from the instance's data
        /// set: ItemList with Item (name, value, status).
        /// </summary>
        public string IDtmSingleInstanceDataAccess_Read(string itemSelectionList)
        {
            ItemCollection items = ToItems(itemSelectionList);
            if (items == null)
            {
                return string.Empty;
            }
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfo;
            // Always reads the data set, even while online.
            ReadDataSet(items, out values, out diagnosticInfo);
            return ToItemList(values);
        }

        /// <summary>
        /// Writes the items of the ItemList (Item name, value) into the instance: while online the
        /// instance's data is the device's, so they are written to the device and, where it took
        /// them, into the data set; offline into the data set. ItemList with Item (name, status).
        /// </summary>
        public string IDtmSingleInstanceDataAccess_Write(string itemList)
        {
            ItemValueCollection items = ToItemValues(itemList, "Item");
            if (items == null)
            {
                return string.Empty;
            }
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfo;
            // Online, the write goes to the device through Write; offline, to the data set.
            int function = _ConnectionStatus == CommunicationStatus.Online ? OnlineFunctionId : 0;
            Write(new DTMOperationContext { Function = function }, items, out results, out diagnosticInfo);
            return ToResultList(results);
        }

        public void IDtmSingleDeviceDataAccess_ItemListRequest(string invokeId)
        {
            // Answered on a background thread, and only when the container implements
            // IDtmSingleDeviceDataAccessEvents.
            RunAsync("ItemList", () =>
            {
                IDtmSingleDeviceDataAccessEvents events = _FdtContainer as IDtmSingleDeviceDataAccessEvents;
                if (events != null)
                {
                    events.OnItemListResponse(invokeId, IDtmSingleInstanceDataAccess_GetItemList());
                }
            });
        }

        /// <summary>
        /// Reads the selected items from the device; the answer comes through the frame's
        /// IDtmSingleDeviceDataAccessEvents unless the request is cancelled first.
        /// </summary>
        public void IDtmSingleDeviceDataAccess_ReadRequest(string invokeId, string itemSelectionList)
        {
            CancellationToken cancelToken = StartOperation(invokeId);
            ItemCollection items = ToItems(itemSelectionList);
            RunAsync("Read", () =>
            {
                string response = string.Empty;
                // When offline (null token) or when the list does not parse, an empty response is
                // still sent.
                if (cancelToken != null && items != null)
                {
                    ItemValueResultCollection values;
                    DiagnosticInfoCollection diagnosticInfo;
                    Read(new DTMOperationContext { Function = OnlineFunctionId }, items, out values, out diagnosticInfo);
                    response = ToItemList(values);
                }
                EndOperation(invokeId);
                IDtmSingleDeviceDataAccessEvents events = _FdtContainer as IDtmSingleDeviceDataAccessEvents;
                // Cancellation is checked only after the read. A request cancelled in the meantime
                // gets no response at all.
                if (events != null && (cancelToken == null || !cancelToken.IsCancellationRequested))
                {
                    events.OnReadResponse(invokeId, response);
                }
            });
        }

        public void IDtmSingleDeviceDataAccess_WriteRequest(string invokeId, string itemList)
        {
            CancellationToken cancelToken = StartOperation(invokeId);
            ItemValueCollection items = ToItemValues(itemList, "Item");
            RunAsync("Write", () =>
            {
                string response = string.Empty;
                // Cancellation is checked before the write. A cancelled write gets an empty
                // response, which is always sent.
                if (cancelToken != null && items != null && !cancelToken.IsCancellationRequested)
                {
                    ItemResultCollection results;
                    DiagnosticInfoCollection diagnosticInfo;
                    Write(new DTMOperationContext { Function = OnlineFunctionId }, items, out results, out diagnosticInfo);
                    response = ToResultList(results);
                }
                EndOperation(invokeId);
                IDtmSingleDeviceDataAccessEvents events = _FdtContainer as IDtmSingleDeviceDataAccessEvents;
                if (events != null)
                {
                    events.OnWriteResponse(invokeId, response);
                }
            });
        }

        public bool IDtmSingleDeviceDataAccess_CancelRequest(string invokeId)
        {
            return IDtmOnlineParameter_CancelAction(invokeId);
        }

        #endregion

        #region Diagnosis

        /// <summary>
        /// Reads the items of the FDA configuration's deviceStatusSection from the device:
        /// DeviceStatus (online) with Item (name, label, value, status); empty while offline.
        /// </summary>
        public string IDtmOnlineDiagnosis_GetDeviceStatus()
        {
            if (_ConnectionStatus != CommunicationStatus.Online)
            {
                return string.Empty;
            }

            ItemCollection items = new ItemCollection();
            Section section = GetFDASection(DeviceStatusSectionName);
            if (section != null)
            {
                // Only GroupItemDefinition items placed directly in the section are read.
                foreach (GroupItemDefinition item in section.Children.OfType<GroupItemDefinition>())
                {
                    items.Add(new Item(item.Name));
                }
            }

            XElement status = new XElement("DeviceStatus", new XAttribute("online", true));
            // Without status items the answer is an empty DeviceStatus marked online.
            if (items.Count > 0)
            {
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnosticInfo;
                Read(new DTMOperationContext { Function = OnlineFunctionId }, items, out values, out diagnosticInfo);
                foreach (ItemValueResult value in values)
                {
                    FDAVariableDefinition definition = GetVariableDefinition(value.Name);
                    status.Add(new XElement("Item", new XAttribute("name", value.Name),
                        new XAttribute("label", definition == null || definition.Label == null ? value.Name : GetString(definition.Label)),
                        new XAttribute("value", ToText(value.Value)),
                        new XAttribute("status", StatusCode.IsGood(value.StatusCode) ? "Good" : value.StatusCode.Code.ToString(CultureInfo.InvariantCulture))));
                }
            }
            return status.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Compares the data set with the device: Compare with Item (name, dataSet, device, equal);
        /// empty while offline.
        /// </summary>
        public string IDtmOnlineDiagnosis_Compare()
        {
            if (_ConnectionStatus != CommunicationStatus.Online)
            {
                return string.Empty;
            }

            ItemCollection items = new ItemCollection();
            foreach (string name in GetDownloadItemsOrderMap().SelectMany(group => group))
            {
                items.Add(new Item(name));
            }
            ItemValueResultCollection deviceValues;
            ItemValueResultCollection dataSetValues;
            DiagnosticInfoCollection diagnosticInfo;
            Read(new DTMOperationContext { Function = OnlineFunctionId }, items, out deviceValues, out diagnosticInfo);
            // The data set values pass through ToValue and ToText, so both sides are compared as
            // normalized text.
            ReadDataSet(items, out dataSetValues, out diagnosticInfo);

            XElement compare = new XElement("Compare");
            foreach (Item item in items)
            {
                // A value the device could not deliver counts as null, so that item is never
                // equal.
                string device = deviceValues.Contains(item.Name) && StatusCode.IsGood(deviceValues[item.Name].StatusCode) ? ToText(deviceValues[item.Name].Value) : null;
                string dataSet = dataSetValues.Contains(item.Name) ? ToText(dataSetValues[item.Name].Value) : null;
                compare.Add(new XElement("Item", new XAttribute("name", item.Name), new XAttribute("dataSet", dataSet ?? string.Empty),
                    new XAttribute("device", device ?? string.Empty), new XAttribute("equal", device != null && device == dataSet)));
            }
            return compare.ToString(SaveOptions.DisableFormatting);
        }

        // Comparing with another DTM instance's data set is not offered.
        public bool IDtmDiagnosis_InitCompare(string systemTag)
        {
            return false;
        }

        public bool IDtmDiagnosis_Compare()
        {
            return false;
        }

        public bool IDtmDiagnosis_ReleaseCompare()
        {
            return true;
        }

        /// <summary>
        /// True when every value of the data set converts to its parameter's data type.
        /// </summary>
        public bool IDtmDiagnosis_Verify()
        {
            lock (_DataSet)
            {
                foreach (KeyValuePair<string, string> value in _DataSet)
                {
                    FDAVariableDefinition definition = GetVariableDefinition(value.Key);
                    // Parameters without a definition, and string or unknown types, always pass.
                    // The first value that does not convert stops the check.
                    if (definition != null && ToValue(value.Value, definition.DataType) == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        #region Frame events and data set lock

        public void IFdtEvents_OnChildParameterChanged(string systemTag)
        {
            _Log.Info("DeviceDTMBase::IFdtEvents_OnChildParameterChanged: " + systemTag);
        }

        public void IFdtEvents_OnParameterChanged(string systemTag, string parameter)
        {
            _Log.Info("DeviceDTMBase::IFdtEvents_OnParameterChanged: " + systemTag + " " + parameter);
        }

        /// <summary>
        /// Another user locked the data set: it cannot be changed here until unlocked.
        /// </summary>
        public void IFdtEvents_OnLockDataSet(string systemTag, string userName)
        {
            // The frame's lock and the DTM's own LockDataSet share one flag, so either unlock
            // clears it.
            _IsDataSetLocked = true;
        }

        public bool IFdtEvents_OnUnlockDataSet(string systemTag, string userName)
        {
            _IsDataSetLocked = false;
            return true;
        }

        public bool LockDataSet()
        {
            _IsDataSetLocked = true;
            return true;
        }

        public bool UnlockDataSet()
        {
            _IsDataSetLocked = false;
            return true;
        }

        /// <summary>
        /// Marks the DTM as changed, so the frame saves it.
        /// </summary>
        public bool SaveRequest()
        {
            _IsDirty = true;
            return true;
        }

        public bool IGenericAuditTrail_StartAuditSequence()
        {
            _Log.Info("DeviceDTMBase::AuditTrail: sequence started");
            return true;
        }

        public bool IGenericAuditTrail_EndAuditSequence()
        {
            _Log.Info("DeviceDTMBase::AuditTrail: sequence ended");
            return true;
        }

        public void IGenericAuditTrail_AuditTrailEvent(string logEntry)
        {
            _Log.Info("DeviceDTMBase::AuditTrail: " + logEntry);
        }

        /// <summary>
        /// The DTM shows no dialog of its own: the message goes to the user through the frame and the
        /// default button is the answer.
        /// </summary>
        public string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            // Title and content are used as resource keys. Without a resource provider the keys
            // themselves are shown.
            ReportErrorToFrame(GetString(title) + ": " + GetString(msgContent));
            return msgDefaultButton;
        }

        #endregion

        #region Application data, user level, features and cache

        public string HandleGetApplicationData(string parameterName)
        {
            return _SOLRELIOApp.GetApplicationData(parameterName) ?? string.Empty;
        }

        public bool HandleSetApplicationData(string parameterName, string parameterValue)
        {
            _SOLRELIOApp.SetApplicationData(parameterName, parameterValue);
            return true;
        }

        /// <summary>
        /// 0 = Service, 1 = Maintenance, 2 = Operator, 3 = Observer, from the frame's user information.
        /// </summary>
        public int GetUserLevel()
        {
            return _UserLevel;
        }

        public bool IsFeatureSetMatch(int mode, string expressionString)
        {
            // The mode is not used. Without a device the answer is false.
            return _SOLRELIOApp.Device != null && _SOLRELIOApp.Device.IsFeatureSetMatch(expressionString);
        }

        public bool IsFeatureEnabled(int mode, string name)
        {
            return _SOLRELIOApp.Device != null && _SOLRELIOApp.Device.IsFeatureEnabled(name);
        }

        /// <summary>
        /// True when the device has no features or all of them are read.
        /// </summary>
        public bool IsAllFeaturesInitialized(int mode)
        {
            IDevice device = _SOLRELIOApp.Device;
            // No device, or no feature manager, also counts as fully initialized.
            return device == null || device.FeatureManager == null || device.FeatureManager.IsAllFeaturesInitialized();
        }

        public bool ExpireCache()
        {
            return _SOLRELIOApp.ExpireAllCachedData();
        }

        /// <summary>
        /// Expires the cached values of the comma separated parameters.
        /// </summary>
        public bool ExpireCacheParameters(string parameters)
        {
            // Works only when the device's data source is the DataSource class itself.
            DataSource dataSource = _SOLRELIOApp.Device == null ? null : _SOLRELIOApp.Device.DataSource as DataSource;
            if (dataSource == null || string.IsNullOrEmpty(parameters))
            {
                return false;
            }
            // Example: "A, B,,C" expires A, B and C. Empty entries are dropped and spaces trimmed.
            dataSource.ExpireCachedData(parameters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray());
            return true;
        }

        public void ExpireAllCachedAndFeatures()
        {
            ClientFDADevice device = _SOLRELIOApp.Device as ClientFDADevice;
            if (device != null)
            {
                device.ExpireAllCachedAndFeatures();
            }
        }

        public bool IsFeatureRefreshed()
        {
            ClientFDADevice device = _SOLRELIOApp.Device as ClientFDADevice;
            // False when the device is not a ClientFDADevice.
            return device != null && device.IsFeatureRefreshed();
        }

        public void ReadFeature(string featureName)
        {
            ClientFDADevice device = _SOLRELIOApp.Device as ClientFDADevice;
            if (device != null)
            {
                device.ReadFeature(featureName);
            }
        }

        #endregion

        #region User interface controls

        public void RegisterActiveX(string invokeID, object activeXCtrl)
        {
            lock (_ActiveXControls)
            {
                // Registering an invokeID again replaces its earlier control, so there is at most
                // one entry per id.
                _ActiveXControls.RemoveAll(a => a.InvokeId == invokeID);
                _ActiveXControls.Add(new ActiveXInformation(invokeID, activeXCtrl));
            }
        }

        public void UnRegisterActiveX(string invokeID)
        {
            lock (_ActiveXControls)
            {
                _ActiveXControls.RemoveAll(a => a.InvokeId == invokeID);
            }
        }

        /// <summary>
        /// The control asks to be closed: the DTM no longer serves it.
        /// </summary>
        public void CloseActiveXControlByInvokeID(string activeXID)
        {
            UnRegisterActiveX(activeXID);
        }

        #endregion

        #region Helpers

        protected string GetString(string key)
        {
            // Falls back to the key itself while no resource provider is set.
            return _SOLRELIOApp.ResourceProvider == null ? key : _SOLRELIOApp.ResourceProvider.GetString(key);
        }

        private Section GetFDASection(string name)
        {
            FDADeviceConfiguration configuration = _SOLRELIOApp.Device == null ? null : _SOLRELIOApp.Device.FDADeviceConfiguration;
            return configuration == null ? null : configuration.GetSection(name);
        }

        private XDocument LoadPackageXml(string fileName)
        {
            string path = GetResourcePath(fileName);
            // A missing file gives null and callers answer with an empty result.
            if (!System.IO.File.Exists(path))
            {
                return null;
            }
            return XDocument.Load(path);
        }

        /// <summary>
        /// A token for a new operation on the device, or null while the DTM is offline or releasing.
        /// </summary>
        private CancellationToken StartOperation(string invokeId)
        {
            if (_ConnectionStatus != CommunicationStatus.Online || _IsPrepareToReleaseCalled)
            {
                _Log.Error("DeviceDTMBase: the DTM is not online, refused " + invokeId);
                return null;
            }
            CancellationToken cancelToken = new CancellationToken();
            lock (_Operations)
            {
                // Starting again with the same invokeId replaces the entry, and the older token
                // can then no longer be cancelled through the map.
                _Operations[invokeId ?? string.Empty] = cancelToken;
            }
            return cancelToken;
        }

        private void EndOperation(string invokeId)
        {
            lock (_Operations)
            {
                // Removing an id that is not there does nothing.
                _Operations.Remove(invokeId ?? string.Empty);
            }
        }

        private void CancelOperations()
        {
            lock (_Operations)
            {
                // The tokens stay in the map until their own operation calls EndOperation.
                foreach (CancellationToken cancelToken in _Operations.Values)
                {
                    cancelToken.Cancel();
                }
            }
        }

        private void RunAsync(string name, Action work)
        {
            // Every exception from the work is logged and not rethrown, so a failure ends only
            // that thread.
            Thread thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    _Log.Exception("DeviceDTMBase: " + name + " failed", ex);
                }
            });
            // A background thread does not keep the process alive. The thread name carries the
            // operation name, for example "DTM Upload".
            thread.IsBackground = true;
            thread.Name = "DTM " + name;
            thread.Start();
        }

        private XElement ParseXml(string xml)
        {
            // Null or empty input gives null without logging. Only malformed XML is logged.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                return XElement.Parse(xml);
            }
            catch (System.Xml.XmlException ex)
            {
                _Log.Error("DeviceDTMBase: not an XML document: " + ex.Message);
                return null;
            }
        }

        private ItemCollection ToItems(string itemSelectionList)
        {
            XElement list = ParseXml(itemSelectionList);
            if (list == null)
            {
                return null;
            }
            ItemCollection items = new ItemCollection();
            // Any child element with a name attribute counts, whatever its element name. Children
            // without a name attribute are skipped.
            foreach (XElement selection in list.Elements().Where(e => e.Attribute("name") != null))
            {
                items.Add(new Item((string)selection.Attribute("name")));
            }
            return items;
        }

        private ItemValueCollection ToItemValues(string xml, string elementName)
        {
            XElement list = ParseXml(xml);
            if (list == null)
            {
                return null;
            }
            ItemValueCollection items = new ItemValueCollection();
            // Only child elements with the given name are taken. Each value is converted to its
            // variable's data type, and without a definition it stays text.
            foreach (XElement item in list.Elements(elementName))
            {
                string name = (string)item.Attribute("name");
                FDAVariableDefinition definition = GetVariableDefinition(name);
                items.Add(new ItemValue(name, ToValue((string)item.Attribute("value"), definition == null ? null : definition.DataType)));
            }
            return items;
        }

        private static string ToItemList(ItemValueResultCollection values)
        {
            XElement list = new XElement("ItemList");
            foreach (ItemValueResult value in values)
            {
                list.Add(new XElement("Item", new XAttribute("name", value.Name), new XAttribute("value", ToText(value.Value)),
                    new XAttribute("status", StatusCode.IsGood(value.StatusCode) ? "Good" : value.StatusCode.Code.ToString(CultureInfo.InvariantCulture))));
            }
            return list.ToString(SaveOptions.DisableFormatting);
        }

        private static string ToResultList(ItemResultCollection results)
        {
            XElement list = new XElement("ItemList");
            foreach (ItemResult result in results)
            {
                list.Add(new XElement("Item", new XAttribute("name", result.Name),
                    new XAttribute("status", StatusCode.IsGood(result.StatusCode) ? "Good" : result.StatusCode.Code.ToString(CultureInfo.InvariantCulture))));
            }
            return list.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A value as the data set keeps it (invariant text, floating point values round trip).
        /// </summary>
        protected static string ToText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is float || value is double)
            {
                // "R" keeps float and double values round-tripping; for example 0.1f gives "0.1"
                // and not a longer expansion.
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            }
            // Everything else uses invariant formatting; for example true gives "True", which
            // ToValue reads back as true.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The data set's text as a value of the parameter's data type; the text itself for strings and
        /// unknown types, null when it does not convert.
        /// </summary>
        protected static object ToValue(string text, string dataType)
        {
            if (text == null)
            {
                return null;
            }
            try
            {
                switch (dataType)
                {
                    case "Float":
                        return float.Parse(text, CultureInfo.InvariantCulture);
                    case "Double":
                        return double.Parse(text, CultureInfo.InvariantCulture);
                    case "Bool":
                        // "1" gives true and "0" gives false. Any other text goes through
                        // bool.Parse, so "True" gives true and "yes" throws FormatException and
                        // gives null.
                        return text == "1" || (text != "0" && bool.Parse(text));
                    case "Byte":
                        return byte.Parse(text, CultureInfo.InvariantCulture);
                    case "Int16":
                        return short.Parse(text, CultureInfo.InvariantCulture);
                    case "UInt16":
                        return ushort.Parse(text, CultureInfo.InvariantCulture);
                    case "Int":
                    case "Int24":
                    case "Int32":
                        // Int24 is parsed as a plain int.
                        return int.Parse(text, CultureInfo.InvariantCulture);
                    case "UInt32":
                        return uint.Parse(text, CultureInfo.InvariantCulture);
                    default:
                        // Strings and unknown or null types are returned as the text itself.
                        return text;
                }
            }
            catch (FormatException)
            {
                // Example: "abc" for Int32 gives null here, and "70000" for Int16 gives null
                // through the overflow branch.
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        private static int ToInt(string text, int defaultValue)
        {
            int value;
            // Example: "12" gives 12, while null, empty or "1.5" give the default.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        #endregion
    }
}
