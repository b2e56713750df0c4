/*
 * Holds the shared state for connecting to a data source: the application, a logger, progress and
 * cancellation flags, and what the connection produced (connected flag, data source, identity,
 * diagnostics). The constructor sets CancelOperation to false and MaxTime to 10. Progress, time
 * remaining and errors are read through virtual getters, which return the protected backing state
 * that subclasses update. Stop only sets CancelOperation, and nothing in this class reads that
 * flag.
 */
namespace SOLRELIO.Network
{
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Util;


    public class DataSourceConnectorBase
    {
        /// <summary>
        /// SOLRELIO Log
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// Gets or sets the SOLRELIO Application info
        /// </summary>
        public IDPIApplication SOLRELIOApplication
        {
            get;
            set;
        }

        /// <summary>
        /// Created with the connector and handed out by GetErrors; nothing in this class adds to
        /// it.
        /// </summary>
        protected DiagnosticInfoCollection _DiagnosticInfoCollection = new DiagnosticInfoCollection();

        /// <summary>
        /// Initializes a new instance of the DataSourceConnectorBase class.
        /// </summary>
        /// <param name="solrelioApplication">dpiapplication</param>
        /// <param name="logger">logger</param>
        public DataSourceConnectorBase(IDPIApplication solrelioApplication, ILogger logger)
        {
            _Log = logger;
            SOLRELIOApplication = solrelioApplication;

            CancelOperation = false;
            // A default of 10; the setter is protected, so only subclasses can change it
            // afterwards.
            MaxTime = 10;
        }

        /// <summary>
        /// Backing state for IsInProgress(); callers outside the class hierarchy can only see it
        /// through that virtual method.
        /// </summary>
        protected bool _IsInProgress
        {
            get;
            set;
        }

        #region Properties

        public bool IsConnected
        {
            get;
            protected set;
        }

        public int MaxTime
        {
            get;
            protected set;
        }

        protected int _TimeRemaining
        {
            get;
            set;
        }

        /// <summary>
        /// The setter is public, so any caller can raise or clear the flag, not just Stop.
        /// </summary>
        public bool CancelOperation
        {
            get;
            set;
        }

        public NamedProperties ConnectionProperties
        {
            get;
            protected set;
        }

        public IDataSource DataSource
        {
            get;
            protected set;
        }

        public DiagnosticInfo DiagnosticInfo
        {
            get;
            protected set;
        }

        public DeviceIdentity Identity
        {
            get;
            protected set;
        }

        public string ConnectedDeviceString
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the session ID
        /// </summary>
        public object SessionID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the inteface to setup handler
        /// </summary>
        public IDeviceSetup DeviceSetup
        {
            get;
            set;
        }
        #endregion

        #region Public Methods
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
            // Only raises the flag; in this class only the constructor ever sets it back to false.
            CancelOperation = true;
        }

        #endregion

    }
}
