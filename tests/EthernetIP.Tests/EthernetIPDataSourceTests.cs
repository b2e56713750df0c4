using System;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.EthernetIP;
using StandIns.Cip;
using StandIns.FdtFrame;
using Xunit;

namespace EthernetIP.Tests
{
    /// <summary>
    /// Reads and writes named parameters through EthernetIPDataSource, its configuration, the CIP
    /// commands and the solrelio.dtm.ethernetip channel (built by ChannelFactory from the registry),
    /// with the FDT frame's communication and the CIP device stand-in at the other end.
    /// </summary>
    public class EthernetIPDataSourceTests : IDisposable
    {
        /// <summary>
        /// Holds the registry through which the solrelio.dtm.ethernetip channel is found; the
        /// constructor and ChannelTheDtmBuildsConnectsOnItsFirstTransaction both use it.
        /// </summary>
        private readonly EthernetIPTestHost _Host = new EthernetIPTestHost();
        /// <summary>
        /// VendorId, ProductCode and the two revisions are the values ReadsTheIdentity expects
        /// back, so a change here means a change in that test too.
        /// </summary>
        private readonly CipDevice _Device = new CipDevice(new CipDeviceSettings
        {
            VendorId = 57,
            DeviceType = 0x2B,
            ProductCode = 78,
            MajorRevision = 1,
            MinorRevision = 31
        });
        /// <summary>
        /// xUnit makes a new instance for each test, and the GUID gives each one its own registry
        /// key, so one test's communication is never found by another test's channel.
        /// </summary>
        private readonly string _Port = "CIP-" + Guid.NewGuid();
        private readonly EthernetIPDataSource _DataSource;

        public EthernetIPDataSourceTests()
        {
            // The DTM registers the communication the frame handed it; the channel finds it under PORT.
            ObjectRegistry.RegisterComponentInstance(_Port, typeof(IFdtCommunication), new CipCommunication(_Device));
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.ethernetip";
            properties["PORT"] = _Port;
            // ConfigurationPath is set in the initializer so that it is already in place when
            // Initialize runs on the next line.
            _DataSource = new EthernetIPDataSource(properties, _Host, NLog.LogManager.GetLogger("EthernetIP.Tests"))
            {
                ConfigurationPath = EthernetIPTestHost.CommandConfigPath
            };
            _DataSource.Initialize();
        }

        public void Dispose()
        {
            // The data source is disposed before its communication leaves the registry, which
            // reverses the order the constructor set them up in.
            _DataSource.Dispose();
            ObjectRegistry.RemoveComponentInstance(_Port, typeof(IFdtCommunication));
        }

        /// <summary>
        /// Puts all the names into one ItemCollection so a single Read call covers them; the
        /// diagnostics are discarded, and only the status and values come back.
        /// </summary>
        private StatusCode Read(out ItemValueResultCollection values, params string[] names)
        {
            ItemCollection items = new ItemCollection();
            foreach (string name in names)
            {
                items.Add(new Item(name));
            }
            DiagnosticInfoCollection diagnostics;
            return _DataSource.Read(new OperationContext(), items, out values, out diagnostics);
        }

        private StatusCode Write(string name, object value)
        {
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue(name, value));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            return _DataSource.Write(new OperationContext(), items, out results, out diagnostics);
        }

        /// <summary>
        /// Lays out the configuration assembly as the four bytes of the float followed by the two
        /// bytes of the ushort, in BitConverter's machine byte order: ConfigurationAssembly(1.5f,
        /// 4) is six bytes, and on a little-endian machine the last two are 04 00.
        /// </summary>
        private static byte[] ConfigurationAssembly(float setpoint, ushort damping)
        {
            return BitConverter.GetBytes(setpoint).Concat(BitConverter.GetBytes(damping)).ToArray();
        }

        [Fact]
        public void ReadsTheIdentity()
        {
            ItemValueResultCollection values;
            StatusCode status = Read(out values, "VendorID", "ProductCode", "MajorSoftwareRevision", "MinorSoftwareRevision");

            Assert.True(StatusCode.IsGood(status));
            Assert.Equal(57, Convert.ToInt32(values["VendorID"].Value));
            Assert.Equal(78, Convert.ToInt32(values["ProductCode"].Value));
            Assert.Equal(1, Convert.ToInt32(values["MajorSoftwareRevision"].Value));
            Assert.Equal(31, Convert.ToInt32(values["MinorSoftwareRevision"].Value));
        }

