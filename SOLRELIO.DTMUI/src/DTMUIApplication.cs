using System;
using System.Globalization;
using System.Reflection;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Base of the DTMs' user interface applications (DTM5700UIApplication, DTMGDMUIApplication, ...).
    /// It opens the DTM's package (the same package the DTM reads), its device registry and language
    /// file, and builds the UI device of the registry's UI device definition, resolved through the
    /// container with the data source the product application created; the product application then
    /// gives the device its DtmDeviceControlFactory. The product application passes the rest to its
    /// DTM object; without one, every call answers its failure value.
    /// _Log is the logger the product gave: an NLog.Logger (1600E) or an ILogger (the others).
    /// </summary>
    public abstract class DTMUIApplication : IDTMUIApplication
    {
        /// <summary>
        /// The package file of the device registry; a device set named by BuildDevice(name) may have
        /// its own, DeviceRegistry.&lt;name&gt;.xml.
        /// </summary>
        public const string DeviceRegistryFile = "DeviceRegistry.xml";

        /// <summary>
        /// The culture whose language file is read when the frame's language has none.
        /// </summary>
        public const string DefaultCulture = "en-US";

        protected dynamic _Log;
        protected ILogger _Logger;
        protected string _InvokeID;
        protected string _DeviceTag = string.Empty;
        protected int _LanguageID;
        protected AssemblyPackageInformation _PackageInformation;
        protected DTMPackage _Package;
        protected ITypeLoader _TypeLoader;
        protected DTMContainer _Container;
        protected DeviceRegistry _DeviceRegistry;
        protected ResourceProvider _ResourceProvider;
        protected DTMDataSource _DataSource;
        protected IDevice _Device;
        private readonly NLog.Logger _NLogLogger;
        private bool _Disposed;

        protected DTMUIApplication(ILogger logger, string invokeID, AssemblyPackageInformation packageInfo)
        {
            _Log = logger;
            _Logger = logger;
            _InvokeID = invokeID;
            _PackageInformation = packageInfo;
            _LanguageID = CultureInfo.GetCultureInfo(DefaultCulture).LCID;
        }

        protected DTMUIApplication(NLog.Logger logger, string invokeID, AssemblyPackageInformation packageInfo)
            : this(new Logger(logger), invokeID, packageInfo)
        {
            _Log = logger;
            _NLogLogger = logger;
        }

        #region Properties

        public int FunctionID { get; set; }

        public IDPIContainer Container
        {
            get { return _Container; }
        }

        public ITypeLoader TypeLoader
        {
            get { return _TypeLoader; }
        }

        public DeviceRegistry DeviceRegistry
        {
            get { return _DeviceRegistry; }
        }

        public IDevice Device
        {
            get { return _Device; }
        }

        public IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
        }

        #endregion

        #region Building the device

        /// <summary>
        /// Opens the package and its container (once), and reads the device registry of the device
        /// set: DeviceRegistry.&lt;deviceName&gt;.xml when the package has it, else DeviceRegistry.xml.
        /// False when the registry can't be read.
        /// </summary>
        public bool Initialize(string deviceName)
        {
            if (_Package == null)
            {
                _Package = new DTMPackage(_PackageInformation, _Logger);
                _TypeLoader = new TypeLoader(_Package, _Logger);
                _Container = new DTMContainer();
                _Container.RegisterInstance<IDPIContainer>(_Container);
                _Container.RegisterInstance<IDPIPackage>(_Package);
                _Container.RegisterInstance<ITypeLoader>(_TypeLoader);
                _Container.RegisterInstance<ILogger>(_Logger);
                if (_NLogLogger != null)
                {
                    _Container.RegisterInstance<NLog.Logger>(_NLogLogger);
                }
                _Container.RegisterInstance<IDTMUIApplication>(this);
            }

            string registryFile = string.IsNullOrEmpty(deviceName) ? DeviceRegistryFile : "DeviceRegistry." + deviceName + ".xml";
            if (!System.IO.File.Exists(_Package.GetFileAbsoultePath(registryFile)))
            {
                registryFile = DeviceRegistryFile;
            }

            if (_DeviceRegistry != null)
            {
                _DeviceRegistry.Dispose();
            }
            _DeviceRegistry = new DeviceRegistry(_TypeLoader, _Logger);
            if (!_DeviceRegistry.Load(_Package.GetFileAbsoultePath(registryFile)))
            {
                _Logger.Error("DTMUIApplication::Initialize: the package holds no readable " + registryFile);
                return false;
            }
            _Container.RegisterInstance<DeviceRegistry>(_DeviceRegistry);
            return true;
        }

        /// <summary>
        /// Reads the language file of the frame's language (en-US when the package has none for it)
        /// and registers the provider, which the UI device takes when it is built.
        /// </summary>
        public void LoadResourceProvider()
        {
            if (_ResourceProvider == null)
            {
                _ResourceProvider = new ResourceProvider(_Logger);
                _ResourceProvider.Package = _Package;
                _ResourceProvider.SetCurrentUICulture(GetCultureName(_LanguageID));
            }
            _Container.RegisterInstance<IResourceProvider>(_ResourceProvider);
        }

        /// <summary>
        /// Builds the UI device of the default device set; the product application has created the
        /// data source before.
        /// </summary>
        public virtual bool BuildDevice()
        {
            return BuildUIDevice(null);
        }

        private bool BuildUIDevice(string deviceName)
        {
            if (_DataSource == null)
            {
                _Logger.Error("DTMUIApplication::BuildDevice: no data source");
                return false;
            }

            if (!Initialize(deviceName))
            {
                _Logger.Error("DTMUIApplication::BuildDevice: Failed to Intialize _Package or _DeviceRegistry, Returning False");
                return false;
            }
            LoadResourceProvider();

            DeviceDefinition deviceDefinition = DeviceRegistry.GetDeviceDefinition(_DeviceTag);
            if (deviceDefinition == null || deviceDefinition.UIDeviceDefinition == null || deviceDefinition.ClientDeviceDefinition == null)
            {
                _Logger.Error("DTMUIApplication::BuildDevice: the registry has no UI device for " + _DeviceTag);
                return false;
            }

            Type deviceType;
            Assembly assembly;
            _TypeLoader.LoadFrom(deviceDefinition.UIDeviceDefinition.Type, out deviceType, out assembly);
            if (deviceType == null)
            {
                _Logger.Error("DTMUIApplication::BuildDevice: cannot load the UI device " + deviceDefinition.UIDeviceDefinition.Type);
                return false;
            }

            _Container.RegisterInstance<IDataSource>(_DataSource);
            _Container.RegisterInstance<DeviceDefinition>(deviceDefinition);
            _Container.RegisterTypeWithLifetimeManager(typeof(IDevice), deviceType);
            _Device = _Container.Resolve<IDevice>();
            if (_Device == null)
            {
                _Logger.Error("DTMUIApplication::BuildDevice: Failed to create the UI device");
                return false;
            }

            _Device.DeviceConfigurationPath = deviceDefinition.UIDeviceDefinition.ConfigurationPath;
            _Device.FDADeviceConfigurationPath = deviceDefinition.ClientDeviceDefinition.ConfigurationPath;
            if (!string.IsNullOrEmpty(deviceDefinition.ClientDeviceDefinition.ResourcePath))
            {
                _Device.ResourcePath = deviceDefinition.ClientDeviceDefinition.ResourcePath;
            }
            _Device.Initialize();
            _Container.RegisterInstance<IDevice>(_DeviceTag, _Device);
            _Device.ResourceProvider = _ResourceProvider;
            _Device.UserLevel = GetUserLevel();
            return true;
        }

        #endregion

        #region Language

        /// <summary>
        /// The frame changed the language: the texts of the new culture are read and the screens
        /// told (ResourceProvider.LanguageChanged).
        /// </summary>
        public void OnLanguageChanged(int languageID)
        {
            _LanguageID = languageID;
            if (_ResourceProvider != null)
            {
                _ResourceProvider.OnLanguageChanged(GetCultureName(languageID));
            }
        }

        /// <summary>
        /// The culture name of a Windows language id (0x0409: en-US); en-US for an unknown id.
        /// </summary>
        public static string GetCultureName(int languageID)
        {
            try
            {
                string name = languageID > 0 ? CultureInfo.GetCultureInfo(languageID).Name : string.Empty;
                return string.IsNullOrEmpty(name) ? DefaultCulture : name;
            }
            catch (CultureNotFoundException)
            {
                return DefaultCulture;
            }
        }

        #endregion

        #region Calls to the DTM (the product application passes them to its DTM object)

        public virtual void RegisterActiveX(object activeXCtrol)
        {
        }

        public virtual void UnRegisterActiveX()
        {
        }

        public virtual void CloseActiveXControl()
        {
        }

        public virtual bool SaveRequest()
        {
            return false;
        }

        public virtual bool LockDataSet()
        {
            return false;
        }

        public virtual bool UnLockDataSet()
        {
            return false;
        }

        public virtual string GetSchemaPath()
        {
            return string.Empty;
        }

        public virtual string GetFileAbsolutePath(string filename)
        {
            return string.Empty;
        }

        public virtual bool StartAuditSequence()
        {
            return false;
        }

        public virtual bool EndAuditSequence()
        {
            return false;
        }

        public virtual void AuditTrailEvent(string auditTrialXml)
        {
        }

        public virtual int GetUserLevel()
        {
            return 0;
        }

        public virtual IFdtContainer GetFrameContainer()
        {
            return null;
        }

        public virtual int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            result = string.Empty;
            diagInfo = string.Empty;
            return StatusCode.Bad.Code;
        }

        public virtual int ReadDispatcherSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            result = string.Empty;
            diagInfo = string.Empty;
            return StatusCode.Bad.Code;
        }

        public virtual int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            results = string.Empty;
            diagInfo = string.Empty;
            return StatusCode.Bad.Code;
        }

        public virtual string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            return string.Empty;
        }

        public virtual bool IsFeatureSetMatch(int mode, string expressionString)
        {
            return false;
        }

        public virtual bool IsFeatureEnabled(int mode, string name)
        {
            return false;
        }

        public virtual bool IsAllFeaturesInitialized(int mode)
        {
            return false;
        }

        public virtual bool IsFeatureRefreshed()
        {
            return false;
        }

        public virtual void ReadFeature(string featureName)
        {
        }

        public virtual void RefreshItem(string name, object value)
        {
        }

        public virtual bool IsPrivateDialogEnabled()
        {
            return false;
        }

        public virtual void CancelRequests(string sessionID)
        {
        }

        public virtual string GetApplicationData(string parameterName)
        {
            return string.Empty;
        }

        public virtual void SetApplicationData(string parameterName, string value)
        {
        }

        public virtual bool ExpireCache()
        {
            return false;
        }

        public virtual bool ExpireCacheParameters(string parameters)
        {
            return false;
        }

        public virtual void ExpireAllCachedAndFeatures()
        {
            ExpireCache();
        }

        /// <summary>
        /// The device's configuration changed (ConfigChangeManager): what the DTM has cached, and
        /// its features, are read again.
        /// </summary>
        public bool ExpireAllCachedData()
        {
            ExpireAllCachedAndFeatures();
            return true;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The device (which disposes its data source) and the registry go; the control is
        /// unregistered from the DTM.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _Disposed)
            {
                return;
            }
            _Disposed = true;
            UnRegisterActiveX();

            IDisposable device = _Device as IDisposable;
            if (device != null)
            {
                device.Dispose();
            }
            else if (_DataSource != null)
            {
                _DataSource.Dispose();
            }
            _Device = null;
            _DataSource = null;

            if (_DeviceRegistry != null)
            {
                _DeviceRegistry.Dispose();
                _DeviceRegistry = null;
            }
            if (_ResourceProvider != null)
            {
                _ResourceProvider.Dispose();
                _ResourceProvider = null;
            }
        }

        #endregion
    }
}
