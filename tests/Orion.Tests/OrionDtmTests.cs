using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.DTMOrionELVABEX;
using StandIns.FdtFrame;
using Xunit;

namespace Orion.Tests
{
    public class OrionDtmTests
    {
        /// <summary>
        /// Shared check for the refusal tests: after Start, Connect fails, the container stays
        /// offline and a message names "manufacturer 38, device type 90" together with "not
        /// supported".
        /// </summary>
        private static void AssertRefused(OrionFrame frame)
        {
            frame.Start();
            Assert.False(frame.Session.Connect());
            Assert.False(frame.Session.Container.Online);
            Assert.Contains(frame.Session.Container.Messages, m => m.Contains("manufacturer 38, device type 90") && m.Contains("not supported"));
        }

        [Fact]
        public void GdmRunsFromTheFramesStart()
        {
            // At software revision 17 the GDM item list has no DEN_DensityOffset, whereas the
            // ELVABEX test below finds it at revision 18.
            using (var frame = OrionFrame.Gdm("softwareRevision=17"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Container.Online);
                Assert.DoesNotContain("DEN_DensityOffset", frame.Session.GetItemList());

                // Download is checked before any Upload so that the precondition and its message
                // are both seen.
                Assert.False(frame.Session.Download());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("before the parameters have been uploaded"));

                Assert.True(frame.Session.Upload());
                // Read takes several names at once and returns a dictionary keyed by name, with
                // the values as text, so 2.5 comes back as "2.5".
                var values = frame.Session.Read("DeviceTag", "DampingValue");
                Assert.Equal("ORION1", values["DeviceTag"]);
                Assert.Equal("2.5", values["DampingValue"]);

                // frame.Write returns a status per item. The value is then checked twice: on the
                // device as a float, and through the DTM's Read as text.
                Assert.Equal("Good", frame.Write("DampingValue", "3.5")["DampingValue"]);
                Assert.Equal(3.5f, frame.Session.Device.GetVariable("DampingValue"));
                Assert.Equal("3.5", frame.Session.Read("DampingValue")["DampingValue"]);

                // Release must also take the container offline.
                Assert.True(frame.Session.Release());
                Assert.False(frame.Session.Container.Online);
            }
        }

        [Fact]
        public void ElvabexRunsFromTheFramesStartWithTheV1ConfigurationAboveRevision17()
        {
            using (var frame = OrionFrame.Elvabex("softwareRevision=18"))
            {
                frame.Start();
                // The ELVABEX DTM implements ISGMDeviceDtm. The feature tests below cast to it.
                Assert.IsAssignableFrom<ISGMDeviceDtm>(frame.Session.Dtm);
                Assert.True(frame.Session.Connect());
                Assert.Contains("DEN_DensityOffset", frame.Session.GetItemList());
                Assert.False(frame.Session.Download());

                Assert.True(frame.Session.Upload());
                Assert.Equal("0.25", frame.Session.Read("DEN_DensityOffset")["DEN_DensityOffset"]);

                // The same write-then-verify pattern as the GDM test, here on the item that only
                // the revision-18 configuration lists.
                Assert.Equal("Good", frame.Write("DEN_DensityOffset", "0.5")["DEN_DensityOffset"]);
                Assert.Equal(0.5f, frame.Session.Device.GetVariable("DEN_DensityOffset"));
                Assert.Equal("0.5", frame.Session.Read("DEN_DensityOffset")["DEN_DensityOffset"]);

                Assert.True(frame.Session.Release());
                Assert.False(frame.Session.Container.Online);
            }
        }

