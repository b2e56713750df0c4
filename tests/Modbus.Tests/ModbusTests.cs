using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Modbus;
using SOLRELIO.Network;
using SOLRELIO.UI;
using StandIns.Modbus;
using Xunit;

namespace Modbus.Tests
{
    /// <summary>
    /// The Modbus driver as the program joins it (ChannelFactory, ModbusChannelProvider,
    /// ModbusDataSourceConnector, ModbusDataSource, finders), with the Modbus TCP slave stand-in
    /// at the other end.
    /// </summary>
    public class ModbusTests : IDisposable
    {
        /// <summary>
        /// Connection type that makes ChannelFactory build the TCP connector and finder.
        /// </summary>
        private const string TcpConnectionType = "solrelio.modbus.serial.tcp";

        private readonly TestHost _Host = new TestHost();
        /// <summary>
        /// Replaced by StartSlave whenever a test needs other slave settings.
        /// </summary>
        private ModbusTcpSlave _Slave;
        /// <summary>
        /// Port the slave's Start returned. Every connection property set and RTU loopback uses it.
        /// </summary>
        private int _Port;
        /// <summary>
        /// Set by Connect or ConnectScaledDevice and disposed in Dispose. It stays null if the test
        /// never connects.
        /// </summary>
        private ModbusDataSource _DataSource;

        public ModbusTests()
        {
            StartSlave(new ModbusTcpSlaveSettings());
        }

        private void StartSlave(ModbusTcpSlaveSettings settings)
        {
            // Any running slave is disposed first, so only the new one answers.
            if (_Slave != null)
                _Slave.Dispose();
            _Slave = new ModbusTcpSlave(settings);
            _Port = _Slave.Start();
        }

        public void Dispose()
        {
            // Null when the test never connected, or when the connector's data source was not a
            // ModbusDataSource.
            if (_DataSource != null)
                _DataSource.Dispose();
            _Slave.Dispose();
        }

        private NamedProperties TcpProperties(int address)
        {
            var properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = TcpConnectionType;
            // The slave's IP address comes from the test app settings. The port is the one the
            // slave was given.
            properties["IPADDRESS"] = ConfigurationManager.AppSettings["IPADDRESS"];
            properties["PORT"] = _Port.ToString();
            // ADDRESS becomes the unit id carried in each request.
            properties["ADDRESS"] = address.ToString();
            return properties;
        }

        /// <summary>
        /// Connects the device model the registry knows at the given unit id, as the program does
        /// with a device the finder reported.
        /// </summary>
        private DiagnosticInfo Connect(int address)
        {
            NamedProperties properties = TcpProperties(address);
            // DeviceModel picks the configuration the registry holds for ModbusTransmitter, as if
            // a finder had reported that device.
            properties["DeviceModel"] = "ModbusTransmitter";
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties, _Host);
            connector.Initialize(properties);
            DiagnosticInfo diagnosticInfo = connector.Connect();
            // The as cast leaves _DataSource null for any other data source type. The connect
            // diagnostic is returned so tests can check its status.
            _DataSource = connector.DataSource as ModbusDataSource;
            return diagnosticInfo;
        }

        private StatusCode Read(OperationContext context, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfos, params string[] names)
        {
            var itemsToRead = new ItemCollection();
            // All names go into one collection, so the driver can group them into as few frames as
            // it can.
            itemsToRead.AddItems(names);
            return _DataSource.Read(context, itemsToRead, out values, out diagnosticInfos);
        }

        private static ushort[] FloatRegisters(float value)
        {
            // Splits a float into two registers, high word first and each high byte first. On a
            // little-endian machine 1.5f gives the bytes 00 00 C0 3F and the registers 0x3FC0 and
            // 0x0000.
            byte[] bytes = BitConverter.GetBytes(value);
            return new[] { (ushort)(bytes[3] << 8 | bytes[2]), (ushort)(bytes[1] << 8 | bytes[0]) };
        }

