using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700;
using SOLRELIO.HART;
using SOLRELIO.HARTDTM;
using SOLRELIO.Network;
using StandIns.FdtFrame;
using Xunit;

namespace Dtm5700.Tests
{
    public class Device5700ConfigDTMTests
    {
        static Device5700ConfigDTMTests()
        {
            // The screen operation tests load the widgets: the stand-ins go in before any DTM code loads.
            Shared.WpfStandIns.Install();
        }

        [Fact]
        public void SavedDtmLoadsWithItsUploadFlag()
        {
            // A fresh GUID in the name keeps concurrent runs from sharing the file, and the
            // finally block deletes it whether or not an assertion fails.
            string bag = Path.Combine(Path.GetTempPath(), "Dtm5700-" + Guid.NewGuid() + ".xml");
            try
            {
                using (var frame = new Dtm5700Frame())
                {
                    frame.Start();
                    Assert.True(frame.Session.Connect());
                    Assert.True(frame.Session.Upload());
                    frame.Session.Release();
                    // The first frame uploads before saving, so the saved DTM holds both the
                    // uploaded set and the fact that an upload happened.
                    frame.Session.Save(bag);
                }

                using (var frame = new Dtm5700Frame("var.DampingValue=7"))
                {
                    frame.Start(bag);
                    Assert.True(frame.Session.Connect());
                    Assert.Equal("2.5", frame.Session.Read("DampingValue")["DampingValue"]);
                    Assert.True(frame.Session.Download());
                    Assert.Equal(2.5f, frame.Session.Device.GetVariable("DampingValue"));
                }
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so a failure before Save
                // does not raise a second exception here.
                File.Delete(bag);
            }
        }