        [Fact]
        public void HfvmRunsFromTheFramesStart()
        {
            using (var frame = OrionFrame.Hfvm())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.False(frame.Session.Download());

                Assert.True(frame.Session.Upload());
                // On HFVM the Descriptor is a string, so GetVariable returns it unchanged rather
                // than as a float.
                Assert.Equal("DENSITY", frame.Session.Read("Descriptor")["Descriptor"]);

                Assert.Equal("Good", frame.Write("Descriptor", "VISCOSITY")["Descriptor"]);
                Assert.Equal("VISCOSITY", frame.Session.Device.GetVariable("Descriptor"));
                Assert.Equal("VISCOSITY", frame.Session.Read("Descriptor")["Descriptor"]);

                Assert.True(frame.Session.Release());
                Assert.False(frame.Session.Container.Online);
            }
        }

        [Fact]
        public void AnItemOfTheScreensIsWrittenToTheDeviceAndReadBack()
        {
            using (var frame = OrionFrame.Gdm())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                // A screens item is written like any other, and the device must then hold 1.5.
                Assert.Equal("Good", frame.Write("SNS_LowDensityCutoff", "1.5")["SNS_LowDensityCutoff"]);
                Assert.Equal(1.5f, frame.Session.Device.GetVariable("SNS_LowDensityCutoff"));
                ((IDtmSingleDeviceDataAccess)frame.Session.Dtm).ReadRequest("screens", "<ItemSelectionList><ItemSelection name=\"SNS_LowDensityCutoff\" /></ItemSelectionList>");
                // ReadRequest answers asynchronously. WaitResponse blocks for the "screens" id up
                // to FrameSession.Timeout and returns XML whose Item carries status and value
                // attributes.
                XElement item = XElement.Parse(frame.Session.Container.WaitResponse("screens", FrameSession.Timeout)).Element("Item");
                Assert.Equal("Good", (string)item.Attribute("status"));
                Assert.Equal("1.5", (string)item.Attribute("value"));
            }
        }

        /// <summary>
        /// Alarm 3 is chosen (AlarmIndexCode) and then its severity written, as the alert severity screens do; alarm 0's
        /// severity is written with its index in one write. Choosing each alarm again reads back its own severity, and
        /// the device holds one per alarm.
        /// </summary>
        [Fact]
        public void EachAlarmKeepsItsOwnSeverity()
        {
            using (var frame = OrionFrame.Gdm())
            {
                frame.Start();
                frame.Session.Device.Settings.IndexedBy["AlarmSeverityCode"] = new[] { "AlarmIndexCode" };
                Assert.True(frame.Session.Connect());
                Assert.Equal("Good", frame.Write("AlarmIndexCode", "3")["AlarmIndexCode"]);
                Assert.Equal("Good", frame.Write("AlarmSeverityCode", "2")["AlarmSeverityCode"]);
                // The severity is listed ahead of the index in this single Session.Write, yet the
                // loop below expects it stored under alarm 0. Every returned status must be Good.
                Assert.All(frame.Session.Write(new Dictionary<string, string> { { "AlarmSeverityCode", "1" }, { "AlarmIndexCode", "0" } }).Values, s => Assert.Equal("Good", s));
                // Pairs of alarm index and expected severity: alarm "3" with "2", and alarm "0"
                // with "1".
                foreach (var alarm in new Dictionary<string, string> { { "3", "2" }, { "0", "1" } })
                {
                    Assert.Equal("Good", frame.Write("AlarmIndexCode", alarm.Key)["AlarmIndexCode"]);
                    ((IDtmSingleDeviceDataAccess)frame.Session.Dtm).ReadRequest("alarm" + alarm.Key, "<ItemSelectionList><ItemSelection name=\"AlarmIndexCode\" /><ItemSelection name=\"AlarmSeverityCode\" /></ItemSelectionList>");
                    var items = XElement.Parse(frame.Session.Container.WaitResponse("alarm" + alarm.Key, FrameSession.Timeout)).Elements("Item").ToDictionary(i => (string)i.Attribute("name"), i => (string)i.Attribute("value"));
                    Assert.Equal(alarm.Key, items["AlarmIndexCode"]);
                    Assert.Equal(alarm.Value, items["AlarmSeverityCode"]);
                    // The device value is fetched by passing the index as an int, and is compared
                    // as a long parsed from the expected text.
                    Assert.Equal(long.Parse(alarm.Value), frame.Session.Device.GetVariable("AlarmSeverityCode", new Dictionary<string, object> { { "AlarmIndexCode", int.Parse(alarm.Key) } }));
                }
            }
        }

        /// <summary>
        /// The device refuses setting an application flag whose bit its feature key lacks (access restricted, the flag
        /// unchanged) and API stays off; with the bit (8) set by the test the write is taken and API answers true.
        /// </summary>
        [Fact]
        public void TheDeviceSetsThePetroleumFlagOnlyWithItsFeatureKeyBit()
        {
            // Two passes, each on a fresh frame: first without the key bit, then with it.
            foreach (bool licensed in new[] { false, true })
            {
                using (var frame = OrionFrame.Elvabex(licensed ? "var.FeatureKeyCode=8" : "var.FeatureKeyCode=0"))
                {
                    frame.Start();
                    Assert.True(frame.Session.Connect());
                    var dtm = (ISGMDeviceDtm)frame.Session.Dtm;
                    // Reads the flag back from the device itself through a direct ReadRequest
                    // rather than through the session's cached values.
                    Func<string> read = () =>
                    {
                        ((IDtmSingleDeviceDataAccess)dtm).ReadRequest("flag", "<ItemSelectionList><ItemSelection name=\"PetroleumMeasurementFeature_Hart\" /></ItemSelectionList>");
                        return (string)XElement.Parse(frame.Session.Container.WaitResponse("flag", FrameSession.Timeout)).Element("Item").Attribute("value");
                    };
                    // Features under 1231 are initialized asynchronously after Connect. The test
                    // waits up to 10 seconds for them before writing, because the checks below
                    // depend on them.
                    Assert.True(SpinWait.SpinUntil(() => dtm.IsAllFeaturesInitialized(1231), 10000));
                    // An unlicensed write returns the status text "16" instead of "Good".
                    Assert.Equal(licensed ? "Good" : "16", frame.Write("PetroleumMeasurementFeature_Hart", "True")["PetroleumMeasurementFeature_Hart"]);
                    // The device's variable, the direct read and the API feature must all follow
                    // the same licensed value.
                    Assert.Equal(licensed, frame.Session.Device.GetVariable("PetroleumMeasurementFeature_Hart"));
                    Assert.Equal(licensed.ToString(), read());
                    Assert.Equal(licensed, dtm.IsFeatureEnabled(1231, "API"));
                }
            }
        }

        /// <summary>
        /// The calibration type feature is on only for calibration type 3: after the device reports 3, writing type 1
        /// turns it off.
        /// </summary>
        [Fact]
        public void TheCalibrationTypeFeatureIsOnOnlyForType3()
        {
            using (var frame = OrionFrame.Elvabex("var.CalibrationType=3"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                var dtm = (ISGMDeviceDtm)frame.Session.Dtm;
                // As above, the features are awaited before the first IsFeatureEnabled check.
                Assert.True(SpinWait.SpinUntil(() => dtm.IsAllFeaturesInitialized(1231), 10000));
                Assert.True(dtm.IsFeatureEnabled(1231, "IsCalTypeEnabled"));
                // The feature is checked right after the write, with no further wait, so the write
                // itself must update it.
                Assert.Equal("Good", frame.Write("CalibrationType", "1")["CalibrationType"]);
                Assert.False(dtm.IsFeatureEnabled(1231, "IsCalTypeEnabled"));
            }
        }

        [Fact]
        public void GdmRefusesAForkBoard()
        {
            // Each refusal test starts from one device setting the DTM does not serve and leaves
            // all checks to AssertRefused.
            using (var frame = OrionFrame.Gdm("var.OptionBoardCode=22"))
            {
                AssertRefused(frame);
            }
        }

        [Fact]
        public void ElvabexRefusesTheGasDensityType()
        {
            using (var frame = OrionFrame.Elvabex("var.GasMeasurementType=0"))
            {
                AssertRefused(frame);
            }
        }

        [Fact]
        public void HfvmRefusesAGasBoard()
        {
            using (var frame = OrionFrame.Hfvm("var.OptionBoardCode=21", "var.GasMeasurementType=2"))
            {
                AssertRefused(frame);
            }
        }

        [Fact]
        public void HfvmRefusesAForkTypeItDoesNotServe()
        {
            using (var frame = OrionFrame.Hfvm("var.ForkType=1"))
            {
                AssertRefused(frame);
            }
        }

        [Fact]
        public void AFailedUploadBlocksTheDownloadAgain()
        {
            using (var frame = OrionFrame.Hfvm())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Upload());

                frame.Session.Device.SetResponseCode(15, 64);
                Assert.False(frame.Session.Upload());
                frame.Session.Device.ClearResponseCode(15);

                // The earlier successful Upload no longer counts once a later one fails.
                Assert.False(frame.Session.Download());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("before the parameters have been uploaded"));
            }
        }

        [Fact]
        public void SavedDtmKeepsItsUploadFlagAndDataSet()
        {
            // A unique temp file per run. The finally block deletes it even when an assert fails.
            string bag = Path.Combine(Path.GetTempPath(), "Orion-" + Guid.NewGuid() + ".xml");
            try
            {
                using (var frame = OrionFrame.Gdm())
                {
                    frame.Start();
                    Assert.True(frame.Session.Connect());
                    Assert.True(frame.Session.Upload());
                    // The session is released before Save, and the bag is written while the frame
                    // still exists.
                    frame.Session.Release();
                    frame.Session.Save(bag);
                }

                // The new device starts with DampingValue 7, so it differs from the 2.5 held in
                // the saved data set.
                using (var frame = OrionFrame.Gdm("var.DampingValue=7"))
                {
                    // Starting from the bag restores the uploaded data set and its upload flag.
                    // Read therefore returns the saved 2.5 rather than the device's 7, and
                    // Download is allowed without a new Upload.
                    frame.Start(bag);
                    Assert.True(frame.Session.Connect());
                    Assert.Equal("2.5", frame.Session.Read("DampingValue")["DampingValue"]);
                    Assert.True(frame.Session.Download());
                    // Download pushes the saved value over the device's 7.
                    Assert.Equal(2.5f, frame.Session.Device.GetVariable("DampingValue"));
                }
            }
            finally
            {
                File.Delete(bag);
            }
        }

        /// <summary>
        /// A screen's entry that is no number, then corrected, as typed into the damping of a screen on its own
        /// controller (the SOLRELIO.Controls WidgetController): the corrected entry shows no error and the screen's save writes it.
        /// </summary>
        [Fact]
        public void ACorrectedEntryOfAScreenIsWritten()
        {
            using (var frame = OrionFrame.Elvabex())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                // The controller's code is compiled in its own method, once the frame's stand-ins are there.
                TypeAndCorrectTheDamping(frame);
                // Only the corrected 3.5 may reach the device.
                Assert.Equal(3.5f, frame.Session.Device.GetVariable("DampingValue"));
            }
        }

        /// <summary>
        /// A negative event debounce time (seconds) typed into the event notification screen has no device count: the
        /// screen's write leaves the device's count as it was instead of writing another (GDM: the mediator of
        /// SOLRELIO.DTMOrion, ELVABEX: its own).
        /// </summary>
        [Theory]
        [InlineData(OrionFrame.GdmProgId, "SOLRELIO.OrionGDMPackage")]
        [InlineData(OrionFrame.ElvabexProgId, "SOLRELIO.OrionELVABEXPackage")]
        public void ANegativeEventTimeIsNotWritten(string progId, string package)
        {
            // Both packages start from the same device count of 32000, so an unchanged count is
            // visible after the write.
            using (var frame = progId == OrionFrame.GdmProgId ? OrionFrame.Gdm("var.EventDebounceInterval=32000") : OrionFrame.Elvabex("var.EventDebounceInterval=32000"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                // The seconds are typed as text, as a user would type them.
                TypeTheDebounceTime(frame, package, "-1");
                // Convert.ToInt64 allows the comparison whatever numeric type the device stores
                // the count in.
                Assert.Equal(32000L, Convert.ToInt64(frame.Session.Device.GetVariable("EventDebounceInterval")));
            }
        }

        private static void TypeTheDebounceTime(OrionFrame frame, string package, string seconds)
        {
            // The device object that the screens work on is reached through the GenericDeviceDTM's
            // DtmBase.
            SOLRELIO.Network.IDevice device = ((SOLRELIO.DTM.GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;
            var configuration = new SOLRELIO.Common.DeviceConfiguration(device.TypeLoader, device.Logger);
            // The package's UIConfiguration.xml must load, or the widget and mediator lookups
            // below would have nothing to find.
            Assert.True(configuration.Load(package + "/UIConfiguration.xml"));
            var widget = configuration.GetWidgetDefinition("EventNotificationWidgetSet");
            // The controller is bound to the EventNotificationWidgetSet definition, so its
            // mediator can take part in the write.
            using (var controller = new SOLRELIO.UI.WidgetController(device) { Definition = widget })
            {
                // The mediator definition comes from the widget's Mediators element, and
                // registering it must yield a mediator.
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("EventNotificationMediator") as SOLRELIO.Common.WidgetMediatorDefinition));
                // The bindable item is created before SetUserValue, so the typed value has an item
                // to land on.
                controller.GetOrCreateBindableDataItem("EventDebounceInterval");
                controller.SetUserValue("EventDebounceInterval", seconds);
                // WriteHotItems writes the items holding user entries, passing them through the
                // registered mediator.
                controller.WriteHotItems();
            }
        }

        private static void TypeAndCorrectTheDamping(OrionFrame frame)
        {
            // This controller has no Definition and no mediator, so the entry goes through the
            // controller's own handling only.
            using (var controller = new SOLRELIO.UI.WidgetController(((SOLRELIO.DTM.GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device))
            {
                var damping = controller.GetOrCreateBindableDataItem("DampingValue");
                controller.SetUserValue("DampingValue", "abc");
                // The invalid "abc" is entered first, then replaced by "3.5" on the same item.
                controller.SetUserValue("DampingValue", "3.5");

                // The item's "UserValue" entry must be null after the corrected entry, and this is
                // checked before the write.
                Assert.Null(damping["UserValue"]);
                // WriteHotItems returns a status, which must be good.
                Assert.True(SOLRELIO.Common.StatusCode.IsGood(controller.WriteHotItems()));
            }
        }
    }
}
