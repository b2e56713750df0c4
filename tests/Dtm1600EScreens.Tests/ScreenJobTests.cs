using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM1600RALTEVIO;
using SOLRELIO.EthernetIP;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Shared;
using Xunit;

namespace Dtm1600EScreens.Tests
{
    /// <summary>
    /// Jobs of the 1600E screens followed as far as they run without WPF: the classes of the screens built by the type
    /// names of their configuration, as the widget controller and the feature manager build them, on the 1600E client
    /// device whose EtherNet/IP data source reaches the CIP device stand-in.
    /// </summary>
    public class ScreenJobTests : IDisposable
    {
        private readonly ScreenDevice _Device = new ScreenDevice();

        static ScreenJobTests()
        {
            WpfStandIns.Install();
        }

        public void Dispose()
        {
            _Device.Dispose();
        }

        /// <summary>
        /// Runs the operation of that name of the main widget as WidgetController.ExecuteOperation does: its type loaded
        /// by name, built with (controller, NLog logger), given the device, its name and definition, then executed.
        /// </summary>
        private bool ExecuteOperation(string name)
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            OperationDefinition definition = configuration.GetWidgetDefinition("DTM1600EMain").GetElement("Operations").GetElement(name) as OperationDefinition;
            Type type = _Device.TypeLoader.LoadType(definition.Type);
            ConstructorInfo constructor = type.GetConstructors().Single(c => c.GetParameters().Last().ParameterType == typeof(NLog.Logger));
            OperationBase operation = (OperationBase)constructor.Invoke(new object[] { null, NLog.LogManager.GetLogger(type.Name) });
            operation.Device = _Device.ClientDevice;
            operation.Name = definition.Name;
            operation.OperationDefinition = definition;
            IOperation asOperation = operation as IOperation;
            return asOperation != null ? asOperation.Execute() : (bool)type.GetMethod("Execute", Type.EmptyTypes).Invoke(operation, null);
        }

