using System.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Modbus;
using SOLRELIO.Network;
using StandIns.Modbus;
using Xunit;

namespace Modbus.Tests
{
    /// <summary>
    /// The connector, the data source's batch write and the TCP finder against the Modbus TCP
    /// slave stand-in, where one step of the job fails.
    /// </summary>
    public class ModbusConnectionTests : System.IDisposable
    {
        private readonly TestHost _Host = new TestHost();
        // Holding registers 0-149 only, so Totalizer (register 200) gets an exception reply.
        private readonly ModbusTcpSlave _Slave = new ModbusTcpSlave(new ModbusTcpSlaveSettings { HoldingRegisterCount = 150 });
        private readonly int _Port;
        private ModbusDataSource _DataSource;

        public ModbusConnectionTests()
        {
            _Port = _Slave.Start();
        }

        public void Dispose()
        {
            if (_DataSource != null)
                _DataSource.Dispose();
            _Slave.Dispose();
        }

        private NamedProperties TcpProperties(string ipAddress)
        {
            var properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.modbus.serial.tcp";
            properties["IPADDRESS"] = ipAddress;
            properties["PORT"] = _Port.ToString();
            properties["ADDRESS"] = "1";
            return properties;
        }

        [Fact]
        public void BatchWriteReportsAnEarlierFailedItem()
        {
            NamedProperties properties = TcpProperties(ConfigurationManager.AppSettings["IPADDRESS"]);
            properties["DeviceModel"] = "ModbusTransmitter";
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties, _Host);
            connector.Initialize(properties);
            connector.Connect();
            _DataSource = connector.DataSource as ModbusDataSource;
            var itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(new ItemValue("Totalizer", 5));
            itemsToWrite.Add(new ItemValue("Setpoint", 1));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;

            StatusCode status = _DataSource.Write(new OperationContext(), itemsToWrite, out results, out diagnosticInfos);

            Assert.True(StatusCode.IsError(results[0].StatusCode));
            Assert.True(StatusCode.IsGood(results[1].StatusCode));
            Assert.Equal(results[0].StatusCode.Code, status.Code);
        }

        [Fact]
        public void ScanOfAHostNameEndsAndIsNotLeftBusy()
        {
            // The channel connects to a host name, but the finder only parses IP addresses.
            NamedProperties properties = TcpProperties("localhost");
            properties["ADDRESS_SET"] = "1";
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties, _Host);
            finder.Initialize(properties);

            finder.Find();

            Assert.False(finder.IsInProgress());
            Assert.Empty(finder.GetDeviceList());
        }
    }
}