        private byte[] SentFunctionCodes()
        {
            // Each request: 7-byte MBAP header, then the function code.
            return _DataSource.GetChannelTrafficData(0, 100).Select(buffer => ((byte[])buffer.RequestData.Data)[7]).ToArray();
        }

        [Fact]
        public void ConnectsOverTcpWithMbapHeader()
        {
            // Unit id 7 must show up in the connect request's MBAP header.
            DiagnosticInfo diagnosticInfo = Connect(7);

            Assert.True(StatusCode.IsGood(diagnosticInfo.StatusCode));
            Assert.NotNull(_DataSource);
            Assert.Equal(7, _DataSource.Address);
            // The float converters read the byte order code (holding register 0) while connecting.
            byte[] request = (byte[])_DataSource.GetChannelTrafficData(0, 1)[0].RequestData.Data;
            // Skip(2) drops the transaction id. What remains is protocol id 0, length 6, unit 7,
            // function 3, start address 0 and count 1.
            Assert.Equal(new byte[] { 0, 0, 0, 6, 7, 3, 0, 0, 0, 1 }, request.Skip(2).ToArray());
        }

        [Fact]
        public void ReadsNamedVariablesInContiguousFrames()
        {
            // 0xFFFE reads back as the Int16 -2.
            _Slave.SetHoldingRegisters(100, 0xFFFE);
            _Slave.SetHoldingRegisters(101, FloatRegisters(998.25f));
            // Two ASCII characters per register, high byte first: 0x4654, 0x2D31 and 0x3031 spell
            // FT-101, and the zero register ends the 8-byte text.
            _Slave.SetHoldingRegisters(103, 0x4654, 0x2D31, 0x3031, 0x0000);
            // High word first: 0x0001 << 16 | 0x86A0 gives 100000.
            _Slave.SetHoldingRegisters(200, 0x0001, 0x86A0);
            _Slave.SetInputRegisters(10, 25);
            _Slave.SetCoils(20, true, false);
            _Slave.SetDiscreteInputs(30, true);
            Connect(1);
            // Requests sent while connecting are counted first, so only this read's frames are
            // checked.
            int sentBefore = _DataSource.GetChannelTrafficData(0, 100).Count;

            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = Read(new OperationContext(), out values, out diagnosticInfos,
                "Setpoint", "Density", "TagName", "Totalizer", "Temperature", "ResetTotal", "ZeroCal", "Alarm");

            Assert.True(StatusCode.IsGood(status));
            Assert.Equal((short)-2, values["Setpoint"].Value);
            Assert.Equal(998.25f, values["Density"].Value);
            Assert.Equal("FT-101", values["TagName"].Value);
            Assert.Equal(100000u, values["Totalizer"].Value);
            Assert.Equal((short)25, values["Temperature"].Value);
            Assert.Equal(true, values["ResetTotal"].Value);
            Assert.Equal(false, values["ZeroCal"].Value);
            Assert.Equal(true, values["Alarm"].Value);
            // One frame per table and run of addresses: holding 100-106, holding 200-201, input
            // registers, coils 20-21, input bits.
            Assert.Equal(new byte[] { 1, 2, 3, 3, 4 }, SentFunctionCodes().Skip(sentBefore).OrderBy(code => code).ToArray());
        }