        /// <summary>
        /// The main screen as the control factory builds it: WidgetControl by its type, on the screens' device.
        /// </summary>
        private IControl MainScreen()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            IControl main = (IControl)Activator.CreateInstance(typeof(WidgetControl));
            main.Definition = configuration.GetWidgetDefinition("DTM1600EMain");
            main.Device = _Device.ClientDevice;
            main.Initialize();
            return main;
        }

        private static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10))
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Device printer: the abort-print operation of the configuration writes true to the device's AbortPrint.
        /// </summary>
        [Fact]
        public void TheAbortPrintOperationWritesTheDevice()
        {
            Assert.Equal(0, _Device.Registers("AbortPrint", 1)[0]);

            Assert.True(ExecuteOperation("AbortPrintOperation"));

            Assert.Equal(1, _Device.Registers("AbortPrint", 1)[0]);
        }

        /// <summary>
        /// Feature licensing: the licence codes are read only (a write of one is refused, the item and the write, and
        /// leaves the device's code); a licence feature of the screens answers from the device's licence codes, each
        /// licence by its own bit (the permanent code here holds only the channel B bit); a licence no feature of the
        /// screens answers stays off.
        /// </summary>
        [Fact]
        public void ALicenceIsOnlyGrantedByItsBitInTheDevicesLicenceCode()
        {
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            ItemValueCollection licence = new ItemValueCollection { new ItemValue("FeatureKeyCodeLicense", 0xFFFFFFFFu) };
            Assert.False(StatusCode.IsGood(_Device.ClientDevice.Write(new OperationContext(), licence, out results, out diagnostics)));
            Assert.False(StatusCode.IsGood(results["FeatureKeyCodeLicense"].StatusCode));
            Assert.Equal(new ushort[] { 0, 0 }, _Device.Registers("FeatureKeyCodeLicense", 2));
            _Device.SetRegisters("FeatureKeyCodePermanentLicense", 0x0002, 0x0000);

            _Device.ClientDevice.InitializeFeatures();

            Assert.True(Eventually(() => _Device.ClientDevice.IsFeatureEnabled("IsChannelBLicensed")));
            Assert.False(_Device.ClientDevice.IsFeatureEnabled("IsCMFeatureLicensed"));
            Assert.False(_Device.ClientDevice.IsFeatureEnabled("IsChannelCLicensed"));
        }

        /// <summary>
        /// Damping (a control of the main widget binds the item as a data item of the client device): 2.5 s is written
        /// to the device as a float and read back.
        /// </summary>
        [Fact]
        public void ADampingOf2Point5SecondsIsWrittenAndReadBack()
        {
            Assert.IsType<DataItem>(_Device.ClientDevice.CreateBindableDataItem("AddedDampingOnPrimaryMaOutput"));

            Assert.True(StatusCode.IsGood(_Device.ClientDevice.Write("AddedDampingOnPrimaryMaOutput", 2.5f)));

            Assert.NotEqual(new ushort[] { 0, 0 }, _Device.Registers("AddedDampingOnPrimaryMaOutput", 2));
            Assert.Equal(2.5f, _Device.ClientDevice.ReadValue<float>("AddedDampingOnPrimaryMaOutput"));
        }

        /// <summary>
        /// The wizards' device items: factory restore writes RestoreFactoryConfiguration (its Yes/No choice is an item of
        /// the page, not of the device), AOC calibration reads start_aoc.
        /// </summary>
        [Fact]
        public void TheFactoryRestoreAndAocCalibrationItemsReachTheDevice()
        {
            Assert.False(_Device.ClientDevice.CreateBindableDataItem("Yes").IsDeviceItem);

            Assert.True(StatusCode.IsGood(_Device.ClientDevice.Write("RestoreFactoryConfiguration", true)));
            _Device.SetRegisters("start_aoc", 1);

            Assert.Equal(1, _Device.Registers("RestoreFactoryConfiguration", 1)[0]);
            Assert.Equal(1, _Device.ClientDevice.ReadValue<int>("start_aoc"));
        }

        /// <summary>
        /// Display password (EtherNet/IP command of the screens): the one setting is written and read as the device's two
        /// password flags, the menu password taking priority.
        /// </summary>
        [Fact]
        public void TheDisplayPasswordSettingIsWrittenAndReadAsTheTwoPasswordFlags()
        {
            Assert.True(StatusCode.IsGood(_Device.ClientDevice.Write("OfflineDisplayMenuPassword", (ushort)1)));
            Assert.Equal(1, _Device.Registers("EnableDisplayOfflinePassword", 1)[0]);
            Assert.Equal(0, _Device.Registers("EnableOfflineMenuPassword", 1)[0]);

            _Device.SetRegisters("EnableOfflineMenuPassword", 1);
            Assert.Equal(2, _Device.ClientDevice.ReadValue<int>("OfflineDisplayMenuPassword"));
        }

        /// <summary>
        /// Assemblies: the slot mediator of the assembly widget (built by its type name from the widget's mediators) names
        /// the command whose register is the slot's number; a switch (Bool) at that register names none.
        /// </summary>
        [Fact]
        public void AnAssemblySlotNamesTheCommandAtItsRegister()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            WidgetDefinition widget = configuration.GetWidgetDefinition("ConfigurationSlot1WidgetSet").GetElement("View").Children.Single()
                .GetElement("ConfigurationSlot1Widget") as WidgetDefinition;
            WidgetMediatorDefinition definition = widget.GetElement("Mediators").GetElement("ConfigurationSlotMediator") as WidgetMediatorDefinition;
            Type type = _Device.TypeLoader.LoadType(definition.Type);
            ConfigurationSlotMediator mediator = (ConfigurationSlotMediator)Activator.CreateInstance(type, definition.Name, null, widget, NLog.LogManager.GetLogger(type.Name));
            // As InitializeSubscription does with the widget's device.
            mediator._ModbusConfiguration = new EthernetIPConfiguration("1600EthernetV0.xml", _Device.TypeLoader, NLog.LogManager.GetLogger(type.Name));

            Assert.Equal("ConfigFileType", mediator.GetDataItemDefinitionAddress(ScreenDevice.RegisterOf("ConfigFileType")).Name);
            Assert.Null(mediator.GetDataItemDefinitionAddress(ScreenDevice.RegisterOf("AbortPrint")));
        }

        /// <summary>
        /// Gas linearization save, on the widget's own controller with the mediator its configuration puts there: the
        /// mediators see every hot item; a save of a correction alone (a screen item) reaches GasLinearizationMediator,
        /// which writes PointLinearizationCorr1 itself, and the controller sends nothing, the item no longer hot; an
        /// asynchronous write of a correction and a device item sends the device item only.
        /// </summary>
        [Fact]
        public void AHotItemWriteReachesTheMediatorsAndSendsOnlyDeviceItems()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            WidgetDefinition widget = configuration.GetWidgetDefinition("GasLinearizationWidgetSet");
            WriteRecorder recorder = new WriteRecorder();
            using (WidgetController controller = new WidgetController(_Device.ClientDevice) { Definition = widget })
            {
                WidgetMediatorBase mediator = (WidgetMediatorBase)controller.RegisterMediator(widget.GetElement("Mediators").GetElement("GasLinearizationMediator") as WidgetMediatorDefinition);
                controller.RegisterMediator(recorder);
                // As the control factory binds the widget's controls and Subscribe starts the mediators.
                foreach (ControlDefinition control in widget.GetElement("View").Children.Single().Children.OfType<ControlDefinition>().Where(c => !string.IsNullOrEmpty(c.DataItem)))
                    controller.GetOrCreateBindableDataItem(control.DataItem);
                mediator.InitializeSubscription();

                controller.SetUserValue("Error1", "5");
                Assert.True(StatusCode.IsGood(controller.WriteHotItems()));

                Assert.Equal(new[] { "Error1" }, recorder.Seen);
                Assert.Empty(recorder.Sent);
                Assert.Equal(-0.05f, _Device.ClientDevice.ReadValue<float>("PointLinearizationCorr1"), 5);
                Assert.False(controller.IsDirty);

                controller.SetUserValue("Error2", "10");
                controller.SetUserValue("PointLinearizationCorr3", 0.02f);
                ManualResetEvent written = new ManualResetEvent(false);
                WriteResponse response = null;
                controller.WriteHotItemsAsync(0, r => { response = r; written.Set(); });

                Assert.True(written.WaitOne(10000));
                Assert.True(StatusCode.IsGood(response.Status));
                Assert.Equal(new[] { "Error2", "PointLinearizationCorr3" }, recorder.Seen.OrderBy(n => n));
                Assert.Equal(new[] { "PointLinearizationCorr3" }, recorder.Sent);
                Assert.Equal(-0.1f, _Device.ClientDevice.ReadValue<float>("PointLinearizationCorr2"), 5);
                Assert.Equal(0.02f, _Device.ClientDevice.ReadValue<float>("PointLinearizationCorr3"), 5);
            }
        }

        /// <summary>
        /// The main screen and the display variables widget its layout nests, as the control factory builds them (the
        /// nested widget in the main widget's control list, each with its own controller; WidgetControl by its type and
        /// through the interfaces the hosts use): an edit on the nested widget is a change of the main screen (its close
        /// asks), and the main screen's save writes it to the device and leaves nothing changed, a screen item typed there
        /// too (else the prompt comes back).
        /// </summary>
        [Fact]
        public void AnEditOnANestedWidgetIsTheMainScreensChangeAndItsSaveWritesIt()
        {
            IControl main = MainScreen();
            WidgetDefinition definition = (WidgetDefinition)main.Definition;
            IControl nested = (IControl)Activator.CreateInstance(typeof(WidgetControl));
            nested.Definition = definition.GetElement("View").Children.Single().GetElement("DisplayvariablesWidget") as WidgetDefinition;
            nested.Device = _Device.ClientDevice;
            ((IContainerControl)main).ControlList.Add(nested);
            nested.Initialize();
            nested.Controller.GetOrCreateBindableDataItem("DisplayProcessVariable1");

            nested.Controller.SetUserValue("DisplayProcessVariable1", "Density");
            nested.Controller.GetOrCreateBindableDataItem("Error1");
            nested.Controller.SetUserValue("Error1", "5");

            Assert.True(((IWidget)main).IsDirty);
            ((IWidget)main).Save();
            Assert.Equal(3, _Device.Registers("DisplayProcessVariable1", 1)[0]);
            Assert.False(((IWidget)main).IsDirty);
        }

        /// <summary>
        /// Real-time clock of the main screen, on its own controller with the clock's mediator its configuration puts
        /// there and the clock's controls bound: a date and time typed into last_clock_date and last_clock_time are saved
        /// as one RTCDate write (seconds since 1970); the next read shows the device's date through the client
        /// configuration's date formatter and leaves nothing changed.
        /// </summary>
        [Fact]
        public void ATypedClockDateAndTimeAreWrittenAsRTCDateAndShownBack()
        {
            IControl main = MainScreen();
            WidgetDefinition definition = (WidgetDefinition)main.Definition;
            WidgetController controller = (WidgetController)main.Controller;
            string[] clock = { "RTCDate", "TimeZone", "current_date", "current_time", "last_clock_date", "last_clock_time" };
            foreach (ControlDefinition control in definition.GetElement("View").Children.Single().Children.OfType<ControlDefinition>().Where(c => clock.Contains(c.DataItem)))
                controller.GetOrCreateBindableDataItem(control.DataItem);
            controller.RegisterMediator(definition.GetElement("Mediators").GetElement("RealTimeClockMediator") as WidgetMediatorDefinition);
            controller.RefreshSync();

            controller.SetUserValue("last_clock_date", "2026-12-14");
            controller.SetUserValue("last_clock_time", "12:30:00");
            ((IWidget)main).Save();
            Assert.Equal(1797251400u, _Device.ClientDevice.ReadValue<uint>("RTCDate"));

            controller.RefreshSync();
            DataItem date = controller.GetItem("last_clock_date");
            Assert.Equal("2026-12-14", _Device.ClientDevice.GetFormatter(date.Definition.Formatter).Format(date.Value, date.Definition.FormatString));
            Assert.IsType<DateTime>(date.Value);
            Assert.False(((IWidget)main).IsDirty);

            controller.SetUserValue("last_clock_date", "2026-12-15");
            ((IWidget)main).Save();
            Assert.Equal(1797337800u, _Device.ClientDevice.ReadValue<uint>("RTCDate"));
        }

        /// <summary>
        /// A mediator that keeps the names a write showed it before and sent after.
        /// </summary>
        private sealed class WriteRecorder : WidgetMediatorBase
        {
            public string[] Seen, Sent;

            public WriteRecorder() : base("WriteRecorder", null, null, ScreenDevice.Log)
            {
            }

            public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
            {
                Seen = eventArgs.ItemValueCollection.Select(v => v.Name).ToArray();
            }

            public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
            {
                Sent = eventArgs.ItemResultCollection.Select(r => r.Name).ToArray();
            }
        }

        /// <summary>
        /// Unit conversion of the screens: an offset unit (Kelvin) goes to the native unit by adding its bias and back by
        /// taking it off; the API gravity formula keeps its pole and its 9999 clamp; a code without a conversion passes.
        /// </summary>
        [Fact]
        public void UnitConversionsFollowTheirTableMethod()
        {
            Assert.Equal(26.85, MmiUtility.ConvertToCommon(UnitConversionType.FROM_COMMON_TO_NATIVE, 35, 300, "TemperatureConversion"), 3);
            Assert.Equal(300, MmiUtility.ConvertToCommon(UnitConversionType.User, 35, 26.85, "TemperatureConversion"), 3);
            Assert.Equal(0.0, MmiUtility.ConvertToCommon(UnitConversionType.FROM_COMMON_TO_NATIVE, 104, -131.5, "DensityConversion"));
            Assert.Equal(9999, MmiUtility.ConvertToCommon(UnitConversionType.User, 104, 0.001, "DensityConversion"));
            Assert.Equal(42.0, MmiUtility.ConvertToCommon(UnitConversionType.User, 100, 42.0, "DensityConversion"));
            Assert.Equal(212.0, MmiUtility.ConvertToUnit("TemperatureUnitCode1", 100, (int)Unit_Code.TU_CELSIUS), 3);
        }

        /// <summary>
        /// Totalizers: the start button of totalizer 1 runs its operation on its widget's controller (as a button event
        /// does), which writes true to StartStopTotalizer1 and reports the good write.
        /// </summary>
        [Fact]
        public void StartingATotalizerWritesItAndReportsTheGoodWrite()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            using (WidgetController controller = new WidgetController(_Device.ClientDevice) { Definition = configuration.GetWidgetDefinition("Totalizer1_7Widget") })
            {
                Assert.True(controller.ExecuteOperation("StartTotalizer1Operation"));
                Assert.Equal(1, _Device.Registers("StartStopTotalizer1", 1)[0]);
            }
        }

        /// <summary>
        /// "Unfix" of the mA output 3 and frequency output 1 fix screens, run by their widget's controller as a button's
        /// event runs it: the fixed output is released, its fixed mode written false.
        /// </summary>
        [Fact]
        public void UnfixReleasesTheFixedMAOutput3AndFrequencyOutput1()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            WidgetDefinition mA3 = configuration.GetWidgetDefinition("mAOutput3LoopTestWidgetSet").GetElement("View").Children.Single().GetElement("mAOutput3LoopTestWidget") as WidgetDefinition;
            Action<WidgetDefinition, string, string> unfix = (widget, operation, mode) =>
            {
                _Device.SetRegisters(mode, 1);
                using (WidgetController controller = new WidgetController(_Device.ClientDevice) { Definition = widget })
                {
                    controller.ExecuteOperation(operation);

                    Assert.True(Eventually(() => _Device.Registers(mode, 1)[0] == 0), operation + " left " + mode + " set");
                }
            };
            unfix(mA3, "UnFixmA3Operation", "TertiaryMAO3FixedMode");
            unfix(configuration.GetWidgetDefinition("FixFrequencyOutput1WidgetSet"), "UnFixFO1Operation", "FixFrequencyOutput");
        }

        /// <summary>
        /// Closing the mA output 3 and frequency output 1 fix screens (their controller's BeforeCloseWidget, as the widget
        /// control calls it) releases the fixed output, as their unfix buttons do: its fixed mode is written false.
        /// </summary>
        [Fact]
        public void ClosingTheFixScreensReleasesTheOutput()
        {
            DeviceConfiguration configuration = new DeviceConfiguration(_Device.TypeLoader, ScreenDevice.Log);
            Assert.True(configuration.Load(_Device.Package.GetFileAbsoultePath("DTM1600EUI.xml")));
            WidgetDefinition mA3 = configuration.GetWidgetDefinition("mAOutput3LoopTestWidgetSet").GetElement("View").Children.Single().GetElement("mAOutput3LoopTestWidget") as WidgetDefinition;
            Action<WidgetDefinition, string> close = (widget, mode) =>
            {
                _Device.SetRegisters(mode, 1);
                using (WidgetController controller = new WidgetController(_Device.ClientDevice) { Definition = widget })
                {
                    controller.Initialize();
                    controller.BeforeCloseWidget();

                    Assert.True(Eventually(() => _Device.Registers(mode, 1)[0] == 0), "closing left " + mode + " set");
                }
            };
            close(mA3, "TertiaryMAO3FixedMode");
            close(configuration.GetWidgetDefinition("FixFrequencyOutput1WidgetSet"), "FixFrequencyOutput");
        }

        /// <summary>
        /// Ethernet port page: with the address display checked the manual address fields and the DHCP switch are locked,
        /// as the port and EtherNet settings mediators lock them; unchecked, all of them are open again.
        /// </summary>
        [Fact]
        public void TheAddressDisplayLocksTheDhcpSwitchWithTheManualAddress()
        {
            using (WidgetController controller = new WidgetController(_Device.ClientDevice))
            {
                foreach (string name in new[] { "EnableAutoNegotiate", "EnableAutoNegotiate1", "IPaddressDisplay", "ObtainIPDHCP", "Ipaddress11" })
                    controller.GetOrCreateBindableDataItem(name).Value = (ushort)0;
                EthernetPort page = new EthernetPort(NLog.LogManager.GetLogger("EthernetPort")) { Controller = controller };

                controller.GetItem("IPaddressDisplay").Checked = true;
                page.EnableDisableValue();
                Assert.False(controller.GetItem("ObtainIPDHCP").Enabled);
                Assert.False(controller.GetItem("Ipaddress11").Enabled);

                controller.GetItem("IPaddressDisplay").Checked = false;
                page.EnableDisableValue();
                Assert.True(controller.GetItem("ObtainIPDHCP").Enabled);
                Assert.True(controller.GetItem("Ipaddress11").Enabled);
            }
        }
    }
}
