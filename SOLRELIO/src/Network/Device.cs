/*
 * Wraps one data source as a device: it resolves the resource provider and package from the
 * container, builds a type loader, and forwards reads and writes to the data source. Identity and
 * DeviceID come from the data source, the device configuration is loaded on demand from
 * FDADeviceConfigurationPath, and setting DeviceCommunicationStatus notifies property listeners
 * and online-state subscribers. Dispose releases the resource provider, configuration and data
 * source.
 */
using System;
using System.Linq;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Configuration;

namespace SOLRELIO.Network
{
    public class Device : SOLRELIOBase
    {
        #region Attributes

        /// <summary>
        /// Owned by this device: Dispose disposes it and clears the field.
        /// </summary>
        protected IDataSource _DataSource;
        private string _ResourcePath = string.Empty;
        protected string _FDADeviceConfigurationPath;
        /// <summary>
        /// Set by InitializeDeviceConfiguration or the property setter; null until one of them
        /// runs.
        /// </summary>
        protected FDADeviceConfiguration _FDADeviceConfiguration;
        protected int _DeviceStatus;
        protected int _DeviceCommunicationStatus;

        IDPIContainer _SOLRELIOContainer;
        IDPIPackage _Package;
        protected ITypeLoader _TypeLoader;
        /// <summary>
        /// Also disposed by Dispose, even when it was replaced through the ResourceProvider setter.
        /// </summary>
        protected IResourceProvider _ResourceProvider;
        ILogger _Log;
        private OnlineStateChangeEventDelegate _OnlineStateChangedEvent;

        #endregion

        #region Constructors

        /// <summary>
        /// The container is used at once to resolve the resource provider and package; the type
        /// loader is built from that package.
        /// </summary>
        public Device(IDPIContainer container, IDataSource dataSource, ILogger logger)
            : base(logger)
        {
            _Log = logger;
            _DataSource = dataSource;
            _SOLRELIOContainer = container;
            _ResourceProvider = container.Resolve<IResourceProvider>();
            _Package = container.Resolve<IDPIPackage>();
            _TypeLoader = new TypeLoader(_Package, _Log);
        }

        #endregion

        #region Properties

        public IDPIPackage Package
        {
            get { return _Package; }
        }

        public ITypeLoader TypeLoader
        {
            get { return _TypeLoader; }
        }

        public IControlFactory ControlFactory { get; set; }

        public IDataSource DataSource
        {
            get
            {
                return _DataSource;
            }
            set
            {

            }
        }

        public DeviceIdentity Identity
        {
            get
            {
                // Reads through the data source, so it throws after Dispose has cleared it.
                return this.DataSource.Identity;
            }
        }

        public IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
            set { _ResourceProvider = value; }
        }

        public string ResourcePath
        {
            get { return _ResourcePath; }
            set { _ResourcePath = value; }
        }

        public string DeviceID
        {
            get
            {
                return this.DataSource.Identity.DeviceID;
            }
        }

        public string FDADeviceConfigurationPath
        {
            get
            {
                return _FDADeviceConfigurationPath;
            }
            set
            {
                _FDADeviceConfigurationPath = value;
            }
        }

        public FDADeviceConfiguration FDADeviceConfiguration
        {
            get
            {
                return _FDADeviceConfiguration;
            }
            set
            {
                _FDADeviceConfiguration = value;
            }
        }

        public int DeviceCommunicationStatus
        {
            get
            {
                return _DeviceCommunicationStatus;
            }
            set
            {
                _DeviceCommunicationStatus = value;
                base.OnPropertyChanged("DeviceCommunicationStatus");
                if (_OnlineStateChangedEvent != null)
                {
                    // Status 0 reports online (true); any other value reports false. Subscribers
                    // are told on every set, even when the value is unchanged, after
                    // PropertyChanged.
                    bool status = _DeviceCommunicationStatus == 0 ? true : false;
                    _OnlineStateChangedEvent(status);
                }
            }
        }

        public IDPIContainer SOLRELIOContainer
        {
            get { return _SOLRELIOContainer; }
            set { _SOLRELIOContainer = value; }
        }
        public ILogger Logger
        {
            get { return _Log; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Explicit accessors over the private delegate that the DeviceCommunicationStatus setter
        /// invokes.
        /// </summary>
        public event OnlineStateChangeEventDelegate OnlineStateChangedEvent
        {
            add
            {
                _OnlineStateChangedEvent += value;
            }
            remove
            {
                _OnlineStateChangedEvent -= value;
            }
        }

        #endregion
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResult[] results = new ItemValueResult[1];
            DiagnosticInfo[] diagnostics = new DiagnosticInfo[1];

            // Defaults returned when the data source yields empty arrays: Bad_NotReadable for the
            // value and Bad for the diagnostic.
            resultValue = new ItemValueResult(itemToRead.Name);
            resultValue.StatusCode = StatusCode.Bad_NotReadable;
            diagnosticInfo = new DiagnosticInfo();
            diagnosticInfo.StatusCode = StatusCode.Bad;

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(itemToRead);
            // Wraps the single item in a collection and takes the first result and diagnostic, if
            // any; the returned status is the data source's overall status.
            StatusCode operationStatus = Read(context, itemCollection, out results, out diagnostics);
            if (results.Length > 0)
            {
                resultValue = results[0];
            }
            if (diagnostics.Length > 0)
            {
                diagnosticInfo = diagnostics[0];
            }

            return operationStatus;
        }

        private StatusCode Read(OperationContext context, ItemCollection itemCollection, out ItemValueResult[] results, out DiagnosticInfo[] di)
        {
            // Throws after Dispose, since the data source field is then null.
            return _DataSource.Read(context, itemCollection, out results, out di);
        }

        /// <summary>
        /// Passes straight to the data source with no local checks; like Read, it throws after
        /// Dispose.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            return _DataSource.Write(context, itemToWrite, out result, out diagnosticInfo);
        }

        public void Dispose()
        {
            Dispose(true);
            // Take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases members; configuration and data source fields are then
        /// cleared, so Identity, DeviceID, Read and Write throw afterwards.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            // Dispose of the retained resource, if there is one.
            if (disposable)
            {
                if (_ResourceProvider != null)
                {
                    _ResourceProvider.Dispose();
                }
                if (_FDADeviceConfiguration != null)
                {
                    _FDADeviceConfiguration.Dispose();
                    _FDADeviceConfiguration = null;
                }
                if (_DataSource != null)
                {
                    _DataSource.Dispose();
                    _DataSource = null;
                }
            }
            // Runs a full garbage collection on every call, whether or not disposing is true.
            GC.Collect();
        }

        /// <summary>
        /// Each call builds a new configuration from the type loader and loads it from
        /// FDADeviceConfigurationPath; the previous instance is simply replaced.
        /// </summary>
        public virtual void InitializeDeviceConfiguration()
        {
            try
            {
                _FDADeviceConfiguration = new FDADeviceConfiguration(TypeLoader, _Log);
                // The field is assigned before Load, so if Load throws the property still returns
                // the new instance; only the log records the failure.
                _FDADeviceConfiguration.Load(_FDADeviceConfigurationPath);
            }
            catch (Exception ex)
            {
                _Log.Exception("Failed to load FDA device configuration file" + _FDADeviceConfigurationPath, ex);
            }
        }
    }
}
