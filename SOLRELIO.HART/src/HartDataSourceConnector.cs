/*
 * Connects to one HART device by scanning for it, resolving its registry definitions and building
 * the HartDataSource the rest of the application reads through. Initialize must run first, because
 * it stores the connection properties that Connect and ConnectDevice read and also write into.
 * ConnectDevice runs a device finder over the ADDRESS_SET range, takes the first device found,
 * looks up its DeviceDefinition, opens a channel, then loads and initializes the data source and
 * hands the connector to any DeviceSetup. _TimeRemaining and _IsInProgress, shared with the base
 * class, report progress, and each early return clears _IsInProgress, sets IsConnected false and
 * returns a Bad status.
 */
using System;
using System.Threading;

using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Core;

using ELEMENTDEF = SOLRELIO.Configuration.ElementDefinition;

namespace SOLRELIO.HART
{
    public class HartDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {
        /// <summary>
        /// construtor
        /// </summary>
        /// <param name="solrelioApplication"></param>
        /// <param name="logger"></param>
        public HartDataSourceConnector(IDPIApplication solrelioApplication, ILogger logger)
            : base(solrelioApplication, logger)
        {
        }


        /// <summary>
        /// Intializes the connector
        /// </summary>
        /// <param name="connectionProperties"></param>
        /// <returns></returns>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            // Rejects null or empty properties up front, since ConnectDevice indexes into this
            // dictionary and writes ADDRESS_SET into it.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");

            _IsInProgress = true;

            // Starting progress budget in milliseconds; Connect resets it to 13000 before the scan
            // begins.
            _TimeRemaining = 14000; // 14s

            this.ConnectionProperties = connectionProperties;

            return  StatusCode.Good;
        }


        /// <summary>
        /// Connect process
        /// </summary>
        /// <returns></returns>
        public DiagnosticInfo Connect()
        {
            // Cleared before connecting, so a failed attempt leaves the connector reported as
            // disconnected even if an earlier attempt succeeded.
            this.IsConnected = false;

            _IsInProgress = true;

            // add progress time for property set 
            _TimeRemaining = 13000;

            return ConnectDevice();
        }


        /// <summary>
        /// Decrease time
        /// </summary>
        /// <param name="time"></param>
        protected void DecreaseTimeRemaining(int time)
        {
            // Subtracts and clamps at zero: any negative result becomes 0, so with 2 left,
            // subtracting 3 gives 0 rather than -1.
            _TimeRemaining -= time;

            if (_TimeRemaining <= -1)
                _TimeRemaining = 0;

        }

        /// <summary>
        /// Establish connection with the device
        /// </summary>
        /// <returns></returns>
        public DiagnosticInfo ConnectDevice() 
        {
            DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Good };
          
            /* step1. find device */
            // find device
            IDeviceFinder deviceFinder = null;

            // check if tag is shwean then set big range 
            if (this.ConnectionProperties.ContainsKey("DEVICE_TAG"))
                this.ConnectionProperties["ADDRESS_SET"] = "0-15";  // with device tag address field is not available

            // Runs after the DEVICE_TAG check, so an explicit ADDRESS wins: with DEVICE_TAG set
            // and ADDRESS "3", ADDRESS_SET ends up "3" and only that address is scanned instead of
            // "0-15".
            if (this.ConnectionProperties.ContainsKey("ADDRESS"))
                this.ConnectionProperties["ADDRESS_SET"] = this.ConnectionProperties["ADDRESS"];

            
            // The finder is chosen from the stored connection properties and receives the same
            // dictionary, including the ADDRESS_SET just written.
            deviceFinder = ChannelFactory.GetDeviceFinder(this.ConnectionProperties, this.SOLRELIOApplication);
            
            deviceFinder.Initialize(this.ConnectionProperties);
            
            // Starts the scan; the loop below then polls IsInProgress every 50 ms until the finder
            // reports it is done.
            deviceFinder.Find();

            DecreaseTimeRemaining(3);


            // wait for 
            while (deviceFinder.IsInProgress())
                Thread.Sleep(50);


            // check whether any device is present
            if (deviceFinder.GetDeviceList().Count == 0)
            {
                // No device answered anywhere in the scanned range.
                diagnosticInfo.StatusCode = StatusCode.Bad;
                this.IsConnected = false;

                _IsInProgress = false;
                
                return diagnosticInfo;
            }


            // Only the first entry of the finder's device list is used, even if several devices
            // were found.
            DeviceIdentity deviceIdentity = deviceFinder.GetDeviceList()[0];

            if (deviceIdentity == null)
            {
                diagnosticInfo.StatusCode = StatusCode.Bad;
                this.IsConnected = false;

                _IsInProgress = false;
                
                // could not find device
                return diagnosticInfo;
            }


