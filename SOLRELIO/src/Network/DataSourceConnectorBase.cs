using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Core;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Holds the shared state for connectors. Cancellation is cooperative: Stop only sets a flag,
    /// which derived classes must poll.
    /// </summary>
    public class DataSourceConnectorBase
    {
        #region Attributes

        protected ILogger _Log;
        protected bool _IsInProgress { get; set; }

     
        #endregion

        #region constructors
        
        public DataSourceConnectorBase(IDPIApplication solrelioApplication, ILogger logger)
        {
            _Log = logger;
            SOLRELIOApplication = solrelioApplication;
            CancelOperation = false;
            // The limit is in seconds.
            MaxTime = 10;// Seconds
        }

        #endregion

        #region Properties

        public IDPIApplication SOLRELIOApplication { get; set; }

        public bool IsConnected { get; protected set; }

        public int MaxTime { get; protected set; }

        protected int _TimeRemaining { get; set; }

        public bool CancelOperation { get; set; }

        public NamedProperties ConnectionProperties { get; protected set; }

        public IDataSource DataSource { get; protected set; }

        public DiagnosticInfo DiagnosticInfo { get; protected set; }

        /// <summary>
        /// GetErrors returns this same instance, so callers see later additions.
        /// </summary>
        protected DiagnosticInfoCollection _DiagnosticInfoCollection = new DiagnosticInfoCollection();

        /// <summary>
        /// Gets DeviceIdentity info of connected device. This property contains the "IDENTITY", "DEVICE_ID" and "PROTOCOL_ID" keys. The associated
        /// values may be ommitted in the future.
        /// </summary>
        public DeviceIdentity Identity { get; protected set; }

        public string ConnectedDeviceString { get; protected set; }

        public object SessionID { get; set; }

        /// <summary>
        /// The property holding the reference to implementor of IDeviceSetup that represents concrete device setup object.
        /// </summary>
        public IDeviceSetup DeviceSetup { get; set; }

        #endregion

        #region Methods

        public virtual bool IsInProgress()
        {
            return _IsInProgress;
        }

        public virtual int GetTimeRemaining()
        {
            return _TimeRemaining;
        }

        public virtual DiagnosticInfoCollection GetErrors()
        {
            return _DiagnosticInfoCollection;
        }

        public virtual void Stop()
        {
            CancelOperation = true;
        }
        #endregion

    }
}
