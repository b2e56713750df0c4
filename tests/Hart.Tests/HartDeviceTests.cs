using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Core;
using StandIns.FdtFrame;
using StandIns.Hart;
using Xunit;

namespace Hart.Tests
{
    /// <summary>
    /// Scan, connect, read and write (also through the request queue and cache) with the HART finder, connector, data source, commands
    /// and channel, with the HART device stand-in at the other end of the line.
    /// </summary>
    public class HartDeviceTests : IDisposable
    {
        /// <summary>
        /// Host passed to ChannelFactory for every connector. The cache test registers the host on
        /// itself and sets its Device before connecting.
        /// </summary>
        private readonly HartTestHost _Host = new HartTestHost();
        private readonly HartDevice _Device;
        private HartDevice _RegisterDevice;
        /// <summary>
        /// Each non-null data source that Connect obtained, kept so Dispose can disconnect it.
        /// </summary>
        private readonly List<IDataSource> _DataSources = new List<IDataSource>();

        public HartDeviceTests()
        {
            // The scan test expects these identity values back through connector.Identity: device
            // type 81, vendor 0x26 and software revision 7.
            HartDeviceSettings settings = new HartDeviceSettings
            {
                PollingAddress = 2,
                ManufacturerId = 0x26,
                DeviceType = 81,
                DeviceId = 0x0A0B0C,
                SoftwareRevision = 7,
                CommandConfigPath = HartTestHost.CommandConfigPath
            };
            settings.IndexedBy["AlarmSeverityCode"] = new[] { "AlarmIndexCode" };
            // ModbusDataValue is kept per ModbusOverHartStartingAddress, so a DensityOffset
            // written through the data source shows up at address 2001.
            settings.IndexedBy["ModbusDataValue"] = new[] { "ModbusOverHartStartingAddress" };
            // Starting values that tests read back or expect to survive a write: DeviceTag and
            // Descriptor for the tag writes, PrimaryVariable 998.25 for the scan, queue and DTM
            // tests.
            settings.Variables["DeviceTag"] = "STANDIN";
            settings.Variables["Descriptor"] = "DENSITY METER";
            settings.Variables["DeviceDate"] = new DateTime(2020, 1, 15);
            settings.Variables["PVUnitCode"] = 92;
            settings.Variables["PrimaryVariable"] = 998.25f;
            // Code 53 sits in slot 1 and 251 in the other slots, so moving the temperature slot
            // shows up as 53 and 251 changing places.
            settings.Variables["PolledVariableCode1"] = 53;
            settings.Variables["PolledVariableCode2"] = 251;
            settings.Variables["DEN_PolledVariable_Code3"] = 251;
            settings.Variables["DEN_PolledVariable_Code4"] = 251;
            _Device = new HartDevice(settings);
        }

        public void Dispose()
        {
            // Disconnecting ends each data source's request thread.
            foreach (IDataSource dataSource in _DataSources)
            {
                dataSource.Disconnect();
            }
            _Device.Dispose();
            if (_RegisterDevice != null)
            {
                _RegisterDevice.Dispose();
            }
        }

        /// <summary>
        /// beforeEachFrame, when given, is called before each frame the master sends to the device.
        /// </summary>
        private NamedProperties SerialProperties(HartDevice device = null, Action beforeEachFrame = null)
        {
            // A fresh port name per call keeps this line apart from lines attached by other tests,
            // or by a second call in the same test.
            string port = "LINE-" + Guid.NewGuid();
            Func<Stream> openLine = (device ?? _Device).Connect;
            // With beforeEachFrame set, each opened line is wrapped in WatchedLine, so the action
            // runs just before every frame the master writes on it.
            LineHartChannel.Attach(port, beforeEachFrame == null ? openLine : () => new WatchedLine(openLine(), beforeEachFrame));
            NamedProperties properties = new NamedProperties();
            // BEL202 makes ChannelFactory build the serial HART channel. PORT names the line
            // attached above, and the remaining entries give that channel its 1200 baud, odd
            // parity, one stop bit settings.
            properties["CONNECTION_TYPE"] = SOLRELIO.Common.ConnectionType.BEL202;
            properties["PORT"] = port;
            properties["BAUDRATE"] = "1200";
            properties["PARITY"] = "Odd";
            properties["STOP_BITS"] = "1";
            properties["TOGGLES_RTS"] = "false";
            return properties;
        }

