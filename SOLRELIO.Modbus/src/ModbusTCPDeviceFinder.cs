/*
 * Searches for Modbus devices over TCP. Initialize reads the port, the IP address and the set of
 * slave addresses from the connection properties and sets the time budget. Find then checks that a
 * channel can be obtained and writes the parsed address back into the properties. It creates and
 * initializes a data source of the type named in the channel definition, then calls PollDevice, a
 * virtual hook that is empty here. Helper methods turn IPv4 addresses into numbers and list a
 * range of them.
 */
using System;
using System.Net;
using System.Collections.Generic;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Core;
using System.Linq;

namespace SOLRELIO.Modbus
{
    public class ModbusTCPDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        /// <summary>
        /// Set only after a successful initialization in Find, and null before that;
        /// GetCurrentPollAddress reports address 0 while it is null.
        /// </summary>
        protected IModbusDataSource _Source;
        protected IPAddress _IPAddress;
        /// <summary>
        /// Slave addresses parsed from ADDRESS_SET; their count scales TimeRemaining.
        /// </summary>
        protected List<int> _DeviceAddressList;
        protected int _Port;
        public IDataSource DataSource
        {
            //strong propery surfacing
            get { return _Source; }
        }

        /// <summary>
        /// Initialize replaces the default of 300 with 2000 once it has parsed the address set.
        /// </summary>
        protected int _SingleDevicePollTimeOut=300;
        
        public ModbusTCPDeviceFinder(IDPIApplication application, ILogger logger)
            : base(application, logger)
        {
            _Log = logger;
            _DeviceAddressList = new List<int>();
        }

        public int GetTimeRemaining()
        {
            return base.TimeRemaining;

        }

        /// <summary>
        /// Empty here, so Find on this class only initializes the data source. An override runs
        /// with _Source already initialized.
        /// </summary>
        protected virtual void PollDevice()
        {
        }