        [Fact]
        public void WritesNamedVariablesAndReadsThemBack()
        {
            Connect(1);
            var itemsToWrite = new ItemValueCollection();
            // Setpoint is one register, Density two, TagName four and ResetTotal a coil, so each
            // item needs its own kind of write.
            itemsToWrite.Add(new ItemValue("Setpoint", 1234));
            itemsToWrite.Add(new ItemValue("Density", 1.5f));
            itemsToWrite.Add(new ItemValue("TagName", "LT-7"));
            itemsToWrite.Add(new ItemValue("ResetTotal", true));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = _DataSource.Write(new OperationContext(), itemsToWrite, out results, out diagnosticInfos);

            Assert.True(StatusCode.IsGood(status));
            Assert.All(results, result => Assert.True(StatusCode.IsGood(result.StatusCode)));
            // The slave must hold exactly what was written: 1234 at 100, Density's two float
            // registers from 101, and the coil at 20 set.
            Assert.Equal(new ushort[] { 1234 }, _Slave.GetHoldingRegisters(100, 1));
            Assert.Equal(FloatRegisters(1.5f), _Slave.GetHoldingRegisters(101, 2));
            Assert.Equal(new[] { true }, _Slave.GetCoils(20, 1));
            // Setpoint FC 6, Density and TagName FC 16, ResetTotal FC 5.
            Assert.Equal(new byte[] { 6, 16, 16, 5 }, SentFunctionCodes().Skip(SentFunctionCodes().Length - 4).ToArray());

            // Both coils in one FC 15 frame.
            var coils = new ModbusItemValueCollection
            {
                new ModbusItemValue(_DataSource.ModbusConfiguration.GetDataItemDefinition("ResetTotal"), false),
                new ModbusItemValue(_DataSource.ModbusConfiguration.GetDataItemDefinition("ZeroCal"), true),
            };
            ModbusItemResultCollection coilResults;
            // This overload takes ModbusItemValues built from the configuration's own item
            // definitions rather than item names.
            Assert.True(StatusCode.IsGood(_DataSource.Write(new OperationContext(), coils, out coilResults, out diagnosticInfos)));
            Assert.Equal(15, SentFunctionCodes().Last());
            Assert.Equal(new[] { false, true }, _Slave.GetCoils(20, 2));

            ItemValueResultCollection values;
            // Reading back checks that the driver decodes what it wrote, coils included, with
            // ResetTotal now cleared and ZeroCal set.
            Read(new OperationContext(), out values, out diagnosticInfos, "Setpoint", "Density", "TagName", "ResetTotal", "ZeroCal");
            Assert.Equal((short)1234, values["Setpoint"].Value);
            Assert.Equal(1.5f, values["Density"].Value);
            Assert.Equal("LT-7", values["TagName"].Value);
            Assert.Equal(false, values["ResetTotal"].Value);
            Assert.Equal(true, values["ZeroCal"].Value);
        }

        [Fact]
        public void WritesATooLongStringIntoItsOwnRegistersOnly()
        {
            // Register 107 follows TagName's four registers. Its 0x1234 must survive the write.
            _Slave.SetHoldingRegisters(107, 0x1234);
            Connect(1);
            var itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(new ItemValue("TagName", "FT-101-LONG"));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;
            StatusCode status = _DataSource.Write(new OperationContext(), itemsToWrite, out results, out diagnosticInfos);

            // TagName is 8 bytes (registers 103-106); the rest of the text is cut off.
            Assert.True(StatusCode.IsGood(status));
            // FT-101-LONG is cut to FT-101-L. Register 106 gets 0x2D4C, and 107 keeps 0x1234.
            Assert.Equal(new ushort[] { 0x4654, 0x2D31, 0x3031, 0x2D4C, 0x1234 }, _Slave.GetHoldingRegisters(103, 5));
        }

        [Fact]
        public void ExceptionReplyComesBackAsBadStatus()
        {
            // This slave has only holding registers 0 to 149.
            StartSlave(new ModbusTcpSlaveSettings { HoldingRegisterCount = 150 });
            Connect(1);
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            var watch = Stopwatch.StartNew();
            // Totalizer (holding register 200) lies past the device's table: exception 2.
            StatusCode status = Read(new OperationContext(), out values, out diagnosticInfos, "Setpoint", "Totalizer");

            // An exception reply ends the query at once, well under the 3000 ms that a wait for a
            // missing reply would take.
            Assert.True(watch.ElapsedMilliseconds < 3000, "answered at once, no retries");
            Assert.True(StatusCode.IsError(status));
            Assert.True(StatusCode.IsError(values["Totalizer"].StatusCode));
            Assert.Null(values["Totalizer"].Value);
            // Diagnostics are indexed like the items, so index 1 belongs to Totalizer.
            Assert.True(StatusCode.IsError(diagnosticInfos[1].StatusCode));
            // Setpoint lies in range and still reads good next to the failed item.
            Assert.True(StatusCode.IsGood(values["Setpoint"].StatusCode));
        }

