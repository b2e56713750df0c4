using System;
using System.Collections.Generic;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Base of the DTM applications (HartDTMApplication, ...). Initialize opens the DTM's package,
    /// loads its language file and device registry, takes the registry's first DTM device as the
    /// device definition and lets the protocol application build the device and its data source
    /// (CreateDevice). The protocol application adds the communication (SetCommunication, Connect,
    /// Disconnect) and the product application the device check (ValidateDevice).
    /// </summary>
    public abstract class DTMApplication : IDPIDTMApplication
    {
        /// <summary>
        /// The package file holding the device registry.
        /// </summary>
        public const string DeviceRegistryFile = "DeviceRegistry.xml";

        /// <summary>
        /// Culture of the language file loaded until the frame sets a language.
        /// </summary>
        public const string DefaultCulture = "en-US";

        protected ILogger _Log;
        protected AssemblyPackageInformation _PackageInformation;
        protected DTMPackage _Package;
        protected ITypeLoader _TypeLoader;
        protected ResourceProvider _ResourceProvider;
        protected DTMContainer _Container;
        protected DeviceRegistry _DeviceRegistry;
        protected DTMDeviceDefinition _DeviceDefinition;
        protected IDevice _Device;
        protected IChannel _Channel;
        protected DeviceDTMBase _DeviceDTMBase;
        private readonly Dictionary<string, string> _ApplicationData = new Dictionary<string, string>();

        protected DTMApplication(ILogger logger, AssemblyPackageInformation packageInfo)
        {
            _Log = logger;
            _PackageInformation = packageInfo;
        }

        #region Properties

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

        public IDPIPackage Package
        {
            get { return _Package; }
        }

        public IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
        }

        public IChannel Channel
        {
            get { return _Channel; }
        }

        public DeviceDTMBase DeviceDTMBase
        {
            get { return _DeviceDTMBase; }
            set { _DeviceDTMBase = value; }
        }

        #endregion

        /// <summary>
        /// False when the package has no readable device registry, the registry no DTM device, or the
        /// device cannot be built.
        /// </summary>
        public virtual bool Initialize()
        {
            _Package = new DTMPackage(_PackageInformation, _Log);
            _TypeLoader = new TypeLoader(_Package, _Log);

            _ResourceProvider = new ResourceProvider(_Log);
            _ResourceProvider.Package = _Package;
            _ResourceProvider.SetCurrentUICulture(DefaultCulture);

            _Container = new DTMContainer();
            _Container.RegisterInstance<IDPIPackage>(_Package);
            _Container.RegisterInstance<IResourceProvider>(_ResourceProvider);
            _Container.RegisterInstance<ITypeLoader>(_TypeLoader);
            _Container.RegisterInstance<ILogger>(_Log);

            _DeviceRegistry = new DeviceRegistry(_TypeLoader, _Log);
            if (!_DeviceRegistry.Load(_Package.GetFileAbsoultePath(DeviceRegistryFile)))
            {
                _Log.Error("DTMApplication::Initialize: the package holds no readable " + DeviceRegistryFile);
                return false;
            }

            _DeviceDefinition = GetDefaultDeviceDefinition();
            if (_DeviceDefinition == null)
            {
                _Log.Error("DTMApplication::Initialize: the device registry defines no DTM device");
                return false;
            }

            return CreateDevice();
        }

        public abstract DeviceValidationCallBackResult ValidateDevice();

        /// <summary>
        /// Builds the device of _DeviceDefinition with its (not yet connected) data source.
        /// </summary>
        protected abstract bool CreateDevice();

        /// <summary>
        /// Builds the client device of the registry's client definition on the data source, with its
        /// FDA configuration and the features of its featureSection (read again from the device once the
        /// DTM is online), offline until the protocol application connects; false when it can't be created.
        /// </summary>
        protected bool CreateClientDevice(ClientDeviceDefinition clientDefinition, IDataSource dataSource)
        {
            Type deviceType = string.IsNullOrEmpty(clientDefinition.Type) ? typeof(ClientFDADevice) : _TypeLoader.LoadType(clientDefinition.Type);
            ClientFDADevice device = deviceType == null ? null : Activator.CreateInstance(deviceType, _Container, dataSource, _Log) as ClientFDADevice;
            if (device == null)
            {
                _Log.Error(GetType().Name + "::CreateDevice: cannot create the client device " + clientDefinition.Type);
                return false;
            }
            device.FDADeviceConfigurationPath = clientDefinition.ConfigurationPath;
            device.InitializeDeviceConfiguration();
            device.InitializeFeatures();
            device.DeviceCommunicationStatus = CommunicationStatus.Offline;
            _Device = device;
            return true;
        }

        public abstract bool SetCommunication(IFdtCommunication communication);

        public abstract StatusCode Connect(out DiagnosticInfo diagnosticInfo);

        public abstract void Disconnect();

        public DTMDeviceDefinition GetDefaultDeviceDefinition()
        {
            return GetDeviceDefinitions().FirstOrDefault();
        }

        public IEnumerable<DTMDeviceDefinition> GetDeviceDefinitions()
        {
            Section section = _DeviceRegistry == null ? null : _DeviceRegistry.GetSection("deviceSection");
            if (section == null)
            {
                return Enumerable.Empty<DTMDeviceDefinition>();
            }
            return section.Children.OfType<DTMDeviceDefinition>().ToList();
        }

        public virtual bool ExpireAllCachedData()
        {
            if (_Device == null || _Device.DataSource == null)
            {
                return false;
            }
            _Device.DataSource.ExpireAllCachedData();
            return true;
        }

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public string GetApplicationData(string key)
        {
            lock (_ApplicationData)
            {
                string value;
                return _ApplicationData.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetApplicationData(string key, string value)
        {
            lock (_ApplicationData)
            {
                _ApplicationData[key] = value;
            }
        }

        /// <summary>
        /// Loads the language file of the culture (en-US when the package has none for it).
        /// </summary>
        public void SetLanguage(string culture)
        {
            _ResourceProvider.OnLanguageChanged(culture);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (_Channel != null)
            {
                _Channel.Dispose();
                _Channel = null;
            }

            System.IDisposable device = _Device as System.IDisposable;
            if (device != null)
            {
                device.Dispose();
            }
            _Device = null;

            if (_DeviceRegistry != null)
            {
                _DeviceRegistry.Dispose();
                _DeviceRegistry = null;
            }
            _DeviceDTMBase = null;
        }
    }
}