        [Fact]
        public void ChannelTheDtmBuildsConnectsOnItsFirstTransaction()
        {
            // The 1600E DTM builds the channel with the frame's communication and hands it to Initialize.
            EthernetIPDtmChannel channel = new EthernetIPDtmChannel(new SOLRELIO.Util.Logger(NLog.LogManager.GetLogger("EthernetIP.Tests")))
            {
                // The channel is given the communication directly, so these properties carry no
                // PORT and nothing is added to the registry.
                Communication = new CipCommunication(_Device)
            };
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.ethernetip";
            using (EthernetIPDataSource dataSource = new EthernetIPDataSource(properties, _Host, NLog.LogManager.GetLogger("EthernetIP.Tests")))
            {
                dataSource.ConfigurationPath = EthernetIPTestHost.CommandConfigPath;
                // Unlike the fixture's data source, this one is handed its channel; the read below
                // is that channel's first transaction and must succeed through it.
                dataSource.Initialize(channel);

                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnostics;
                ItemCollection items = new ItemCollection();
                items.Add(new Item("ProductCode"));
                Assert.True(StatusCode.IsGood(dataSource.Read(new OperationContext(), items, out values, out diagnostics)));
                Assert.Equal(78, Convert.ToInt32(values["ProductCode"].Value));
            }
        }