        [Fact]
        public void BatchWriteReportsAnEarlierFailedItem()
        {
            // Holding registers 0-149 only, so Totalizer (register 200) gets an exception reply.
            StartSlave(new ModbusTcpSlaveSettings { HoldingRegisterCount = 150 });
            Connect(1);
            var itemsToWrite = new ItemValueCollection();
            // Totalizer is added before Setpoint, so the failure comes first in the batch.
            itemsToWrite.Add(new ItemValue("Totalizer", 5));
            itemsToWrite.Add(new ItemValue("Setpoint", 1));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;

            StatusCode status = _DataSource.Write(new OperationContext(), itemsToWrite, out results, out diagnosticInfos);

            Assert.True(StatusCode.IsError(results[0].StatusCode));
            Assert.True(StatusCode.IsGood(results[1].StatusCode));
            // The batch status takes the code of the failed first item, even though the later item
            // succeeded.
            Assert.Equal(results[0].StatusCode.Code, status.Code);
        }

        [Fact]
        public void TimeoutComesBackAsBadStatus()
        {
            Connect(1);
            // From here the slave stops answering every unit.
            _Slave.SilenceAll = true;
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            var watch = Stopwatch.StartNew();
            // NumberOfRetry 0 limits the read to a single wait for a reply.
            StatusCode status = Read(new OperationContext { NumberOfRetry = 0 }, out values, out diagnosticInfos, "Setpoint");

            Assert.True(watch.ElapsedMilliseconds >= 3000, "waited the 3000 ms response time");
            // Both the overall status and the item's diagnostic carry code 5106, and the item gets
            // no value.
            Assert.Equal(5106, status.Code);
            Assert.Equal(5106, diagnosticInfos[0].StatusCode.Code);
            Assert.Null(values["Setpoint"].Value);
        }

        [Fact]
        public void ScanFindsTheDeviceThatAnswers()
        {
            // Input registers 0, 1 and 2 supply the identity: device type 42, vendor 7 and
            // software revision 3.
            _Slave.SetInputRegisters(0, 42, 7, 3);
            // Unit 1 stays silent, so of the scanned units 1 and 2 only unit 2 can be found.
            _Slave.SilenceUnit(1);
            NamedProperties properties = TcpProperties(0);
            // The scan covers units 1 to 2.
            properties["ADDRESS_SET"] = "1-2";
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties, _Host);
            finder.Initialize(properties);
            finder.Find();
            DeviceIdentity device = finder.GetDeviceList().Single();
            // The finder's data source shares (and on Dispose clears) the connection properties.
            ((ModbusTCPDeviceFinder)finder).DataSource.Dispose();

