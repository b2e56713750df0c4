using System;
using System.Linq;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Orion.Tests
{
    /// <summary>
    /// The ELVABEX variable setup screen on the ELVABEX DTM's client device, online with the HART device stand-in: its
    /// widget's own controller (the SOLRELIO.Controls WidgetController) with the PVUnitUpdateMediators of its configuration and the
    /// items of its controls.
    /// </summary>
    public class VariableSetupTests : IDisposable
    {
        private static readonly string[] Ranges =
        {
            "PrimaryVariableAt4mA", "SecondaryVariableAt4mA", "PrimaryVariableAt20mA", "SecondaryVariableAt20mA", "PrimaryLowerSensorLimit",
            "SecondaryLowerSensorLimit", "PrimaryUpperSensorLimit", "SecondaryUpperSensorLimit", "PrimaryMinimumSpan", "SecondaryMinimumSpan"
        };

        // Made with the test class, so the frame's stand-ins are there before the test's code is compiled.
        private readonly OrionFrame _Frame = OrionFrame.Elvabex(Ranges.Select(r => "var." + r + "=100").ToArray());

        public void Dispose()
        {
            _Frame.Dispose();
        }

        /// <summary>
        /// Typing U.S. customary (0) into TemperatureUnitCode reaches PVUnitUpdateMediators, which reads the ten range
        /// values again from the device and shows them converted to Fahrenheit, to be written; the minimum spans are
        /// temperature differences and are only scaled.
        /// </summary>
        [Fact]
        public void ATemperatureUnitChangeReadsTheTenRangesAgainAndConvertsThem()
        {
            _Frame.Start();
            Assert.True(_Frame.Session.Connect());
            IDevice device = ((GenericDeviceDTM)_Frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;
            DeviceConfiguration configuration = new DeviceConfiguration(device.TypeLoader, new Logger(NLog.LogManager.GetLogger("Orion.Tests")));
            Assert.True(configuration.Load("SOLRELIO.OrionELVABEXPackage/UIConfiguration.xml"));
            WidgetDefinition widget = configuration.GetWidgetDefinition("VariableSetupWidgetSet");
            using (WidgetController controller = new WidgetController(device) { Definition = widget })
            {
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("PVUnitUpdateMediators") as WidgetMediatorDefinition));
                // As the control factory binds the widget's controls.
                foreach (ControlDefinition control in widget.GetElement("View").Children.Single().Children.OfType<ControlDefinition>().Where(c => !string.IsNullOrEmpty(c.DataItem)))
                    controller.GetOrCreateBindableDataItem(control.DataItem);

                controller.SetUserValue("TemperatureUnitCode", "0");

                Assert.True(SpinWait.SpinUntil(() => Ranges.All(r => controller.GetItem(r).IsHot), 10000));
                foreach (string range in Ranges)
                    Assert.Equal(range.EndsWith("MinimumSpan") ? 180.0 : 212.0, Convert.ToDouble(controller.GetValue(range)), 3);
            }
        }
    }
}