        private IDataSourceConnector Connect(NamedProperties properties)
        {
            // The factory picks the connector from CONNECTION_TYPE. The connector is then
            // initialized with the same properties before Connect is called.
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties, _Host);
            connector.Initialize(properties);
            connector.Connect();
            // DataSource is checked for null before it is kept. Only data sources that exist are
            // added for Dispose.
            if (connector.DataSource != null)
            {
                _DataSources.Add(connector.DataSource);
            }
            return connector;
        }

        private HartDataSource ConnectAtAddress2()
        {
            NamedProperties properties = SerialProperties();
            // A fixed ADDRESS connects straight to polling address 2 instead of scanning an
            // ADDRESS_SET.
            properties["ADDRESS"] = "2";
            IDataSourceConnector connector = Connect(properties);
            Assert.True(connector.IsConnected);
            return (HartDataSource)connector.DataSource;
        }

        /// <summary>
        /// Connects the register stand-in transmitter (HartTestModbusCommands.xml), which holds its coils and
        /// float registers by starting address.
        /// </summary>
        private HartDataSource ConnectRegisterTransmitter(Action beforeEachFrame = null)
        {
            HartDeviceSettings settings = new HartDeviceSettings
            {
                PollingAddress = 2,
                ManufacturerId = 0x26,
                DeviceType = 82,
                DeviceId = 0x0A0B0D,
                CommandConfigPath = Path.Combine(HartTestHost.BinFolder, "HartTestModbusCommands.xml")
            };
            // Coils and float registers each keep one value per ModbusStartingAddress, so writing
            // at 2001 leaves the value at 2002 alone.
            settings.IndexedBy["ModbusCoilValue"] = new[] { "ModbusStartingAddress" };
            settings.IndexedBy["ModbusFloatValue"] = new[] { "ModbusStartingAddress" };
            _RegisterDevice = new HartDevice(settings);
            NamedProperties properties = SerialProperties(_RegisterDevice, beforeEachFrame);
            properties["ADDRESS"] = "2";
            IDataSourceConnector connector = Connect(properties);
            Assert.True(connector.IsConnected);
            return (HartDataSource)connector.DataSource;
        }