            Assert.Equal(2, device.Address);
            Assert.Equal(42, device.DeviceTypeCode);
            Assert.Equal(7, device.VendorCode);
            Assert.Equal(3, device.SoftwareRevision);
            Assert.Equal("ModbusTransmitter", device.DeviceModel);
            // The finder must no longer report itself busy once Find has returned.
            Assert.False(finder.IsInProgress());
        }

        [Fact]
        public void ScanOfAHostNameEndsAndIsNotLeftBusy()
        {
            // The channel connects to a host name, but the finder only parses IP addresses.
            NamedProperties properties = TcpProperties(1);
            properties["IPADDRESS"] = "localhost";
            properties["ADDRESS_SET"] = "1";
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties, _Host);
            finder.Initialize(properties);

            // Find must return rather than hang, leaving the finder idle and its device list
            // empty.
            finder.Find();

            Assert.False(finder.IsInProgress());
            Assert.Empty(finder.GetDeviceList());
        }

        [Fact]
        public void RunsAConfiguredTask()
        {
            _Slave.SetHoldingRegisters(101, FloatRegisters(2.5f));
            _Slave.SetInputRegisters(10, 30);
            Connect(1);

            // ExecuteTask starts the configured task ReadProcessValues and returns its task id in
            // Data. The task is still in progress when the call returns.
            DiagnosticInfo started = _DataSource.ExecuteTask("ReadProcessValues");
            string taskId = (string)started.Data;

            Assert.True(StatusCode.IsGood(started.StatusCode));
            Assert.Equal(SOLRELIOTaskStatus.InProgress, _DataSource.GetTaskStatus(taskId));
            ItemValueResultCollection values = null;
            // Polls up to 100 times, 20 ms apart (about 2 s), until GetData returns the task's
            // item values.
            for (int i = 0; i < 100 && values == null; i++, Thread.Sleep(20))
                values = _DataSource.GetData(taskId) as ItemValueResultCollection;
            Assert.Equal(2.5f, values["Density"].Value);
            Assert.Equal((short)30, values["Temperature"].Value);
            // CloseTask reports success and moves the status to Stoped. An id the data source
            // never issued reads as Unknown.
            Assert.True(_DataSource.CloseTask(taskId));
            Assert.Equal(SOLRELIOTaskStatus.Stoped, _DataSource.GetTaskStatus(taskId));
            Assert.Equal(SOLRELIOTaskStatus.Unknown, _DataSource.GetTaskStatus("no such task"));
        }

        /// <summary>
        /// A data source on its own device configuration: the register LevelRaw (holding 100) read
        /// as a percentage of 200 to 1000, as bit 0 and as states (some with a default state), and
        /// Far (holding 20000) past the slave's table.
        /// </summary>
        private void ConnectScaledDevice()
        {
            // A unique temporary file per call keeps each configuration apart.
            string path = Path.Combine(Path.GetTempPath(), "ModbusTests-" + Guid.NewGuid() + ".xml");
            // The element type section maps each typeof name to a definition class. The variable
            // section builds the items from those types, and the command and converter sections
            // name the handlers the items refer to.
            File.WriteAllText(path, @"<modbusConfiguration>
  <configurationElementTypeSection>
    <add name=""variable"" type=""SOLRELIO.Modbus.ModbusCommandDefinition, SOLRELIO.Modbus"" />
    <add name=""composite"" type=""SOLRELIO.Modbus.CompositeIntegerCommandDefinition, SOLRELIO.Modbus"" />
    <add name=""bits"" type=""SOLRELIO.Common.BitItemDefinition, SOLRELIO.Modbus"" />
    <add name=""logical"" type=""SOLRELIO.Modbus.LogicalExpressionCommandDefinition, SOLRELIO.Modbus"" />
    <add name=""states"" type=""SOLRELIO.Modbus.VariableReadStateCommandDefinition, SOLRELIO.Modbus"" />
    <add name=""bitStates"" type=""SOLRELIO.Modbus.BitStateCommandDefinition, SOLRELIO.Modbus"" />
    <add name=""state"" type=""SOLRELIO.Common.StateItemDefinition, SOLRELIO.Modbus"" />
    <add name=""bit"" type=""SOLRELIO.Modbus.BitEqualExpressionDefinition, SOLRELIO.Modbus"" />
    <add name=""greater"" type=""SOLRELIO.Modbus.GreaterThanExprDefinition, SOLRELIO.Modbus"" />
    <add name=""constant"" type=""SOLRELIO.Modbus.ConstantExprDefinition, SOLRELIO.Modbus"" />
    <add name=""operand"" type=""SOLRELIO.Modbus.OperandExpressionDefinition, SOLRELIO.Modbus"" />
    <add name=""handler"" type=""SOLRELIO.Configuration.ElementTypeDefinition, SOLRELIO"" />
  </configurationElementTypeSection>
  <variableSection>
    <add name=""Far"" typeof=""variable"" location=""HoldingRegister"" address=""20000"" length=""2"" dataType=""Int16"" />
    <add name=""LevelRaw"" typeof=""variable"" location=""HoldingRegister"" address=""100"" length=""2"" dataType=""Int16"" />
    <add name=""Level"" typeof=""composite"" readCommand=""PercentRangeReadCommand"" writeCommand=""PercentRangeWriteCommand""
         minimum=""200"" maximum=""1000"" dataType=""Int16"" parameterType=""Percent"">
      <add name=""LevelBits"" typeof=""bits"" register=""LevelRaw"" index=""0"" size=""16"" />
    </add>
    <add name=""LevelOdd"" typeof=""logical"">
      <add name=""Bit0"" typeof=""bit"" register=""LevelRaw"" index=""0"" />
    </add>
    <add name=""LevelState"" typeof=""states"">
      <add name=""Unset"" typeof=""state"" value=""none"" />
      <add name=""Odd"" typeof=""state"" value=""odd"">
        <add name=""Bit0"" typeof=""bit"" register=""LevelRaw"" index=""0"" />
      </add>
    </add>
    <add name=""LevelBand"" typeof=""states"">
      <add name=""InBand"" typeof=""state"" value=""in band"">
        <add name=""Between"" typeof=""greater"">
          <add name=""Top"" typeof=""constant"" constantValue=""1000"" />
          <add name=""Raw"" typeof=""operand"" register=""LevelRaw"" index=""0"" length=""2"" type=""Int16"" />
          <add name=""Bottom"" typeof=""constant"" constantValue=""200"" />
        </add>
      </add>
    </add>
    <add name=""LevelParity"" typeof=""bitStates"" defaultState=""even"">
      <add name=""Odd"" typeof=""state"" value=""odd"">
        <add name=""Bit0"" typeof=""bit"" register=""LevelRaw"" index=""0"" />
      </add>
    </add>
    <add name=""LevelOddOrEven"" typeof=""states"" defaultState=""even"">
      <add name=""Odd"" typeof=""state"" value=""odd"">
        <add name=""Bit0"" typeof=""bit"" register=""LevelRaw"" index=""0"" />
      </add>
    </add>
  </variableSection>
  <readCommandSection>
    <add name=""ReadCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.ReadCommand, SOLRELIO.Modbus"" />
    <add name=""PercentRangeReadCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.PercentRangeReadCommand, SOLRELIO.Modbus"" />
    <add name=""LogicalExpressionReadCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.LogicalExpressionReadCommand, SOLRELIO.Modbus"" />
    <add name=""VariableReadStateCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.VariableReadStateCommand, SOLRELIO.Modbus"" />
    <add name=""BitStateItemReadCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.BitStateItemReadCommand, SOLRELIO.Modbus"" />
  </readCommandSection>
  <writeCommandSection>
    <add name=""WriteCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.WriteCommand, SOLRELIO.Modbus"" />
    <add name=""PercentRangeWriteCommand"" typeof=""handler"" type=""SOLRELIO.Modbus.PercentRangeWriteCommand, SOLRELIO.Modbus"" />
  </writeCommandSection>
  <deviceToHostConverterSection>
    <add name=""Int16"" typeof=""handler"" type=""SOLRELIO.Modbus.DeviceToHostInt16Converter, SOLRELIO.Modbus"" />
  </deviceToHostConverterSection>
  <hostToDeviceConverterSection>
    <add name=""Int16"" typeof=""handler"" type=""SOLRELIO.Modbus.HostToDeviceInt16Converter, SOLRELIO.Modbus"" />
  </hostToDeviceConverterSection>
</modbusConfiguration>");
            // The data source is built directly, with the configuration path set before
            // Initialize. The file is deleted as soon as Initialize returns, so later reads depend
            // on what Initialize loaded.
            _DataSource = new GenericDataSource(TcpProperties(1), _Host, _Host.Log) { ConfigurationPath = path };
            _DataSource.Initialize();
            File.Delete(path);
        }

        [Fact]
        public void PercentRangeWriteInvertsItsReadScaling()
        {
            // 600 is (600 - 200) / (1000 - 200) = 50 % of the range.
            _Slave.SetHoldingRegisters(100, 600);
            ConnectScaledDevice();
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            Read(new OperationContext(), out values, out diagnosticInfos, "Level");
            Assert.Equal(50.0, values["Level"].Value);

            var itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(new ItemValue("Level", 75.0));
            ItemResultCollection results;
            // The write must scale 75 % back into a raw register value.
            Assert.True(StatusCode.IsGood(_DataSource.Write(new OperationContext(), itemsToWrite, out results, out diagnosticInfos)));

            // 75 % of 200 to 1000.
            Assert.Equal(new ushort[] { 800 }, _Slave.GetHoldingRegisters(100, 1));
            Read(new OperationContext(), out values, out diagnosticInfos, "Level");
            Assert.Equal(75.0, values["Level"].Value);
        }

        [Fact]
        public void ExpressionAndStateReadsAreGood()
        {
            // 601 has bit 0 set, so LevelOdd is true and LevelState picks Odd.
            _Slave.SetHoldingRegisters(100, 601);
            ConnectScaledDevice();
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;

            // A state without an expression is skipped.
            StatusCode status = Read(new OperationContext(), out values, out diagnosticInfos, "LevelOdd", "LevelState");

            Assert.True(StatusCode.IsGood(status));
            Assert.Equal(true, values["LevelOdd"].Value);
            Assert.Equal("odd", values["LevelState"].Value);
            // LevelOdd read on its own is good as well.
            Assert.True(StatusCode.IsGood(Read(new OperationContext(), out values, out diagnosticInfos, "LevelOdd")));
        }

        [Fact]
        public void AStateItemWithNoTrueStateReadsItsDefaultStateOrBad()
        {
            // Bit 0 clear: no state's expression is true.
            _Slave.SetHoldingRegisters(100, 600);
            ConnectScaledDevice();
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;

            // All three state items read 600, whose bit 0 is clear.
            Read(new OperationContext(), out values, out diagnosticInfos, "LevelParity", "LevelOddOrEven", "LevelState");

            Assert.Equal("even", values["LevelParity"].Value);
            Assert.True(StatusCode.IsGood(values["LevelParity"].StatusCode));
            Assert.Equal("even", values["LevelOddOrEven"].Value);
            Assert.True(StatusCode.IsGood(values["LevelOddOrEven"].StatusCode));
            // LevelState configures no default state.
            Assert.Null(values["LevelState"].Value);
            Assert.False(StatusCode.IsGood(values["LevelState"].StatusCode));
        }

        [Fact]
        public void AStateComparesAValueWithBothBoundsOfAChain()
        {
            _Slave.SetHoldingRegisters(100, 601);
            ConnectScaledDevice();
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;

            // 1000 > 601 > 200.
            Read(new OperationContext(), out values, out diagnosticInfos, "LevelBand");

            Assert.Equal("in band", values["LevelBand"].Value);
        }

        [Fact]
        public void AnEarlierCommandsFailedItemIsNotHiddenByALaterGoodOne()
        {
            _Slave.SetHoldingRegisters(100, 601);
            ConnectScaledDevice();
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfos;

            // Far (register 20000) lies past the device's table; LevelOdd's command runs after it.
            StatusCode status = Read(new OperationContext(), out values, out diagnosticInfos, "Far", "LevelOdd");

            // The overall status keeps Far's error, even though LevelOdd's later command succeeds
            // and returns true.
            Assert.True(StatusCode.IsError(status));
            Assert.Equal(true, values["LevelOdd"].Value);
        }

        private static IChannelResponse ReadHoldingRegisters(IChannel channel, byte[] message)
        {
            // No retry is allowed, so a dropped reply ends in one timeout.
            return channel.ExecuteQuerySync(new ChannelQuery { Context = new OperationContext { NumberOfRetry = 0 }, Data = message });
        }

        [Fact]
        public void RtuChannelExchangesCrcCheckedFrames()
        {
            _Slave.SetHoldingRegisters(100, 0x1234, 0x5678);
            // RtuLoopbackPort is connected to the slave's IP address and port. LoopbackRtuChannel
            // runs RTU framing over it.
            using (var line = new RtuLoopbackPort(ConfigurationManager.AppSettings["IPADDRESS"], _Port))
            using (var channel = new LoopbackRtuChannel(line, _Host.Log))
            {
                // Only a PORT name is given to Initialize.
                channel.Initialize(new NamedProperties { { "PORT", "COM1" } });
                DiagnosticInfo diagnosticInfo;
                channel.Connect(out diagnosticInfo);
                // Read request for unit 3, function 3, start address 100 and count 2.
                byte[] message = new ModbusReadRequestMessageBuilder().BuildMessage(new ModbusFrame(3, 3, 100, 2));

                // The request has the unit, the function, then start 0x0064 and count 2, each
                // 16-bit field high byte first.
                Assert.Equal(new byte[] { 3, 3, 0, 100, 0, 2 }, message.Take(6).ToArray());
                int crc = ModbusHelper.ModbusComputeRTUCRC(message, 0, 6);
                // The two bytes that follow hold the CRC over bytes 0 to 5, with crc >> 8 first as
                // this helper's value is laid out.
                Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, message.Skip(6).ToArray());
                IChannelResponse response = ReadHoldingRegisters(channel, message);
                Assert.True(StatusCode.IsGood(response.StatusCode));
                ModbusFrame reply = new ModbusResponseMessageParser().Parse(response.Data);
                Assert.Equal(3, reply.SlaveAddress);
                // The reply carries registers 100 and 101 as 0x1234 and 0x5678, in register order.
                Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, reply.Data);
                // Stop ends the channel before the using blocks dispose it.
                channel.Stop();
            }
        }

        [Fact]
        public void RtuChannelRejectsABadCrc()
        {
            using (var line = new RtuLoopbackPort(ConfigurationManager.AppSettings["IPADDRESS"], _Port))
            using (var channel = new LoopbackRtuChannel(line, _Host.Log))
            {
                channel.Initialize(new NamedProperties { { "PORT", "COM1" } });
                DiagnosticInfo diagnosticInfo;
                channel.Connect(out diagnosticInfo);
                byte[] message = new ModbusReadRequestMessageBuilder().BuildMessage(new ModbusFrame(3, 3, 100, 2));

                // A request with a spoiled CRC is not sent.
                byte[] spoiled = (byte[])message.Clone();
                // Flips every bit of the last CRC byte.
                spoiled[7] ^= 0xFF;
                Assert.Equal(StatusCode.Bad.Code, ReadHoldingRegisters(channel, spoiled).StatusCode.Code);

                // A reply with a spoiled CRC is dropped; with no retry left the query times out.
                line.CorruptCrc = true;
                IChannelResponse response = ReadHoldingRegisters(channel, message);
                // A dropped reply gives the same code 5106 as the silent slave in the TCP timeout
                // test, and no data.
                Assert.Equal(5106, response.StatusCode.Code);
                Assert.Null(response.Data);
                channel.Stop();
            }
        }
    }
}