        /// <summary>
        /// Standard IDeviceFinder method. This is the entry method...
        /// </summary>
        public virtual void Find()
        {
            // Clears the previous run's errors and resets the old source's address, so
            // GetCurrentPollAddress reports 0 while the new search sets up.
            ErrorCollection.Clear();
            if (_Source != null)
                _Source.Address = 0;
            IsStop = false;
            _IsInProgress = true;
            if (ConnectionProperties == null)
            {
                _Log.Error("ModbusTCPDeviceFinder::Find. No ConnectionProperties information found..");
                _IsInProgress = false;
                return;
            }
            DiagnosticInfo info = null;
            // The channel serves only as a check that the connection can be made; it is not stored
            // in a field.
            IChannel channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, SOLRELIOApplication, out info);
            if (channel == null || (info != null && StatusCode.IsError(info.StatusCode)))
            {
                _Log.Error(string.Format("ModbusTCPDeviceFinder::Find: Failed to Initialize the channel for the type {0}", ConnectionProperties["CONNECTION_TYPE"]));
                ErrorCollection.Add(info);
                _IsInProgress = false;
                return;
            }
            if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                ConnectionProperties.GetAsInteger("MAX_TIMEOUT");
            // Only Initialize sets _IPAddress, so if it never parsed an address Find stops here.
            if (_IPAddress == null)
            {
                _Log.Error("ModbusTCPDeviceFinder::Find. No IP address information found..");
                _IsInProgress = false;
                return;
            }
            // The parsed values replace the raw strings so the data source below gets normalized
            // text; for example, PORT 0502 becomes 502.
            ConnectionProperties["IPADDRESS"] = _IPAddress.ToString();
            ConnectionProperties["PORT"] = _Port.ToString();
            var channelType = ConnectionProperties["CONNECTION_TYPE"];
            var channelDefinition = SOLRELIOApplication.DeviceRegistry.GetChannelDefinition(channelType);
            if (channelDefinition == null)
            {
                _Log.Error(string.Format("ModbusTCPDeviceFinder::Find: Failed to Initialize the ChannelDefinition for the type {0}", ConnectionProperties["CONNECTION_TYPE"]));
                _IsInProgress = false;
                return;
            }
            var type = SOLRELIOApplication.TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType);
            // The loaded type needs a constructor that takes the application and a logger. If the
            // created object does not implement IModbusDataSource, the result is null and Find
            // ends.
            IModbusDataSource source = Activator.CreateInstance(type, SOLRELIOApplication, _Log) as IModbusDataSource;
            if (source == null)
            {
                _Log.Error("ModbusTCPDeviceFinder::Find: Failed to Initialize ModbusDataSource");
                _IsInProgress = false;
                return;
            }
            source.ConfigurationPath = channelDefinition.DeviceFinderDataSourceConfigurationPath;
            source.ConnectionProperties = ConnectionProperties;
            source.Identity = new ModbusDeviceIdentity(ConnectionProperties);
            try
            {
                source.Initialize();
                // Assigned only after Initialize returns, so a failed initialization leaves any
                // earlier source in place.
                _Source = source;
                PollDevice();
            }
            finally
            {
                // Runs even when Initialize or PollDevice throws, so the in-progress flag is
                // cleared while the exception still reaches the caller.
                _IsInProgress = false;
            }
        }

        /// <summary>
        /// Initialize our variables.
        /// </summary>
        /// <param name="connectionProperties">Property bag for initializing connection values.</param>
        public override void Initialize(NamedProperties connectionProperties)
        {
            base.Initialize(connectionProperties);
            _DeviceAddressList = new List<int>();
            // 502 is the standard Modbus TCP port and stays only if reading PORT throws. The
            // fields are parsed in order, so a failure on PORT leaves the IP address unparsed and
            // the address list empty.
            _Port = 502;
            try
            {
                _Port = Convert.ToInt32(ConnectionProperties["PORT"]);
                _IPAddress = IPAddress.Parse(ConnectionProperties["IPADDRESS"]);
                _DeviceAddressList = NamedProperties.ToList(ConnectionProperties["ADDRESS_SET"]);
                //single device slave address poll timeout
                _SingleDevicePollTimeOut = 2000;
                // For example, three addresses give 3 × 2000 = 6000, and an empty set gives 0.
                base.TimeRemaining = _DeviceAddressList.Count * _SingleDevicePollTimeOut;
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
        }

        protected UInt32 reverseBytesArray(UInt32 ip)
        {
            // Reverses the byte order. With little-endian BitConverter, 0x01020304 becomes bytes
            // 04 03 02 01, which reversed read back as 0x04030201. IPAddress(long) prints that
            // value as 1.2.3.4.
            var convertedAddress = BitConverter.ToInt32(BitConverter.GetBytes(ip).Reverse().ToArray(), 0);
            return (UInt32)convertedAddress;
        }

        protected UInt32 ipToUint(Byte[] ipBytes)
        {
            var converter = new System.ComponentModel.ByteConverter();
            var result = (UInt32)0;
            int startPos = 24;
            foreach (var tmpByte in ipBytes)
            {
                if (result == 0)
                {
                    result = ((UInt32)converter.ConvertTo(tmpByte, typeof(UInt32))) << startPos;
                    startPos = startPos - 8;
                }
                else
                {
                    if (startPos >= 8)
                        result += ((UInt32)converter.ConvertTo(tmpByte, typeof(UInt32))) << startPos;
                    else
                        result += ((UInt32)converter.ConvertTo(tmpByte, typeof(UInt32)));
                    startPos = startPos - 8;
                }
            }
            return result;
        }

        public IEnumerable<string> GetIPRange(IPAddress startIP, IPAddress endIP)
        {
            uint uiStartIP = ipToUint(startIP.GetAddressBytes());
            uint uiEndIP = ipToUint(endIP.GetAddressBytes());
            for (var i = uiStartIP; i <= uiEndIP; i++)
            {
                yield return new IPAddress(reverseBytesArray(i)).ToString();
            }
        }

        public virtual int GetCurrentPollAddress()
        {
            if (_Source == null)
                return 0;
            return _Source.Address;
        }

        /// <summary>
        /// Both explicit members forward to the base class, so the interface and the base share one
        /// property bag and one error list.
        /// </summary>
        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get { return base.ConnectionProperties; }
            set { base.ConnectionProperties = value; }
        }

        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return base.GetErrors();
        }
    }
}