        private static HartConfiguration ConfigurationOf(HartDataSource dataSource)
        {
            // Reads the private _Configuration field by reflection, giving the tests the very
            // configuration object the data source uses. Tests then change it or call its commands
            // directly. If the field is renamed, this lookup fails at run time.
            return (HartConfiguration)typeof(HartDataSource)
                .GetField("_Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dataSource);
        }

        private static object Read(HartDataSource dataSource, string name)
        {
            ItemValueResultCollection values;
            StatusCode status = ReadStatus(dataSource, out values, name);
            // A bad status fails the test, with the item name and the status in the message.
            Assert.True(StatusCode.IsGood(status), "read " + name + ": " + status);
            return values[name].Value;
        }

        private static StatusCode Write(HartDataSource dataSource, string name, object value)
        {
            ItemValueCollection items = new ItemValueCollection();
            // Writes one item. The per-item results and diagnostics are dropped, and only the
            // overall status is returned.
            items.Add(new ItemValue(name) { Value = value });
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            return dataSource.Write(new OperationContext(), items, out results, out diagnostics);
        }

        private static StatusCode ReadStatus(HartDataSource dataSource, out ItemValueResultCollection values, params string[] names)
        {
            // All names go into one item collection, so several items are read in one Read call
            // and the returned status covers them together.
            ItemCollection items = new ItemCollection();
            foreach (string name in names)
            {
                items.Add(new Item(name));
            }
            DiagnosticInfoCollection diagnostics;
            return dataSource.Read(new OperationContext(), items, out values, out diagnostics);
        }

        private static IAsyncResult QueueRead(HartDataSource dataSource, int priority, string sessionID, string name, BlockingCollection<string> answers)
        {
            // Priority and SessionID place the read in the data source's request queue. The
            // callback records "name=value", or "name=Bad" on a bad status, in the order the
            // request thread answers.
            return dataSource.ReadAsync(new OperationContext { Priority = priority, SessionID = sessionID }, new Item(name),
                response => answers.Add(name + "=" + (StatusCode.IsGood(response.Status) ? response.ResultCollection[name].Value : "Bad")));
        }

        private static IAsyncResult QueueWrite(HartDataSource dataSource, int priority, string sessionID, string name, object value, BlockingCollection<string> answers)
        {
            // Records "name:=value Good" or "name:=value Bad" once the queued write is answered,
            // so writes and reads can be told apart in the answers.
            return dataSource.WriteAsync(new OperationContext { Priority = priority, SessionID = sessionID }, new ItemValue(name) { Value = value },
                response => answers.Add(name + ":=" + value + (StatusCode.IsGood(response.Status) ? " Good" : " Bad")));
        }

        private static string[] Take(BlockingCollection<string> answers, int count)
        {
            string[] taken = new string[count];
            for (int i = 0; i < count; i++)
            {
                // Waits up to 10 s for each answer and names the missing one on failure.
                Assert.True(answers.TryTake(out taken[i], 10000), "no answer " + i);
            }
            // No answer may remain afterwards, so an extra callback also fails the test, for
            // example one from a read that should have been dropped.
            Assert.Empty(answers);
            return taken;
        }

        [Fact]
        public void ScanFindsTheDeviceAndConnects()
        {
            NamedProperties properties = SerialProperties();
            properties["ADDRESS_SET"] = "0-3";

            IDataSourceConnector connector = Connect(properties);

            Assert.True(connector.IsConnected);
            HartDataSource dataSource = Assert.IsType<HartDataSource>(connector.DataSource);
            Assert.Equal(2, dataSource.Address);
            Assert.Equal(81, connector.Identity.DeviceTypeCode);
            Assert.Equal(0x26, connector.Identity.VendorCode);
            Assert.Equal(7, connector.Identity.SoftwareRevision);
            Assert.Equal("STANDIN", connector.Identity.DeviceTag);
            Assert.Equal("StandInTransmitter", connector.Identity.DeviceModel);
            // A read through the connected data source shows that the scan left a working
            // connection.
            Assert.Equal(998.25f, Read(dataSource, "PrimaryVariable"));
        }

        [Fact]
        public void WrittenTagIsReadBackAndTheOtherFieldsKept()
        {
            HartDataSource dataSource = ConnectAtAddress2();

            Assert.True(StatusCode.IsGood(Write(dataSource, "DeviceTag", "FT-101")));

            Assert.Equal("FT-101", Read(dataSource, "DeviceTag"));
            Assert.Equal("FT-101", _Device.GetVariable("DeviceTag"));
            // Descriptor is checked as well, since the tag write must leave the device's other
            // fields as they were.
            Assert.Equal("DENSITY METER", _Device.GetVariable("Descriptor"));
        }

        [Fact]
        public void SeverityIsWrittenAndReadAtTheAlarmIndex()
        {
            HartDataSource dataSource = ConnectAtAddress2();

            // The index is written first, so the following severity write lands at index 3.
            Assert.True(StatusCode.IsGood(Write(dataSource, "AlarmIndexCode", 3)));
            Assert.True(StatusCode.IsGood(Write(dataSource, "AlarmSeverityCode", 2)));

            Assert.Equal(2L, _Device.GetVariable("AlarmSeverityCode", new Dictionary<string, object> { { "AlarmIndexCode", 3 } }));
            Assert.Equal(0L, _Device.GetVariable("AlarmSeverityCode", new Dictionary<string, object> { { "AlarmIndexCode", 1 } }));
            Assert.Equal((byte)2, Read(dataSource, "AlarmSeverityCode"));
        }

        [Fact]
        public void DeviceStatusIsTheFirstActiveStateOfTheAlerts()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            // Setting 0x04 in DeviceSpecificStatus1 raises AlertProcessOutOfRange, which makes
            // DeviceStatus Maintenance.
            _Device.SetVariable("DeviceSpecificStatus1", 0x04);

            Assert.Equal(true, Read(dataSource, "AlertProcessOutOfRange"));
            Assert.Equal("Maintenance", Read(dataSource, "DeviceStatus"));

            // Adding 0x01 in DeviceSpecificStatus0 turns DeviceStatus to Failed while the
            // out-of-range alert stays set, so Failed is taken ahead of Maintenance.
            _Device.SetVariable("DeviceSpecificStatus0", 0x01);
            Assert.Equal("Failed", Read(dataSource, "DeviceStatus"));
        }