        [Fact]
        public void AssemblyWriteKeepsTheOtherParametersAndReadsBack()
        {
            // Seeds assembly 150 with setpoint 1.5 and damping 4, so the FlowSetpoint write has a
            // neighbouring value that it must keep.
            _Device.SetAssemblyData(150, ConfigurationAssembly(1.5f, 4));

            Assert.True(StatusCode.IsGood(Write("FlowSetpoint", 12.5f)));

            // Only the first four bytes change: the expected bytes are the float 12.5 followed by
            // the untouched ushort 4.
            Assert.Equal(ConfigurationAssembly(12.5f, 4), _Device.GetAssemblyData(150));
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "FlowSetpoint", "DampingTime")));
            Assert.Equal(12.5f, Convert.ToSingle(values["FlowSetpoint"].Value));
            Assert.Equal(4, Convert.ToInt32(values["DampingTime"].Value));
        }

        [Fact]
        public void AssemblyBitWriteChangesOnlyItsBit()
        {
            // Assembly 151 starts with bit 0 of its first byte set, and that bit reads back as
            // ResetTotalizer.
            _Device.SetAssemblyData(151, new byte[] { 0x01, 0x00 });

            Assert.True(StatusCode.IsGood(Write("StartZeroCalibration", true)));

            // 0x01 becomes 0x09: StartZeroCalibration sets bit 3 (0x08), and the existing bit 0
            // and the second byte are kept.
            Assert.Equal(new byte[] { 0x09, 0x00 }, _Device.GetAssemblyData(151));
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "ResetTotalizer", "StartZeroCalibration")));
            Assert.Equal(true, values["ResetTotalizer"].Value);
            Assert.Equal(true, values["StartZeroCalibration"].Value);
        }

        [Fact]
        public void ModbusRegisterWriteReadsBack()
        {
            Assert.True(StatusCode.IsGood(Write("FlowDamping", 7)));

            Assert.Equal(new ushort[] { 7 }, _Device.GetHoldingRegisters(100, 1));
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "FlowDamping")));
            Assert.Equal(7, Convert.ToInt32(values["FlowDamping"].Value));
        }

        [Fact]
        public void ModbusIndexedValueGoesThroughItsIndexRegister()
        {
            Assert.True(StatusCode.IsGood(Write("SlotUnit", 12)));
            // The write uses two registers: index 3 goes into register 200, then the value 12 into
            // register 201.
            Assert.Equal(new ushort[] { 3, 12 }, _Device.GetHoldingRegisters(200, 2));

            // The read selects the index again before it reads the value.
            _Device.SetHoldingRegisters(200, 0);
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "SlotUnit")));
            Assert.Equal(12, Convert.ToInt32(values["SlotUnit"].Value));
            // After the read, register 200 holds 3 again, which shows the read rewrote the index
            // that had been cleared to 0.
            Assert.Equal(new ushort[] { 3 }, _Device.GetHoldingRegisters(200, 1));
        }

        [Fact]
        public void ModbusBitWriteChangesOnlyItsBit()
        {
            // Register 300 starts with only bit 2 (0x0004) set, and that bit reads back as
            // LowFlowAlarm.
            _Device.SetHoldingRegisters(300, 0x0004);

            Assert.True(StatusCode.IsGood(Write("HighFlowAlarm", true)));

            // 0x0004 becomes 0x0006: HighFlowAlarm adds bit 1, and bit 2 stays set.
            Assert.Equal(new ushort[] { 0x0006 }, _Device.GetHoldingRegisters(300, 1));
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "HighFlowAlarm", "LowFlowAlarm")));
            Assert.Equal(true, values["HighFlowAlarm"].Value);
            Assert.Equal(true, values["LowFlowAlarm"].Value);
        }

        [Fact]
        public void ModbusIPAddressWriteReadsBack()
        {
            Assert.True(StatusCode.IsGood(Write("IPAddress", "192.168.1.10")));

            // Each octet of the dotted address goes into its own register, 400 to 403, and the
            // read joins them back into the same string.
            Assert.Equal(new ushort[] { 192, 168, 1, 10 }, _Device.GetHoldingRegisters(400, 4));
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "IPAddress")));
            Assert.Equal("192.168.1.10", values["IPAddress"].Value);
        }

        [Fact]
        public void AWriteWithNoChannelToSendItOnIsBad()
        {
            // The factory-app start accepts a null channel; no command is built, so nothing is sent.
            EthernetIPDataSource dataSource = new EthernetIPDataSource(NamedProperties.Split("CONNECTION_TYPE=solrelio.dtm.ethernetip"), _Host, NLog.LogManager.GetLogger("EthernetIP.Tests"))
            {
                ConfigurationPath = EthernetIPTestHost.CommandConfigPath
            };
            // Initialize(null) is accepted here; the write below must then fail and not throw.
            dataSource.Initialize(null);
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("FlowDamping", 7));
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;

            // Both the overall status and the item's own result are Bad, so a caller that checks
            // either one sees the failure.
            Assert.Equal(StatusCode.Bad.Code, dataSource.Write(new OperationContext(), items, out results, out diagnostics).Code);
            Assert.Equal(StatusCode.Bad.Code, results["FlowDamping"].StatusCode.Code);
        }

        [Fact]
        public void CipErrorStatusComesBackBad()
        {
            // The device has no configuration assembly: it answers "object does not exist".
            ItemValueResultCollection values;
            StatusCode status = Read(out values, "FlowSetpoint");

            // The device's error code 0x16 is passed through as the status code, with its text as
            // the message, both overall and for the item.
            Assert.Equal(0x16, status.Code);
            Assert.Equal("Object does not exist", status.Message);
            Assert.Equal(0x16, values["FlowSetpoint"].StatusCode.Code);
            // The device did answer, so the communication stays good.
            Assert.Equal((int)DataSourceCommunicationStatus.Good, _DataSource.GetCommunicationStatus());
        }

        [Fact]
        public void NoAnswerIsBadAndTheFifthFailureInARowTurnsCommunicationBad()
        {
            ((EthernetIPDtmChannel)_DataSource.Channel).ResponseTimeout = 200;
            ItemValueResultCollection values;
            Assert.True(StatusCode.IsGood(Read(out values, "VendorID")));

            _Device.NoAnswer = true;
            // Each silent read is Bad with the no-answer message. The status is checked before
            // each read, so it is still Good before the fifth failure and turns Bad only after it.
            for (int failure = 1; failure <= 5; failure++)
            {
                Assert.Equal((int)DataSourceCommunicationStatus.Good, _DataSource.GetCommunicationStatus());
                StatusCode status = Read(out values, "VendorID");
                Assert.Equal(StatusCode.Bad.Code, status.Code);
                Assert.Equal("No answer from the device", status.Message);
            }
            Assert.Equal((int)DataSourceCommunicationStatus.Bad, _DataSource.GetCommunicationStatus());

            // Once the device answers again, a single good read brings the communication status
            // back to Good.
            _Device.NoAnswer = false;
            Assert.True(StatusCode.IsGood(Read(out values, "VendorID")));
            Assert.Equal((int)DataSourceCommunicationStatus.Good, _DataSource.GetCommunicationStatus());
        }
    }
}
