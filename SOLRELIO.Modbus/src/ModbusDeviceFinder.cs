/*
 * Scans a Modbus link for devices. Initialize reads the addresses to poll and derives a
 * per-address timeout from the connection type and serial settings, which gives a total time
 * budget. Find opens the channel, builds the finder data source named by the channel definition,
 * and calls PollDevice, which derived classes override to do the polling. DataSource and
 * GetCurrentPollAddress expose the current source and its address, so callers can read scan
 * progress.
 */
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Core;

namespace SOLRELIO.Modbus
{

    public class ModbusDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        protected IModbusDataSource _Source;

        protected int _SingleDevicePollTimeOut;
        protected List<int> _DeviceAddressList;

        public IDataSource DataSource
        {
            get { return _Source; }
        }

        public ModbusDeviceFinder(IDPIApplication dpiApplication, ILogger logger) : base(dpiApplication,logger)
        {
            _Log = logger;
            _DeviceAddressList = new List<int>();
        }

        public int GetTimeRemaining()
        {
            return TimeRemaining;
        }

        /// <summary>
        /// Device polling
        /// </summary>
        protected virtual void PollDevice()
        {
        }

        public virtual void Find()
        {
            ErrorCollection.Clear();

            // Resets the address left from an earlier scan.
            if (_Source != null)
                _Source.Address = 0;
            IsStop = false;
            _IsInProgress = true;
            // ConnectionProperties must already be set through Initialize or the interface setter.
            // Each early return clears the in-progress flag, so callers do not wait on a scan that
            // never started.
            if (ConnectionProperties == null)
            {
                _Log.Error("ModbusDeviceFinder::Find: No ConnectionProperties information found..");
                _IsInProgress = false;
                return;
            }

            //Initialize the Channel
            DiagnosticInfo diagnosticInfo = null;
            if (ChannelFactory.GetChannel(new OperationContext(),ConnectionProperties, SOLRELIOApplication, out diagnosticInfo) == null)
            {
                _Log.Error(string.Format("ModbusDeviceFinder::Find: Failed to Initialize the channel for the type {0}", ConnectionProperties["CONNECTION_TYPE"]));
                ErrorCollection.Add(diagnosticInfo);
                _IsInProgress = false;
                return;
            }

            var connectionType = ConnectionProperties["CONNECTION_TYPE"];
            ChannelDefinition channelDefinition = SOLRELIOApplication.DeviceRegistry.GetChannelDefinition(connectionType);
            if (channelDefinition == null)
            {
                _Log.Error(string.Format("ModbusDeviceFinder::Find: Failed to Initialize the ChannelDefinition for the type {0}", ConnectionProperties["CONNECTION_TYPE"]));
                _IsInProgress = false;
                return;
            }

            // The data-source type and its configuration path come from the channel definition
            // rather than from any device definition.
            var modbusDataSource = System.Activator.CreateInstance(SOLRELIOApplication.TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType), SOLRELIOApplication, _Log) as IModbusDataSource;
            if (modbusDataSource == null)
            {
                _Log.Error("ModbusDeviceFinder::Find: Failed to Initialize ModbusDataSource");
                _IsInProgress = false;
                return;
            }

            modbusDataSource.ConfigurationPath = channelDefinition.DeviceFinderDataSourceConfigurationPath;
            modbusDataSource.ConnectionProperties = ConnectionProperties;