        [Fact]
        public void TemperatureMovesToTheWrittenPollingSlot()
        {
            HartDataSource dataSource = ConnectAtAddress2();

            // Writing slot 2 swaps the codes: PolledVariableCode1 goes from 53 to 251, and
            // DEN_PolledVariable_Code3 goes from 251 to 53.
            Assert.True(StatusCode.IsGood(Write(dataSource, "TemperaturePollingSlot", 2)));

            Assert.Equal(2, Read(dataSource, "TemperaturePollingSlot"));
            Assert.Equal(251L, _Device.GetVariable("PolledVariableCode1"));
            Assert.Equal(53L, _Device.GetVariable("DEN_PolledVariable_Code3"));
        }

        [Fact]
        public void ModbusRegisterIsWrittenAndReadOverHart()
        {
            HartDataSource dataSource = ConnectAtAddress2();

            Assert.True(StatusCode.IsGood(Write(dataSource, "DensityOffset", 1.25f)));

            Assert.Equal(1.25f, _Device.GetVariable("ModbusDataValue", new Dictionary<string, object> { { "ModbusOverHartStartingAddress", 2001 } }));
            Assert.Equal(1.25f, Read(dataSource, "DensityOffset"));
        }

        [Fact]
        public void RegisterSelectionIsSentWhenOnlyItsAddressIsWritten()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            // Transaction count taken after connecting, so connection traffic is left out of the
            // comparison.
            int transactions = _RegisterDevice.Transactions;

            Assert.True(StatusCode.IsGood(Write(dataSource, "ModbusStartingAddress", 441)));