            // The registry maps the found identity to a DeviceDefinition, which supplies the data
            // source type and configuration path used in step 3.
            DeviceDefinition deviceDefinition = this.SOLRELIOApplication.DeviceRegistry.GetDeviceDefinition(deviceIdentity);

            if (deviceDefinition == null)
            {
                diagnosticInfo.StatusCode = StatusCode.Bad;
                this.IsConnected = false;

                _IsInProgress = false;

                return diagnosticInfo;
            }


            /* step2. create channel based on DATO */

            // create IO channel
            IChannel channel = ChannelFactory.GetChannel(new OperationContext(), this.ConnectionProperties, this.SOLRELIOApplication, out diagnosticInfo);

            // GetChannel's out parameter has replaced the Good DiagnosticInfo created at the top
            // and may be null, so a new one is made before marking it Bad.
            if (channel == null)
            {
                if (diagnosticInfo == null)
                    diagnosticInfo = new DiagnosticInfo();

                diagnosticInfo.StatusCode = StatusCode.Bad;
                this.IsConnected = false;

                _IsInProgress = false;

                return diagnosticInfo;
            }

            DecreaseTimeRemaining(1);


            // The data source definition is picked by the connection type recorded in the found
            // identity.
            DataSourceDefinition dataSourceDefinition = deviceDefinition.GetDataSource(deviceIdentity.ConnectionType);


            DecreaseTimeRemaining(1);

            /* step3. create hART data source */


            HartConfiguration configuration = new HartConfiguration(dataSourceDefinition.ConfigurationPath,
                                         this.SOLRELIOApplication.TypeLoader, _Log);

            // The data source type is named in the definition and loaded at run time; it needs a
            // constructor taking (DeviceIdentity, IDPIApplication, ILogger) for the call below.
            Type dataSrcType = this.SOLRELIOApplication.TypeLoader.LoadType(dataSourceDefinition.Type);

            // The as cast yields null when the loaded type is not a HartDataSource.
            HartDataSource dataSource = Activator.CreateInstance(dataSrcType, deviceIdentity, this.SOLRELIOApplication, _Log) as HartDataSource;

            dataSource.Identity = deviceIdentity;

            dataSource.DataSourceDefinition     = dataSourceDefinition;
            dataSource.DeviceDefinition         = deviceDefinition;
            
            dataSource.ConfigurationPath       = dataSourceDefinition.ConfigurationPath;

            DecreaseTimeRemaining(1);


            // Initialize runs only after Identity, both definitions and ConfigurationPath have
            // been assigned.
            dataSource.Initialize();


            this.DataSource = dataSource;


            DecreaseTimeRemaining(1);

            /* step4. Fill other parameters */


            this.ConnectedDeviceString = NamedProperties.ToString(deviceIdentity);

            // The connector's Identity comes from the data source, which holds the found
            // deviceIdentity assigned above.
            this.Identity = this.DataSource.Identity;

            DecreaseTimeRemaining(1);

            // only show statue screen
            _TimeRemaining = 0;


            /* step5. device setup */
            if (this.DeviceSetup != null)
            {
                // Device setup receives the connector itself and runs before IsConnected becomes
                // true, so DataSource and Identity are already filled but IsConnected still reads
                // false.
                this.DeviceSetup.SetupDevice(this);
            }
            

            this.IsConnected = true;

            _IsInProgress = false;


      

            // On success this is the DiagnosticInfo produced by GetChannel, not the Good instance
            // created at the start.
            return diagnosticInfo;

        }


        #region IDataSourceConnector Members

        /// <summary>
        /// The explicit interface members below forward straight to the base class properties, so
        /// the interface view and the class report the same values.
        /// </summary>
        bool IDataSourceConnector.IsConnected
        {
            get { return base.IsConnected; }
        }

        int IDataSourceConnector.MaxTime
        {
            get { return base.MaxTime; }
        }

        string IDataSourceConnector.ConnectedDeviceString
        {
            get { return base.ConnectedDeviceString; }
        }

        NamedProperties IDataSourceConnector.ConnectionProperties
        {
            get { return base.ConnectionProperties; }
        }

        IDataSource IDataSourceConnector.DataSource
        {
            get { return base.DataSource; }
        }

        DiagnosticInfo IDataSourceConnector.DiagnosticInfo
        {
            get { return base.DiagnosticInfo; }
        }

        DeviceIdentity IDataSourceConnector.Identity
        {
            get { return base.Identity; }
        }

        object IDataSourceConnector.SessionID
        {
            get
            {
                return base.SessionID;
            }
            set
            {
                base.SessionID = value;
            }
        }

        IDeviceSetup IDataSourceConnector.DeviceSetup
        {
            get
            {
                return base.DeviceSetup;
            }
            set
            {
                base.DeviceSetup = value;
            }
        }

        #endregion

    }
}
