using System;
using System.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.HART;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// Jobs of the 5700 screens followed as far as they run without WPF: a widget's mediators built by the type names of
    /// its configuration on the widget's controller, as the control factory builds it, over the 5700 client device.
    /// </summary>
    public class ScreenJobTests
    {
        static ScreenJobTests()
        {
            WpfStandIns.Install();
        }

        /// <summary>
        /// Gas standard volume: once the user turns the switch off, an edit of another item of the widget (the flow
        /// cutoff) leaves the density, cutoff and unit items disabled (GSVMediator).
        /// </summary>
        [Fact]
        public void AnEditWhileGasStandardVolumeIsOffLeavesItsItemsDisabled()
        {
            ClientFDADevice device = ScreenConfigurationTests.ClientDevice(null);
            DeviceConfiguration configuration = ScreenConfigurationTests.LoadUIConfiguration(ScreenConfigurationTests.Package());
            WidgetDefinition widget = configuration.GetWidgetDefinition("GSVRefVolumeFlowRateWidgetSet");
            string[] items = { "GSVDensityForCalculation", "GSVFlowCutOff", "GSVFlowRateUnitCode", "DensityUnitCode" };

            using (WidgetController controller = new WidgetController(device) { Definition = widget })
            {
                foreach (ControlDefinition control in widget.GetElement("View").Children.Single().Children.OfType<ControlDefinition>())
                    controller.GetOrCreateBindableDataItem(control.DataItem);
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("GSVMediator") as WidgetMediatorDefinition));
                controller.SetUserValue("EnableGasStdVolCalcs", false);

                controller.SetUserValue("GSVFlowCutOff", "0.5");

                Assert.All(items, name => Assert.False(controller.GetItem(name).Enabled, name));
            }
        }

        /// <summary>
        /// Added damping of the mA outputs (DampingMediator): a variable code that offers damping (1, PV) shows the
        /// output's damping control, one that does not (2) hides it.
        /// </summary>
        [Fact]
        public void TheDampingControlIsHiddenForAVariableWithoutDamping()
        {
            ClientFDADevice device = ScreenConfigurationTests.ClientDevice(null);
            WidgetDefinition widget = ScreenConfigurationTests.LoadUIConfiguration(ScreenConfigurationTests.Package()).GetWidgetDefinition("DTM5700Main");
            PlainControl damping = new PlainControl { Definition = widget.GetElement("View").Children.Single().Children.OfType<ControlDefinition>().First(c => c.Name == "AddedDampingOnPrimaryMaOutput") };

            using (WidgetController controller = new WidgetController(device) { Definition = widget })
            {
                controller.AddControl(damping);
                controller.GetOrCreateBindableDataItem("PrimaryMAOVariableCode");
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("DampingMediator") as WidgetMediatorDefinition));

                controller.SetUserValue("PrimaryMAOVariableCode", 1);
                Assert.True(damping.Visible);
                controller.SetUserValue("PrimaryMAOVariableCode", 2);
                Assert.False(damping.Visible);
            }
        }

        /// <summary>
        /// Direction of the mA outputs (MAODirectionMediator, the controls in its shared group shown): a variable without a
        /// direction on the primary output (3, loop current) hides the primary direction only, the secondary output's (0)
        /// and the group stay shown.
        /// </summary>
        [Fact]
        public void APrimaryVariableWithoutDirectionLeavesTheSecondaryDirectionShown()
        {
            ClientFDADevice device = ScreenConfigurationTests.ClientDevice(null);
            WidgetDefinition widget = ScreenConfigurationTests.LoadUIConfiguration(ScreenConfigurationTests.Package()).GetWidgetDefinition("DTM5700Main");
            ControlDefinition groupDefinition = widget.GetElement("View").Children.Single().Children.OfType<ControlDefinition>().First(c => c.Name == "MAODirectionGroup");
            Func<string, PlainControl> control = name => new PlainControl { Definition = new[] { groupDefinition }.Concat(groupDefinition.Children.OfType<ControlDefinition>()).First(c => c.Name == name), Visible = true };
            PlainControl group = control("MAODirectionGroup"), primary = control("PrimaryMAODirection"), secondary = control("SecondaryMAODirection");

            using (WidgetController controller = new WidgetController(device) { Definition = widget })
            {
                foreach (PlainControl each in new[] { group, primary, secondary })
                    controller.AddControl(each);
                controller.GetOrCreateBindableDataItem("PrimaryMAOVariableCode");
                controller.GetOrCreateBindableDataItem("SecondaryVariableCodeHART");
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("MAODirectionMediator") as WidgetMediatorDefinition));

                controller.SetUserValue("SecondaryVariableCodeHART", 0);
                controller.SetUserValue("PrimaryMAOVariableCode", 3);
                Assert.True(group.Visible);
                Assert.True(secondary.Visible);
                Assert.False(primary.Visible);
            }
        }

        /// <summary>
        /// Event notification (HART7EventNotifyControl, read as on while any of the low four bits of EventStatus is set):
        /// switching it off with bits 1 and 2 also set reads back off, and the high bits stay as they were.
        /// </summary>
        [Fact]
        public void EventNotificationSwitchedOffReadsBackOff()
        {
            EventStatusSource source = new EventStatusSource { EventStatus = 0x27 };
            HartConfiguration configuration = new HartConfiguration(null, null, ScreenConfigurationTests.Logger);
            HartSerialChannel channel = new HartSerialChannel(ScreenConfigurationTests.Logger);
            HartCommandDefinition definition = new HartCommandDefinition { FrameType = "Long", Number = "0" };
            ItemResult result;
            DiagnosticInfo info;
            ItemValueResultCollection values;
            DiagnosticInfoCollection infos;

            new SOLRELIO.DTM5700BL.HART7EventNotifyWriteCommand(source, definition, configuration, channel, ScreenConfigurationTests.Logger)
                .Write(new OperationContext(), new ItemValue("HART7EventNotifyControl", 0), out result, out info);
            new SOLRELIO.DTM5700BL.HART7EventNotifyReadCommand(source, definition, configuration, channel, ScreenConfigurationTests.Logger)
                .Read(new OperationContext(), new ItemCollection { new Item("HART7EventNotifyControl") }, out values, out infos);

            Assert.Equal(0, Convert.ToInt32(values["HART7EventNotifyControl"].Value));
            Assert.Equal(0x20, source.EventStatus);
        }

        /// <summary>
        /// A HART data source holding only the EventStatus byte.
        /// </summary>
        private sealed class EventStatusSource : HartDataSource
        {
            public int EventStatus;

            public EventStatusSource() : base(ScreenConfigurationTests.Logger)
            {
            }

            public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
            {
                values = new ItemValueResultCollection { new ItemValueResult { Name = "EventStatus", Value = (byte)EventStatus } };
                diagnosticInfo = null;
                return StatusCode.Good;
            }

            public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
            {
                EventStatus = Convert.ToInt32(itemsToWrite[0].Value);
                results = new ItemResultCollection();
                diagnosticInfo = null;
                return StatusCode.Good;
            }
        }
    }
}