            modbusDataSource.Identity = new ModbusDeviceIdentity(ConnectionProperties);
            // The finally block clears the in-progress flag even when Initialize or PollDevice
            // throws. The exception still reaches the caller.
            try
            {
                modbusDataSource.Initialize();
                _Source = modbusDataSource;

                PollDevice();
            }
            finally
            {
                _IsInProgress = false;
            }
        }

        /// <summary>
        /// Multiplier for the RTU timeout: 2 at 4800 baud and below, 3 at 9600, and 4 at 19200 and
        /// at any other rate, including faster ones.
        /// </summary>
        private int GetRtuTimeOutDelta(int baudrate)
        {
            switch (baudrate)
            {
                case 1200:
                case 2400:
                case 4800:
                    return 2;
                case 9600:
                    return 3;
                case 19200:
                default:
                    return 4;
            }
        }

        public override void Initialize(NamedProperties connectionProperties)
        {
            base.Initialize(connectionProperties);

            var addressSet = "";
            // If its a TCP addressing mode we need to have a List of address to poll
            ConnectionProperties.TryGetValue("ADDRESS_SET", out addressSet);
            _DeviceAddressList = ParseAddressList(System.Convert.ToString(addressSet));

            // One second stays the delta for connection types that contain none of ascii, rtu or
            // bluetooth. Bluetooth also keeps it, because it passes the outer test but matches
            // neither inner branch.
            int timOutDeltaInMs = 1000;

            var connection_type = ConnectionProperties["CONNECTION_TYPE"];
            if (connection_type.Contains("ascii") || connection_type.Contains("rtu") || connection_type.Contains("bluetooth"))
            {
                //Timeout delta = 1.5 Chars + Response Time + Processing Time
                //1.5 Chars (in seconds) = 1.5 / (BaudRate / Chars in format ) => 1.5 * Chars in format / BaudRate
                //Response Time in seconds = (Delay in seconds which must be equal to or greater than 100ms) +
                //(Server request Processing 25 ms max, or depends upon implementation) + (Client Response Processing 25ms max)
                var baudRate = System.Convert.ToInt32(ConnectionProperties["BAUDRATE"]);
                var stopBits = System.Convert.ToInt32(ConnectionProperties["STOP_BITS"]);
                var parity = System.Convert.ToInt32(ConnectionProperties["PARITY"]);
                var dataBits = 8;
                // Bits per character are one start bit, eight data bits and the stop bits, plus
                // one when parity is nonzero. So 8N1 gives 10 and 8E1 gives 11.
                var charsInFormat = 1 + dataBits + stopBits;
                if (parity != 0)
                    charsInFormat = charsInFormat + 1;
                if (connection_type.Contains("ascii"))
                {
                    //ASCII mode
                    var charsPerSecond = (float)baudRate / (float)charsInFormat;
                    var totalTimePerChar = 60 / charsPerSecond; //in seconds
                    var defaultClientProcessingTime = 25; //ms
                    var defaultServerProcessingTime = 25; //ms
                    var serverTotalTime = defaultServerProcessingTime * totalTimePerChar;
                    var hostTotalTime = defaultClientProcessingTime * totalTimePerChar;
                    var defaultResponseTime = (float)1.5; //seconds
                    timOutDeltaInMs = (int)(1000 * (defaultResponseTime + serverTotalTime + hostTotalTime));

                }
                else if (connection_type.Contains("rtu"))
                {
                    //RTU mode
                    var charDaleyInSec = (float)charsInFormat / (float)baudRate;
                    timOutDeltaInMs = (int)
                    (1000 * (GetRtuTimeOutDelta(baudRate) * (charDaleyInSec + charDaleyInSec *
                    256)));
                }
            }

            // A 10 ms margin is added per address, giving 813 ms in the RTU example above.
            _SingleDevicePollTimeOut = timOutDeltaInMs + 10;
            // The budget is one timeout per listed address, so an empty list gives zero. Five
            // addresses at 813 ms give 4065.
            TimeRemaining = _DeviceAddressList.Count * _SingleDevicePollTimeOut;
        }

        public int GetCurrentPollAddress()
        {
            // Returns 0 until Find has built a data source.
            if (_Source == null)
                return 0;
            return _Source.Address;
        }

        #region IDeviceFinder Members

        /// <summary>
        /// These interface members forward to the base-class properties and error list.
        /// </summary>
        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get
            {
                return ConnectionProperties;
            }
            set
            {
                ConnectionProperties = value;
            }
        }

        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return GetErrors();
        }
        #endregion
    }

}