            // Writing only the starting address must cost exactly one transaction with the device.
            Assert.Equal(transactions + 1, _RegisterDevice.Transactions);
        }

        [Fact]
        public void SaveDensityOffsetIsReadUnderItsOwnName()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            _RegisterDevice.SetVariable("ModbusCoilValue", true, new Dictionary<string, object> { { "ModbusStartingAddress", 441 } });

            Assert.Equal(true, Read(dataSource, "SaveDensityOffset"));
        }

        [Fact]
        public void RegisterItemIsWrittenAndReadAtItsOwnAddress()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();

            // MBUS_DensityOffset lives at address 2001 and MBUS_ViscosityOffset at 2002. Each read
            // must select its own address rather than reuse the last one.
            Assert.True(StatusCode.IsGood(Write(dataSource, "MBUS_DensityOffset", 1.5f)));

            Assert.Equal(1.5f, _RegisterDevice.GetVariable("ModbusFloatValue", new Dictionary<string, object> { { "ModbusStartingAddress", 2001 } }));
            Assert.Equal(1.5f, Read(dataSource, "MBUS_DensityOffset"));

            _RegisterDevice.SetVariable("ModbusFloatValue", 2.5f, new Dictionary<string, object> { { "ModbusStartingAddress", 2002 } });
            Assert.Equal(2.5f, Read(dataSource, "MBUS_ViscosityOffset"));
        }

        [Fact]
        public void CurveWriteIsBadWhenAnEarlierPointFails()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            _RegisterDevice.SetResponseCode(1193, 7);
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("CurveDensity") { Value = 998.5f });
            items.Add(new ItemValue("CurveDataType") { Value = 4 });
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;

            // The density point goes to the refused register write; the data type point is kept.
            Assert.True(StatusCode.IsError(dataSource.Write(new OperationContext(), items, out results, out diagnostics)));
        }

        [Fact]
        public void WriteIsBadWhenTheItemsCommandIsGone()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            // Removes the tag write command from the live configuration the data source uses,
            // leaving DeviceTag with no command to be written by.
            ConfigurationOf(dataSource).RemoveCommandTag("WriteTagDescriptorDate");
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("DeviceTag") { Value = "FT-106" });
            // Arrays for the ref-based Write overload, which is checked alongside the overload
            // with out collections.
            ItemResult[] results = new ItemResult[1];
            DiagnosticInfo[] infos = new DiagnosticInfo[1];

            Assert.True(StatusCode.IsError(Write(dataSource, "DeviceTag", "FT-106")));
            Assert.True(StatusCode.IsError(dataSource.Write(new OperationContext(), items, ref results, ref infos)));
            // Neither overload reached the device.
            Assert.Equal("STANDIN", _Device.GetVariable("DeviceTag"));
        }

        [Fact]
        public void ResponseCodeTheTableMarksAsErrorGivesBadStatus()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            _Device.SetResponseCode(18, 32);

            StatusCode status = Write(dataSource, "DeviceTag", "FT-102");

            Assert.True(StatusCode.IsError(status));
            // The status carries the device's response code, and its message is the table's text
            // for that code.
            Assert.Equal(32, status.Code);
            Assert.Equal("res_device_busy", status.Message);
            Assert.Equal("STANDIN", _Device.GetVariable("DeviceTag"));
        }

        [Fact]
        public void QueuedRequestsAreServedLowestPriorityFirst()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            BlockingCollection<string> answers = new BlockingCollection<string>();

            // The request thread is busy in the first read's callback while the others queue up.
            dataSource.ReadAsync(new OperationContext(), new Item("PrimaryVariable"), response =>
            {
                // The three requests are queued from inside the first read's callback, in the
                // order Low, Normal, Highest, which is the reverse of the expected service order.
                QueueRead(dataSource, OperationPriority.Low, null, "Descriptor", answers);
                QueueRead(dataSource, OperationPriority.Normal, null, "DeviceTag", answers);
                QueueWrite(dataSource, OperationPriority.Highest, null, "DeviceTag", "FT-104", answers);
            });

            // Highest is served first, so the Normal read of DeviceTag already sees FT-104. The
            // Low read of Descriptor comes last.
            Assert.Equal(new[] { "DeviceTag:=FT-104 Good", "DeviceTag=FT-104", "Descriptor=DENSITY METER" }, Take(answers, 3));
        }

        [Fact]
        public void CancelledSessionLosesItsQueuedReadsAndACancelledWriteIsNotSent()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            BlockingCollection<string> answers = new BlockingCollection<string>();
            IAsyncResult droppedRead = null;

            dataSource.ReadAsync(new OperationContext(), new Item("PrimaryVariable"), response =>
            {
                // The handle is kept so the test can check that the dropped read still completes.
                droppedRead = QueueRead(dataSource, OperationPriority.Normal, "S1", "Descriptor", answers);
                QueueRead(dataSource, OperationPriority.Normal, "S2", "PrimaryVariable", answers);
                QueueWrite(dataSource, OperationPriority.Normal, "S1", "DeviceTag", "FT-105", answers);
                // The write is cancelled right after it is queued. It is answered Bad, and
                // Descriptor on the device stays unchanged.
                dataSource.CancelRequest(QueueWrite(dataSource, OperationPriority.Normal, "S2", "Descriptor", "GONE", answers));
                // Cancels session S1 only, after all four requests are queued. S2's read is not
                // touched by it.
                dataSource.CancelRequests("S1");
            });

            // The session's queued write still runs; its read is dropped unanswered.
            Assert.Equal(new[] { "PrimaryVariable=998.25", "DeviceTag:=FT-105 Good", "Descriptor:=GONE Bad" }, Take(answers, 3));
            // The dropped read's IAsyncResult completes even though its callback never added an
            // answer.
            Assert.True(droppedRead.IsCompleted);
            Assert.Equal("FT-105", _Device.GetVariable("DeviceTag"));
            // Descriptor keeps its value because the cancelled write was never sent.
            Assert.Equal("DENSITY METER", _Device.GetVariable("Descriptor"));
        }

        [Fact]
        public void CacheableItemIsAnsweredFromTheCacheUntilExpired()
        {
            // With the application's device present, the data source loads the client configuration
            // (HartTestClient.xml), which marks DeviceTag cacheable.
            _Host.RegisterInstance<IDPIPackage>(_Host);
            _Host.Device = new ClientFDADevice(_Host, null, _Host.Log);
            HartDataSource dataSource = ConnectAtAddress2();
            Assert.Equal("STANDIN", Read(dataSource, "DeviceTag"));
            _Device.SetVariable("DeviceTag", "TAG-2");
            _Device.SetVariable("Descriptor", "DESC-2");

            // DeviceTag still comes from the cache. Descriptor is not cacheable, so it is read
            // from the device and shows the new value.
            Assert.Equal("STANDIN", Read(dataSource, "DeviceTag"));
            Assert.Equal("DESC-2", Read(dataSource, "Descriptor"));

            // Expiring just DeviceTag makes its next read go to the device.
            dataSource.ExpireCachedData(new[] { "DeviceTag" });
            Assert.Equal("TAG-2", Read(dataSource, "DeviceTag"));

            _Device.SetVariable("DeviceTag", "TAG-3");
            // ExpireAllCachedData drops all cached items, so TAG-3 is fetched from the device.
            dataSource.ExpireAllCachedData();
            Assert.Equal("TAG-3", Read(dataSource, "DeviceTag"));
        }

        [Fact]
        public void DtmChannelPassesTransactionsToTheFrame()
        {
            string key = "DTM-" + Guid.NewGuid();
            ObjectRegistry.RegisterComponentInstance(key, typeof(IFdtCommunication), new HartCommunication(_Device));
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = SOLRELIO.Common.ConnectionType.HARTDTM;
            properties["PORT"] = key;
            properties["ADDRESS"] = "2";
            properties["BAUDRATE"] = "1200";
            properties["STOP_BITS"] = "1";

            IDataSourceConnector connector = Connect(properties);

            Assert.True(connector.IsConnected);
            Assert.Equal(998.25f, Read((HartDataSource)connector.DataSource, "PrimaryVariable"));
        }

        [Fact]
        public void TagIsNotWrittenWhenTheFieldsSentWithItCannotBeRead()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            // Refusing 13 with code 16 leaves the fields that go with the tag unreadable. The
            // write must then fail without changing anything on the device.
            _Device.SetResponseCode(13, 16);

            Assert.True(StatusCode.IsError(Write(dataSource, "DeviceTag", "FT-103")));

            Assert.Equal("STANDIN", _Device.GetVariable("DeviceTag"));
            Assert.Equal("DENSITY METER", _Device.GetVariable("Descriptor"));
        }

        [Fact]
        public void RegisterReadFailsWhenItsSelectionCannotBeWritten()
        {
            HartDataSource dataSource = ConnectAtAddress2();
            // Selection and value are staged at address 3000. A read that skipped writing its own
            // selection would therefore return 7.5.
            _Device.SetVariable("ModbusOverHartStartingAddress", 3000);
            _Device.SetVariable("ModbusDataValue", 7.5f, new Dictionary<string, object> { { "ModbusOverHartStartingAddress", 3000 } });
            // Refusing 160 with code 7 makes the selection write fail, so the read must report an
            // error instead of reading the selected address.
            _Device.SetResponseCode(160, 7);

            ItemValueResultCollection values;
            StatusCode status = ReadStatus(dataSource, out values, "DensityOffset");

            Assert.True(StatusCode.IsError(status));
            Assert.NotEqual(7.5f, values["DensityOffset"].Value);
        }

        [Fact]
        public void SetpointReadIsBadWhenItsIndexHasNoMapping()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            ItemValueResultCollection values;

            // The setpoint's index has no mapping in the register transmitter's configuration, so
            // the read reports an error rather than returning a value.
            Assert.True(StatusCode.IsError(ReadStatus(dataSource, out values, "SetpointLow")));
        }

        [Fact]
        public void MatrixReadIsBadWhenAnEarlierPointFails()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            _RegisterDevice.SetResponseCode(13, 16);
            ItemValueResultCollection values;

            // The first point's item is read by the refused command; the second point's is read.
            Assert.True(StatusCode.IsError(ReadStatus(dataSource, out values, "MatrixPointTag", "MatrixPointType")));
        }

        [Fact]
        public void EveryItemOfARefusedSetWriteIsBad()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            // Arms code 7 under 141 for the set write.
            _RegisterDevice.SetResponseCode(141, 7);
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("SetpointHigh") { Value = 4.5f });
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;

            // Calls the WriteSetpoints command straight from the configuration, bypassing the data
            // source's request queue. Both the overall status and the item's own result must be
            // bad.
            Assert.True(StatusCode.IsError(ConfigurationOf(dataSource).GetCommandByName("WriteSetpoints").Write(new OperationContext(), items, out results, out diagnostics)));
            Assert.True(StatusCode.IsError(results["SetpointHigh"].StatusCode));
        }

        [Fact]
        public void FlagWriteIsBadWhenItsGroupCannotBeRead()
        {
            // Captured by the frame callback. It is armed only after connecting, so the connection
            // frames go through.
            bool refuseNextFrame = false;
            HartDataSource dataSource = ConnectRegisterTransmitter(() =>
            {
                // Only the first frame after arming is refused (response code 7).
                if (refuseNextFrame) _RegisterDevice.SetResponseCode(1870, 7); else _RegisterDevice.ClearResponseCode(1870);
                refuseNextFrame = false;
            });
            ItemValueCollection items = new ItemValueCollection();
            items.Add(new ItemValue("EventFlag4") { Value = 1 });
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            // Armed just before the write, so the first frame the write sends is the one refused.
            refuseNextFrame = true;

            // The refused read of EventStatus leaves no value to set bit 4 in; a later read of it must not be
            // written back without the bit.
            Assert.True(StatusCode.IsError(ConfigurationOf(dataSource).GetCommandByName("WriteEventFlags").Write(new OperationContext(), items, out results, out diagnostics)));
        }

        [Fact]
        public void EventNotifyWriteOfOneItemGivesTheRefusedWritesResult()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            _RegisterDevice.SetResponseCode(1871, 7);
            ItemResult result;
            DiagnosticInfo diagnostic;

            // Uses the single-item Write overload. It returns one ItemResult, which must be
            // present and carry an error.
            Assert.True(StatusCode.IsError(ConfigurationOf(dataSource).GetCommandByName("WriteEventNotify").Write(new OperationContext(), new ItemValue("HART7EventNotifyControl") { Value = 1 }, out result, out diagnostic)));
            Assert.NotNull(result.StatusCode);
            Assert.True(StatusCode.IsError(result.StatusCode));
        }

        [Fact]
        public void EventNotifySwitchedOffClearsEveryBitTheReadCounts()
        {
            HartDataSource dataSource = ConnectRegisterTransmitter();
            // 0x27 has bits 0, 1, 2 and 5 set.
            _RegisterDevice.SetVariable("EventStatus", (byte)0x27);
            ItemResult result;
            DiagnosticInfo diagnostic;

            Assert.True(StatusCode.IsGood(ConfigurationOf(dataSource).GetCommandByName("WriteEventNotify").Write(new OperationContext(), new ItemValue("HART7EventNotifyControl") { Value = 0 }, out result, out diagnostic)));
            // Switching notification off clears bits 0 to 2 and keeps bit 5, leaving 0x20.
            Assert.Equal(0x20, Convert.ToInt32(_RegisterDevice.GetVariable("EventStatus")));
        }

        /// <summary>
        /// The line to a device, calling beforeFrame before each frame the master writes (the serial channel
        /// writes a frame at a time).
        /// </summary>
        private sealed class WatchedLine : Stream
        {
            private readonly Stream _Line;
            private readonly Action _BeforeFrame;

            public WatchedLine(Stream line, Action beforeFrame)
            {
                _Line = line;
                _BeforeFrame = beforeFrame;
            }

            /// <summary>
            /// Reports a readable, writable line with timeouts but without seeking, so Length,
            /// Position, Seek and SetLength throw.
            /// </summary>
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanTimeout { get { return true; } }
            /// <summary>
            /// The read timeout passes through to the inner line, so the channel's wait for a reply
            /// still applies there.
            /// </summary>
            public override int ReadTimeout { get { return _Line.ReadTimeout; } set { _Line.ReadTimeout = value; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { _Line.Flush(); }
            /// <summary>
            /// Reads pass straight through. Only writes are watched.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return _Line.Read(buffer, offset, count); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // Runs before forwarding, so a response code set in the action already applies to
                // the frame being written.
                _BeforeFrame();
                _Line.Write(buffer, offset, count);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing) _Line.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
