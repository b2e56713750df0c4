namespace SOLRELIO.Network
{
    using System;
    using System.Collections.Generic;

    using SOLRELIO.Client;

    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Localization;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Base device class for all devices
    /// </summary>
    public abstract class Device : SOLRELIOBase
    {
        #region Fields

        /// <summary>
        /// _DataSource - 
        /// </summary>
        protected IDataSource _DataSource;

        /// <summary>
        /// _FDADeviceConfigurationPath - 
        /// </summary>
        protected string _FDADeviceConfigurationPath;

        /// <summary>
        /// _FDADeviceConfiguration - 
        /// </summary>
        protected FDADeviceConfiguration _FDADeviceConfiguration;

        /// <summary>
        /// _DeviceStatus - 
        /// </summary>
        protected int _DeviceStatus;

        /// <summary>
        /// _DeviceCommunicationStatus - 
        /// </summary>
        protected int _DeviceCommunicationStatus;

        /// <summary>
        /// _SOLRELIOContainer - 
        /// </summary>
        private IDPIContainer _SOLRELIOContainer;

        /// <summary>
        /// _Package - 
        /// </summary>
        private IDPIPackage _Package;

        /// <summary>
        /// _TypeLoader - 
        /// </summary>
        protected ITypeLoader _TypeLoader;

        /// <summary>
        /// _FeatureManager - 
        /// </summary>
        private FeatureManager _FeatureManager;
        /// <summary>
        /// _ResourceProvider - 
        /// </summary>
        protected IResourceProvider _ResourceProvider;

        /// <summary>
        /// ResourcePath - 
        /// </summary>
        private string _ResourcePath = string.Empty;

        /// <summary>
        /// _Log - 
        /// </summary>
        private ILogger _Log;

        #endregion

        #region Events

        /// <summary>
        /// OnlineStateChangedEvent - 
        /// </summary>
        private OnlineStateChangeEventDelegate _OnlineStateChangedEvent;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Device class. 
        /// </summary>
        /// <param name="container">The resolved container instance</param>
        /// <param name="dataSource">the data source</param>
        public Device(IDPIContainer container, IDataSource dataSource, ILogger logger) : base(logger)
        {
            // The logger is kept here as well as passed to the base so the type loader and the
            // configuration loader can use the same instance.
            _Log = logger;
            _DataSource = dataSource;
            _SOLRELIOContainer = container;

            // The resource provider and package must both be registered in the container; the type
            // loader below is built from the package, so the package is resolved first.
            _ResourceProvider = container.Resolve<IResourceProvider>();
            _Package = container.Resolve<IDPIPackage>();
            _TypeLoader = new TypeLoader(_Package, _Log);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Package of the Device.
        /// </summary>
        public IDPIPackage Package
        {
            get
            {
                return _Package;
            }
        }

        /// <summary>
        /// Gets the Type Loader of the Device.
        /// </summary>
        public ITypeLoader TypeLoader
        {
            get
            {
                return _TypeLoader;
            }
        }

        /// <summary>
        /// Gets or sets the control factory of the device.
        /// </summary>
        public IControlFactory ControlFactory { get; set; }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public IDataSource DataSource
        {
            get
            {
                return _DataSource;
            }
            // The setter ignores the value, so the data source can only be set through the
            // constructor.
            set
            {
            }
        }

        /// <summary>
        /// Gets the identity.
        /// </summary>
        public DeviceIdentity Identity
        {
            get
            {
                // Identity and DeviceID read through DataSource, so after Dispose has cleared the
                // data source they fail rather than return a stale value.
                return this.DataSource.Identity;
            }
        }

        /// <summary>
        /// Gets or sets the resource provider.
        /// </summary>
        public IResourceProvider ResourceProvider
        {
            get
            {
                return _ResourceProvider;
            }
            set
            {
                _ResourceProvider = value;
            }
        }

        /// <summary>
        /// Gets or sets the resource path.
        /// </summary>
        public string ResourcePath
        {
            get
            {
                return _ResourcePath;
            }
            set
            {
                _ResourcePath = value;
            }
        }

        /// <summary>
        /// Gets the device ID.
        /// </summary>
        public string DeviceID
        {
            get
            {
                return this.DataSource.Identity.DeviceID;
            }
        }

        /// <summary>
        /// Gets or sets the FDA Device configuration path
        /// </summary>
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

        /// <summary>
        /// Gets or sets the FDA Device configuration
        /// </summary>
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

        /// <summary>
        /// Gets or sets Device Communication Status
        /// </summary>
        public int DeviceCommunicationStatus
        {
            get
            {
                return _DeviceCommunicationStatus;
            }
            set
            {
                _DeviceCommunicationStatus = value;
                // Property-change subscribers are notified before the online-state handlers run.
                OnPropertyChanged("DeviceCommunicationStatus");

                if (_OnlineStateChangedEvent != null)
                {
                    // Only status 0 counts as online; every other value, negative ones included,
                    // reports offline. The handler fires on every assignment, even when the value
                    // has not changed.
                    bool isOnline = (_DeviceCommunicationStatus == 0) ? true : false;
                    _OnlineStateChangedEvent(isOnline);
                }
            }
        }

        /// <summary>
        /// Gets or sets SOLRELIOContainer
        /// </summary>
        public IDPIContainer SOLRELIOContainer
        {
            get
            {
                return _SOLRELIOContainer;
            }
            set
            {
                _SOLRELIOContainer = value;
            }
        }

        /// <summary>
        /// SOLRELIO Logger reference
        /// </summary>
        public ILogger Logger
        {
            get
            {
                return _Log;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Online state change event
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

        #region Public Methods

        /// <summary>
        /// Reads.
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="itemToRead">The item to read</param>
        /// <param name="resultValue">The result value</param>
        /// <param name="diagnosticInfo">The diagnostic info</param>
        /// <returns>The status</returns>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            // These arrays are replaced by the out arguments of the collection read; they matter
            // only if that call leaves them empty.
            ItemValueResult[] quieryResults = new ItemValueResult[1];
            DiagnosticInfo[] diagnosticInfos = new DiagnosticInfo[1];

            // Defaults to BadNotFound and Bad so the caller still gets a result when the data
            // source returns no entries for the item.
            resultValue = new ItemValueResult(itemToRead.Name);
            resultValue.StatusCode = StatusCode.BadNotFound;
            diagnosticInfo = new DiagnosticInfo();
            diagnosticInfo.StatusCode = StatusCode.Bad;

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(itemToRead);

            // A single item is wrapped in a one-element collection so there is one read path
            // through the data source.
            StatusCode status = Read(context, itemCollection, out quieryResults, out diagnosticInfos);

            // Only the first entry is taken; any extra results the data source returns for the
            // single item are ignored.
            if (quieryResults.Length > 0)
            {
                resultValue = quieryResults[0];
            }

            if (diagnosticInfos.Length > 0)
            {
                diagnosticInfo = diagnosticInfos[0];
            }

            return status;
        }

        /// <summary>
        /// Reads based on the item collection
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="itemCollection">Collection of items to be read</param>
        /// <param name="results">The results</param>
        /// <param name="di">The diagnostic info</param>
        /// <returns>The status</returns>
        private StatusCode Read(OperationContext context, ItemCollection itemCollection, out ItemValueResult[] results, out DiagnosticInfo[] di)
        {
            // Throws if called after Dispose, because the data source reference is cleared there.
            return _DataSource.Read(context, itemCollection, out results, out di);
        }

        /// <summary>
        /// Writes.
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="itemToWrite">The item value to write</param>
        /// <param name="result">The result</param>
        /// <param name="diagnosticInfo">The diagnotic info</param>
        /// <returns>The status</returns>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            return _DataSource.Write(context, itemToWrite, out result, out diagnosticInfo);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Dispose Method
        /// </summary>
        /// <param name="disposable">Disposable value</param>
        protected override void Dispose(bool disposable)
        {
            // The resource provider is disposed but not set to null, so it stays reachable through
            // ResourceProvider after disposal.
            if (disposable)
            {
                if (_ResourceProvider != null)
                {
                    _ResourceProvider.Dispose();
                }

                // Configuration is released before the data source; both references are cleared so
                // a second Dispose call skips them.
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
            // Runs a full collection on every dispose call, including the non-disposing path.
            GC.Collect();
        }

        #endregion

        #region Public Virtual Methods
        /// <summary>
        /// Virtual method to get the expired caches
        /// </summary>
        /// <returns>returns true if successful</returns>
        public abstract bool ExpireCache();

        /// <summary>
        /// Virtual method to get the expired caches based on parameters
        /// </summary>
        /// <param name="parameters">List of parameters to be expired</param>
        /// <returns>returns true if successful</returns>
        public abstract bool ExpireCacheParameters(List<string> parameters);

        /// <summary>
        /// Virtual method to Initialize device configuration file
        /// </summary>
        public virtual void InitializeDeviceConfiguration()
        {
            try
            {
                // A new configuration object replaces any earlier one without disposing it first.
                _FDADeviceConfiguration = new FDADeviceConfiguration(TypeLoader, _Log);
                _FDADeviceConfiguration.Load(_FDADeviceConfigurationPath);
            }
            catch (Exception ex)
            {
                // Load failures are logged and swallowed, so callers must check
                // FDADeviceConfiguration for a partly loaded or unloaded state.
                _Log.Exception("Failed to load FDA device configuration file" + _FDADeviceConfigurationPath, ex);
            }
        }
        #endregion Public Virtual Methods
    }
}
