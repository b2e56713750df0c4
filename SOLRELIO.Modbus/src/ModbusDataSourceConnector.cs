/*
 * Connects to one Modbus device. Initialize stores the connection properties and a time budget.
 * Connect then resets state and calls ConnectDevice, which resolves the identity, the registered
 * device definition, a channel and the data-source definition, then creates the data-source class
 * by reflection. On success the data source, identity and a printable device string are stored in
 * base-class members, which explicit IDataSourceConnector properties expose. Initialize must run
 * first, because ConnectDevice builds everything from ConnectionProperties.
 */
using System;
using System.Xml.Serialization;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Serves a data source device such as meter by implementing IDataSourceConnector interface
    /// Routes the current request to appropriate device
    /// Creates an appropriate device configuration
    /// </summary>
    public class ModbusDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ModbusDataSourceConnector(IDPIApplication dpiApplication, ILogger logger)
            : base(dpiApplication, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Handles the initialization of a request method
        /// </summary>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");
            // Marks the connector busy and starts the time budget in milliseconds. No connection
            // is opened here; that is left to Connect.
            _IsInProgress = true;
            // Default time out is 10 seconds. Ideally we need to have this to be configuration based.
            _TimeRemaining = 10000;
            ConnectionProperties = connectionProperties;

            return StatusCode.Good;
        }

        public DiagnosticInfo Connect()
        {
            // IsConnected is cleared first, so any early return from ConnectDevice leaves it
            // false. It is set true only at the end of a full success.
            IsConnected = false;
            _IsInProgress = true;

            // Connect resets the remaining time to 10000, the same value Initialize uses for this
            // field.
            _TimeRemaining = 10000;

            return ConnectDevice();
        }


        public virtual DiagnosticInfo ConnectDevice()
        {
            var diagnosticInfo = new DiagnosticInfo { StatusCode = StatusCode.Bad };
            // Errors from an earlier attempt are dropped, so afterwards the collection holds at
            // most this attempt's channel failure.
            _DiagnosticInfoCollection.Clear();

            //Create Device Identity
            var identity = new DeviceIdentity(ConnectionProperties);
            if (identity == null)
            {
                _Log.Error("ModbusDataSourceConnector::ConnectDevice: DeviceIdentity is Null");
                return diagnosticInfo;
            }
            //Create Device definition
            var deviceDefinition = SOLRELIOApplication.DeviceRegistry.GetDeviceDefinition(identity);
            if (deviceDefinition == null)
            {
                _Log.Error(string.Format("ModbusDataSourceConnector::ConnectDevice: Failed to get DeviceDefinition for the device at the address {0}", identity.Address));
                return diagnosticInfo;
            }
            //Initialize the Channel
            if (ChannelFactory.GetChannel(new OperationContext(),ConnectionProperties, SOLRELIOApplication, out diagnosticInfo) == null)
            {
                _DiagnosticInfoCollection.Add(diagnosticInfo);
                _Log.Error(string.Format("ModbusDataSourceConnector::ConnectDevice: Failed to Initialize the channel for the device {0}. ", identity.DeviceModel));
                return diagnosticInfo;
            }
            //Get DataSourceDefinition
            var dataSourceDefinition = deviceDefinition.GetDataSource(identity.ConnectionType);
            if (dataSourceDefinition == null)
            {
                _Log.Error(string.Format("ModbusDataSourceConnector::ConnectDevice: Failed to Initialize DataSourceDefinition for the device {0}.", identity.DeviceModel));
                return new DiagnosticInfo { StatusCode = StatusCode.Bad };
            }
            //Load Configuration
            var deviceConfiguration = new ModbusDeviceConfiguration(dataSourceDefinition.ConfigurationPath, SOLRELIOApplication.TypeLoader, _Log);
            if (deviceConfiguration == null)
            {
                _Log.Error(string.Format("ModbusDataSourceConnector::ConnectDevice: Failed to get ModbusDeviceConfiguration for the device {0}.", identity.DeviceModel));
                return diagnosticInfo;
            }
            //Load Data Source type
            var dataSource = Activator.CreateInstance(SOLRELIOApplication.TypeLoader.LoadType(dataSourceDefinition.Type), new object[] { SOLRELIOApplication, _Log }) as ModbusDataSource;
            if (dataSource == null)
            {
                _Log.Error(string.Format("ModbusDataSourceConnector::ConnectDevice: Failed to initialize ModbusDataSource for the device {0}.", identity.DeviceModel));
                return new DiagnosticInfo { StatusCode = StatusCode.Bad };
            }
            //Apply the definition settings to the data source
            dataSource.Identity = identity;
            dataSource.ConfigurationPath = dataSourceDefinition.ConfigurationPath;
            dataSource.ConnectionProperties = ConnectionProperties;
            dataSource.Initialize();
            dataSource.ReadDelay = dataSourceDefinition.ReadDelay;
            dataSource.WriteDelay = dataSourceDefinition.WriteDelay;
            dataSource.RetryDelay = dataSourceDefinition.RetryDelay;

            // The data source is stored on the connector before DeviceSetup receives this
            // connector.
            DataSource = dataSource;
            ConnectedDeviceString = NamedProperties.ToString(DataSource.Identity);
            Identity = DataSource.Identity;

            //Check DeviceSetup not null and perform device setup tasks
            if (DeviceSetup != null)
            {
                //Perform post connection device setup activity
                DeviceSetup.SetupDevice(this);
            }
            // This point is reached only after every lookup succeeded. Device setup is optional
            // and is skipped when none has been assigned.
            IsConnected = true;
            // diagnosticInfo is null here if GetChannel gave no diagnostics on success, so a new
            // Good result is made. Otherwise the channel's object is reused and marked Good.
            if (diagnosticInfo == null)
                diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Good };
            else
                diagnosticInfo.StatusCode = StatusCode.Good;
            return diagnosticInfo;
        }
        /// <summary>
        /// The explicit interface members below forward to base-class state, so callers holding
        /// only the interface see the same values.
        /// </summary>
        bool IDataSourceConnector.IsConnected
        {
            get { return IsConnected; }
        }

        int IDataSourceConnector.MaxTime
        {
            get { return MaxTime; }
        }

        string IDataSourceConnector.ConnectedDeviceString
        {
            get { return ConnectedDeviceString; }
        }

        NamedProperties IDataSourceConnector.ConnectionProperties
        {
            get { return ConnectionProperties; }
        }

        IDataSource IDataSourceConnector.DataSource
        {
            get { return DataSource; }
        }

        DiagnosticInfo IDataSourceConnector.DiagnosticInfo
        {
            get { return DiagnosticInfo; }
        }

        DeviceIdentity IDataSourceConnector.Identity
        {
            get { return Identity; }
        }

        object IDataSourceConnector.SessionID
        {
            get { return SessionID; }
            set { SessionID = value; }
        }

        IDeviceSetup IDataSourceConnector.DeviceSetup
        {
            get { return DeviceSetup; }
            set { DeviceSetup = value; }
        }
    }
}
