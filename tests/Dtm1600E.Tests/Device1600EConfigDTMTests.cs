/*
 * Tests that drive the 1600E DTM through a frame session against a simulated CIP device, whose
 * holding registers the tests set and read through Dtm1600EFrame. Each test starts a frame and
 * connects, then checks one of these: upload, download, read, write, release, saving to and
 * loading from a bag file, change-counter monitoring, Modbus data requests, the totalizer label
 * operation or the clock date. Registers are addressed one-based, either from the frame's
 * constants or from the command configuration through RegisterOf. Tests that need a saved data set
 * write a temporary bag with SaveUploaded and delete it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using System.Xml.Serialization;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM1600E;
using SOLRELIO.DTM1600RALTEVIO;
using StandIns.FdtFrame;
using Xunit;

namespace Dtm1600E.Tests
{
    public class Device1600EConfigDTMTests
    {
        /// <summary>
        /// Wraps one name/value pair in the array form Session.Write takes, e.g.
        /// Value("PressureUnitCode", "7").
        /// </summary>
        private static KeyValuePair<string, string>[] Value(string name, string value)
        {
            return new[] { new KeyValuePair<string, string>(name, value) };
        }

        /// <summary>
        /// Takes a DTM online, uploads, releases it and saves it to the bag.
        /// </summary>
        private static void SaveUploaded(string bag)
        {
            // The frame uses the default settings, so the saved data set holds density unit 91;
            // disposing the frame ends the session but leaves the bag file on disk.
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Upload());
                // Release comes before Save, so the bag is written from the offline DTM.
                frame.Session.Release();
                frame.Session.Save(bag);
            }
        }

        [Fact]
        public void SavedDtmLoadsWithItsDataSetAndUploadFlag()
        {
            // A fresh GUID name keeps runs from sharing a bag; the finally block deletes it even
            // when an assertion fails.
            string bag = Path.Combine(Path.GetTempPath(), "Dtm1600E-" + Guid.NewGuid() + ".xml");
            try
            {
                SaveUploaded(bag);

                // This device reports density unit 92, not the 91 that was uploaded. Reading 91
                // after Connect shows that values come from the loaded data set. A Download that
                // succeeds and writes 91 into register 20 shows the upload flag was restored,
                // since Download is refused before any upload.
                using (var frame = new Dtm1600EFrame("register.20=92"))
                {
                    frame.Start(bag);
                    Assert.True(frame.Session.Connect());
                    Assert.Equal("91", frame.Session.Read("DensityUnitCode")["DensityUnitCode"]);
                    Assert.True(frame.Session.Download());
                    Assert.Equal(91, frame.Register(Dtm1600EFrame.DensityUnitCodeRegister));
                }
            }
            finally
            {
                File.Delete(bag);
            }
        }

        [Fact]
        public void ProductCode78AboveRevision130GoesOnlineWithTheV1Configuration()
        {
            // Default settings give product code 78 with revision 131 in register 14;
            // EnhancedDensityMode in the item list marks the V1 configuration.
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Container.Online);
                Assert.Contains("EnhancedDensityMode", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void Revision130KeepsTheV0Configuration()
        {
            // Settings added after the defaults override them, so register 14 reads 130; at
            // exactly 130 the item is absent, which makes the V1 threshold strictly above 130.
            using (var frame = new Dtm1600EFrame("register.14=130"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.DoesNotContain("EnhancedDensityMode", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void AnotherProductCodeIsRefusedWithItsMessage()
        {
            // With an unsupported product code, Connect returns false, the container stays offline
            // and a message names the code.
            using (var frame = new Dtm1600EFrame("productCode=77"))
            {
                frame.Start();
                Assert.False(frame.Session.Connect());
                Assert.False(frame.Session.Container.Online);
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("product code 77") && m.Contains("not supported"));
            }
        }

        [Fact]
        public void UploadedItemsAreReadAndAWriteIsReadBack()
        {
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Upload());
                Assert.Equal("91", frame.Session.Read("DensityUnitCode")["DensityUnitCode"]);

                // Write returns results keyed by item name; "Good" together with register 22
                // moving from 6 to 7 shows the value reached the device and reads back.
                var result = frame.Session.Write(Value("PressureUnitCode", "7"));

                Assert.Equal("Good", result["PressureUnitCode"]);
                Assert.Equal(7, frame.Register(Dtm1600EFrame.PressureUnitCodeRegister));
                Assert.Equal("7", frame.Session.Read("PressureUnitCode")["PressureUnitCode"]);
            }
        }

        [Fact]
        public void DownloadIsRefusedBeforeAnUploadAndRunsAfterOne()
        {
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                // Download before any upload fails and leaves a message in the container.
                Assert.False(frame.Session.Download());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("before the parameters have been uploaded"));

                Assert.True(frame.Session.Upload());
                // Register 20 is changed to 95 after the upload, so finding 91 after Download
                // proves the uploaded value was written back, not the device's current one.
                frame.SetRegister(Dtm1600EFrame.DensityUnitCodeRegister, 95);
                Assert.True(frame.Session.Download());
                Assert.Equal(91, frame.Register(Dtm1600EFrame.DensityUnitCodeRegister));
            }
        }

        [Fact]
        public void AChangeOfTheChangeCounterIsNoticed()
        {
            using (var frame = new Dtm1600EFrame())
            using (var changed = new ManualResetEventSlim())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                // The DTM's device watched as the 1600E's device of the user interface is (DTM1600EUIDevice: its
                // subscription thread runs the manager's subscription), with a one second monitor interval.
                var device = frame.Device;
                // The manager polls at a one-second interval; its handler returns true and signals
                // the wait handle.
                var manager = new EthernetIPConfigChangeManager(device, 1, NLog.LogManager.GetLogger("Dtm1600E.Tests"));
                device.InitializeConfigChangeManager(manager);
                manager.DeviceConfigurtionChanged += () => { changed.Set(); return true; };
                device.InitializeSubscriptionThread();
                try
                {
                    // Waiting 2.5 s without a signal establishes a quiet baseline; writing 1 to
                    // register 10 must then be noticed within 10 s. The manager is disposed in
                    // finally so its monitoring stops even on failure.
                    Assert.False(changed.Wait(2500));
                    frame.SetRegister(Dtm1600EFrame.ResetConfigChangedRegister, 1);
                    Assert.True(changed.Wait(10000));
                }
                finally
                {
                    manager.Dispose();
                }
            }
        }

        [Fact]
        public void ReleasedDtmIsOfflineAndRefusesAnUpload()
        {
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                // After Release returns true, the container reports offline and Upload is refused.
                Assert.True(frame.Session.Release());

                Assert.False(frame.Session.Container.Online);
                Assert.False(frame.Session.Upload());
            }
        }

        /// <summary>
        /// The one-based holding register of the item in the 1600E's EtherNet/IP command configuration.
        /// </summary>
        private static int RegisterOf(string itemName)
        {
            // Reloads EthernetIP1600E_V0.xml from the package folder under the test's base
            // directory on every call and returns the address attribute of the first command with
            // that name; First throws if there is none.
            return (int)XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SOLRELIO.DTM1600EPackage", "EthernetIP1600E_V0.xml"))
                .Descendants("commandSection").Elements().First(command => (string)command.Attribute("name") == itemName).Attribute("address");
        }

        private static ushort[] Registers(Dtm1600EFrame frame, string itemName)
        {
            int address = RegisterOf(itemName);
            // A two-register value is returned as consecutive registers, the high word first, as
            // the clock test shows.
            return new[] { frame.Register(address), frame.Register(address + 1) };
        }

        /// <summary>
        /// ModbusDataValue as the Modbus data screens write it (ModbusConfigurationMediator, Read/WriteModbusOverHartDataOperation):
        /// the request serialized, with the data to write or without it for the read that follows.
        /// </summary>
        private static ItemValueCollection ModbusRequest(int address, object data)
        {
            // A serialized dictionary asks for UInt16 data of length 2 at a holding-register start
            // address. With data it is a write; with null the Data key is left out, which is the
            // form used before reading ModbusDataValue.
            var request = new SerializableDictionary<string, object> { { "DataType", "UInt16" }, { "StartingAddress", address }, { "AddressType", "HoldingRegister" }, { "DataLength", 2 } };
            if (data != null)
                request["Data"] = data;
            var text = new StringWriter();
            new XmlSerializer(typeof(SerializableDictionary<string, object>)).Serialize(text, request);
            return new ItemValueCollection { new ItemValue("ModbusDataValue", text.ToString()) };
        }

        [Fact]
        public void AModbusDataWriteReachesTheChosenHoldingRegisterAndIsReadBack()
        {
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                var device = frame.Device;
                ItemResultCollection written;
                DiagnosticInfoCollection diagnostics;
                ItemValueResultCollection read;

                // Writing "1234" at address 500 must land in the register the frame reads at
                // one-based address 500.
                device.Write(new OperationContext(), ModbusRequest(500, "1234"), out written, out diagnostics);
                Assert.Equal(1234, frame.Register(500));

                // The register is set directly, then a request without Data followed by a Read of
                // ModbusDataValue must return the device's 4321.
                frame.SetRegister(500, 4321);
                device.Write(new OperationContext(), ModbusRequest(500, null), out written, out diagnostics);
                device.Read(new OperationContext(), new ItemCollection { new Item("ModbusDataValue") }, out read, out diagnostics);
                Assert.Equal("4321", Convert.ToString(read["ModbusDataValue"].Value));
            }
        }

        /// <summary>
        /// "Use default label" of the totalizer screen (AssignDefaultLabel): the device's label text, two characters a
        /// register, becomes the totalizer's user-defined name.
        /// </summary>
        [Fact]
        public void UseDefaultLabelWritesTheDevicesLabelAsTheTotalizersName()
        {
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                var device = frame.Device;
                const string label = "Mass Total";
                // Packs two characters per register, the first in the high byte, so "Ma" becomes
                // 0x4D61. "Mass Total" has ten characters, which fill five registers from the
                // label's start address; the even length keeps label[i + 1] in range.
                for (int i = 0; i < label.Length; i += 2)
                    frame.SetRegister(RegisterOf("Totalizer1Devicelabel") + i / 2, (ushort)(label[i] << 8 | label[i + 1]));
                // The operation name selects totalizer 1; Execute copies the label into
                // Totalizer1UserDefinedName.
                var operation = new AssignDefaultLabel(null, NLog.LogManager.GetLogger("Dtm1600E.Tests"))
                {
                    Device = device,
                    OperationDefinition = new OperationDefinition { Name = "UseDefaultTotalizer1LabelOperation" }
                };

                Assert.True(operation.Execute());

                Assert.Equal(label, device.ReadValue<string>("Totalizer1UserDefinedName"));
            }
        }

        /// <summary>
        /// The real-time clock (RealTimeClockMediator writes and reads RTCDate as seconds since 1970): today's date is
        /// written to the device's two registers and read back.
        /// </summary>
        [Fact]
        public void TodaysDateIsWrittenAsRTCDateSecondsAndReadBack()
        {
            // Seconds from 1970 to today's local midnight, cast to uint.
            uint today = (uint)(DateTime.Today - new DateTime(1970, 1, 1)).TotalSeconds;
            using (var frame = new Dtm1600EFrame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                Assert.Equal("Good", frame.Session.Write(Value("RTCDate", today.ToString()))["RTCDate"]);

                // The two registers hold the high and then the low 16 bits: 1,700,000,000 is
                // 0x6553F100, giving 0x6553 then 0xF100.
                Assert.Equal(new[] { (ushort)(today >> 16), (ushort)today }, Registers(frame, "RTCDate"));
                Assert.Equal(today.ToString(), frame.Session.Read("RTCDate")["RTCDate"]);
            }
        }

        [Fact]
        public void AScreenParameterIsEditedOfflineInTheDataSetAndDownloaded()
        {
            string bag = Path.Combine(Path.GetTempPath(), "Dtm1600E-" + Guid.NewGuid() + ".xml");
            try
            {
                SaveUploaded(bag);

                // The bag is loaded and written before Connect, so the damping edit goes into the
                // offline data set; reading it back gives "2.5".
                using (var frame = new Dtm1600EFrame())
                {
                    frame.Start(bag);
                    Assert.Equal("Good", frame.Session.Write(Value("AddedDampingOnPrimaryMaOutput", "2.5"))["AddedDampingOnPrimaryMaOutput"]);
                    Assert.Equal("2.5", frame.Session.Read("AddedDampingOnPrimaryMaOutput")["AddedDampingOnPrimaryMaOutput"]);

                    Assert.True(frame.Session.Connect());
                    // Download sends the data set; writing 2.5 online to the secondary output
                    // gives a reference pair. Equal register pairs show the offline 2.5 reached
                    // the device, and the not-zero check rules out both pairs being unset.
                    Assert.True(frame.Session.Download());
                    Assert.Equal("Good", frame.Session.Write(Value("AddedDampingOnSecondaryMaOutput", "2.5"))["AddedDampingOnSecondaryMaOutput"]);

                    Assert.NotEqual(new ushort[] { 0, 0 }, Registers(frame, "AddedDampingOnPrimaryMaOutput"));
                    Assert.Equal(Registers(frame, "AddedDampingOnSecondaryMaOutput"), Registers(frame, "AddedDampingOnPrimaryMaOutput"));
                }
            }
            finally
            {
                File.Delete(bag);
            }
        }
    }
}