        [Fact]
        public void A5700AboveRevision13GoesOnlineWithTheV1Configuration()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Container.Online);
                Assert.Contains("MeterFactor", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void A5700OfRevision13KeepsTheV0Configuration()
        {
            // Revision 13 is the boundary: it still gets the V0 configuration, so MeterFactor is
            // absent, while revisions above it get V1.
            using (var frame = new Dtm5700Frame("softwareRevision=13"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.DoesNotContain("MeterFactor", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void AnotherDeviceTypeIsRefusedWithItsMessage()
        {
            // The message gives type code 0x01 in decimal, as "device type 1", and the refused
            // connect leaves the container offline.
            using (var frame = new Dtm5700Frame("deviceTypeCode=0x01"))
            {
                frame.Start();
                Assert.False(frame.Session.Connect());
                Assert.False(frame.Session.Container.Online);
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("device type 1") && m.Contains("not supported"));
            }
        }

        [Fact]
        public void ARevisionAboveTheRangeGoesOnlineWithAWarning()
        {
            // Revision 21 lies above the supported range but still connects; only a warning in the
            // container's messages marks it.
            using (var frame = new Dtm5700Frame("softwareRevision=21"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("revision 21 is newer"));
            }
        }

        [Fact]
        public void UploadedItemsAreReadAndAWriteReachesTheDevice()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Upload());
                Assert.Equal("2.5", frame.Session.Read("DampingValue")["DampingValue"]);

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("DampingValue", "3.25") });

                Assert.Equal("Good", result["DampingValue"]);
                Assert.Equal(3.25f, frame.Session.Device.GetVariable("DampingValue"));
                Assert.Equal("3.25", frame.Session.Read("DampingValue")["DampingValue"]);
            }
        }

        [Fact]
        public void AWriteOfTheLicenceCodeIsRefusedAndTheDeviceKeepsItsCode()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("FeatureKeyCodeLicense", "65536") });

                // The item's result carries a status other than Good, and the device's licence
                // stays 0 (a long), so the write never reached it.
                Assert.NotEqual("Good", result["FeatureKeyCodeLicense"]);
                Assert.Equal(0L, frame.Session.Device.GetVariable("FeatureKeyCodeLicense"));
                ((IDtmSingleDeviceDataAccess)frame.Session.Dtm).ReadRequest("licence", "<ItemSelectionList><ItemSelection name=\"FeatureKeyCodeLicense\" /></ItemSelectionList>");
                XElement item = XElement.Parse(frame.Session.Container.WaitResponse("licence", FrameSession.Timeout)).Element("Item");
                Assert.Equal("0", (string)item.Attribute("value"));
            }
        }

        /// <summary>
        /// API licensed (bit 0x08) and off; a user enables it: the feature follows the item to on and stays on.
        /// </summary>
        [Fact]
        public void ApiStaysOnAfterItIsEnabled()
        {
            // The permanent licence value 8 sets only the API bit, so the feature is licensed but
            // starts off.
            using (var frame = new Dtm5700Frame("var.FeatureKeyCodePermanentLicense=8"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                var dtm = (I5700DeviceDtm)frame.Session.Dtm;
                // SpinUntil polls until the check passes or the milliseconds run out, then returns
                // false, so the assertion fails instead of hanging. The feature is checked only
                // once all features have initialized.
                Assert.True(SpinWait.SpinUntil(() => dtm.IsAllFeaturesInitialized(0), 10000));
                Assert.False(dtm.IsFeatureEnabled(0, "IsAPICoilEnabled"));

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("enable_api", "1") });

                Assert.Equal("Good", result["enable_api"]);
                // Writing enable_api 1 must turn IsAPICoilEnabled on; the 5000 ms poll gives the
                // feature time to follow the item.
                Assert.True(SpinWait.SpinUntil(() => dtm.IsFeatureEnabled(0, "IsAPICoilEnabled"), 5000));
            }
        }

        /// <summary>
        /// The read the 5700's screens ask on their dispatcher (DTMDataSource through the UI application).
        /// </summary>
        [Fact]
        public void AGoodReadOnTheScreensDispatcherIsGood()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                string result, diagInfo;

                // Context and items go in as XML text made by ToXml. No Upload precedes this, so
                // the damping comes from the device, and the result text must contain its 2.5.
                int status = ((I5700DeviceDtm)frame.Session.Dtm).ReadDispatcherSync(ToXml(new DTMOperationContext { Function = DeviceDTMBase.OnlineFunctionId }),
                    ToXml(new ItemCollection { new Item("DampingValue") }), out result, out diagInfo);

                Assert.True(StatusCode.IsGood(status));
                Assert.Contains("2.5", result);
            }
        }

        private static string ToXml(object value)
        {
            // XmlSerializer writes through the StringWriter, so the declaration names utf-16, the
            // writer's encoding, and the object is serialized by its runtime type.
            var text = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(text, value);
            return text.ToString();
        }

        [Fact]
        public void DownloadIsRefusedBeforeAnUploadAndRunsAfterOne()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                // Before any Upload the DTM refuses the download and says why in the container's
                // messages.
                Assert.False(frame.Session.Download());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("before the parameters have been uploaded"));

                Assert.True(frame.Session.Upload());
                // Changing the device to 9 after the upload makes the download visible: it writes
                // back the uploaded 2.5.
                frame.Session.Device.SetVariable("DampingValue", 9f);
                Assert.True(frame.Session.Download());
                Assert.Equal(2.5f, frame.Session.Device.GetVariable("DampingValue"));
            }
        }

        [Fact]
        public void DeviceStatusComesFromTheStatusBytes()
        {
            // Status byte 0 set to 1 makes the summary DeviceStatus read Failed. The returned XML
            // is matched as attribute strings, so attribute order and spelling must stay as
            // asserted.
            using (var frame = new Dtm5700Frame("var.DeviceSpecificStatus0=1"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                string status = frame.Session.GetDeviceStatus();

                Assert.Contains("name=\"DeviceStatus\" label=\"Device status\" value=\"Failed\"", status);
                Assert.Contains("name=\"DeviceSpecificStatus0\" label=\"Status byte 0\" value=\"1\"", status);
            }
        }

        [Fact]
        public void ReleasedDtmIsOfflineAndRefusesAnUpload()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                // Release succeeds and takes the container offline, after which Upload fails
                // instead of reaching the device.
                Assert.True(frame.Session.Release());

                Assert.False(frame.Session.Container.Online);
                Assert.False(frame.Session.Upload());
            }
        }

        /// <summary>
        /// The Read Modbus data screen's job (ReadModbusOverHartDataOperation) on the DTM's client device: it keeps the
        /// chosen data type and starting address, then reads type, address and value; the device holds a float at 247
        /// and a word at 120.
        /// </summary>
        [Fact]
        public void ModbusDataAtTwoAddressesComeBackByTypeAndAddress()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                var hart = frame.Session.Device;
                hart.Settings.IndexedBy["ModbusFloatValue"] = new[] { "ModbusStartingAddress" };
                hart.Settings.IndexedBy["ModbusUInt16Value"] = new[] { "ModbusStartingAddress" };
                hart.SetVariable("ModbusFloatValue", 12.5f, new Dictionary<string, object> { { "ModbusStartingAddress", 247 } });
                hart.SetVariable("ModbusUInt16Value", 40000, new Dictionary<string, object> { { "ModbusStartingAddress", 120 } });
                Assert.True(frame.Session.Connect());
                IDevice device = ((GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;

                // Type 4 with address 247 returns the float and type 2 with address 120 returns
                // the word, each echoed as type, address and value.
                Assert.Equal("4 247 12.5", ReadModbusData(device, 4, 247));
                Assert.Equal("2 120 40000", ReadModbusData(device, 2, 120));
            }
        }

        /// <summary>
        /// The last clock read (TransmitterLastDateTimeReadCommand, here on the 5700's date and time reply, 1868) of a device
        /// whose clock was never set answers day, month and year 0: no date is built and the read is Bad, not an exception.
        /// </summary>
        [Fact]
        public void ALastClockReadOfAnUnsetClockIsBad()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                IDPIDTMApplication application = ((GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp;
                // The HART data source and its configuration are private fields reached by
                // reflection. If either field is renamed, GetField returns null and GetValue
                // throws a NullReferenceException.
                BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
                HartDataSource dataSource = (HartDataSource)typeof(HartDTMApplication).GetField("_HartDataSource", field).GetValue(application);
                HartConfiguration configuration = (HartConfiguration)typeof(HartDataSource).GetField("_Configuration", field).GetValue(dataSource);
                // The command class is loaded by assembly-qualified name through the device's
                // TypeLoader. It is built with its constructor's argument order: data source, the
                // ReadTransmitterDateTime command tag, configuration, channel, logger.
                Type type = application.Device.TypeLoader.LoadType("SOLRELIO.DTM5700BL.TransmitterLastDateTimeReadCommand, SOLRELIO.DTM5700BL");
                HartCommand command = (HartCommand)Activator.CreateInstance(type, dataSource, configuration.CommandTagCollection["ReadTransmitterDateTime"], configuration,
                    dataSource.Channel, new SOLRELIO.Util.Logger(NLog.LogManager.GetLogger("Dtm5700.Tests")));

                ItemValueResultCollection values;
                DiagnosticInfoCollection infos;
                Assert.False(StatusCode.IsGood(command.Read(new OperationContext(), new ItemCollection { new Item("last_clock_date") }, out values, out infos)));
            }
        }

        /// <summary>
        /// The clock read the 5700 configures for its date and time (ReadTransmitterDateTime, 1868,
        /// TransmitterDateTimeReadCommand) of a device whose clock was never set answers day, month and year 0: no date is
        /// built and the current date is Bad, not an exception, so the damping read with it still comes back.
        /// </summary>
        [Fact]
        public void AClockReadOfAnUnsetClockIsBadAndTheRestOfTheReadComesBack()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                IDevice device = ((GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;

                ItemValueResultCollection values;
                DiagnosticInfoCollection infos;
                // Both items go in one read. Only current_date turns Bad, while DampingValue still
                // comes back as 2.5f, so one bad item does not fail the others.
                device.Read(new OperationContext(), new ItemCollection { new Item("current_date"), new Item("DampingValue") }, out values, out infos);
                Assert.False(StatusCode.IsGood(values["current_date"].StatusCode));
                Assert.Equal(2.5f, values["DampingValue"].Value);
            }
        }

        private static string ReadModbusData(IDevice device, int dataType, int address)
        {
            ItemResultCollection results;
            DiagnosticInfoCollection infos;
            // Choosing the data type and address is a write to the ModbusOverHart items, and its
            // results are not checked. The read that follows returns what the device holds for
            // that choice.
            device.Write(new OperationContext(), new ItemValueCollection { new ItemValue("ModbusOverHartDataType", dataType), new ItemValue("ModbusOverHartStartingAddress", address) }, out results, out infos);
            ItemValueResultCollection values;
            device.Read(new OperationContext(), new ItemCollection { new Item("ModbusHartDataType"), new Item("ModbusStartingAddress"), new Item("ModbusDataValue") }, out values, out infos);
            // Values are joined with spaces in the order the collection yields them. The invariant
            // culture keeps 12.5 with a dot, giving "4 247 12.5".
            return string.Join(" ", values.Select(v => Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
