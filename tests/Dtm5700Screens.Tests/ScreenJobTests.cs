using System;
using System.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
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
            DTMPackage package = ScreenConfigurationTests.Package();
            DTMContainer container = new DTMContainer();
            container.RegisterInstance<IDPIPackage>(package);
            ClientFDADevice device = new ClientFDADevice(container, null, ScreenConfigurationTests.Logger) { ResourceProvider = new ResourceProvider(ScreenConfigurationTests.Logger) };
            device.FDADeviceConfigurationPath = ScreenConfigurationTests.PackageName + "/FDADevice_V0.xml";
            device.InitializeDeviceConfiguration();
            DeviceConfiguration configuration = ScreenConfigurationTests.LoadUIConfiguration(package);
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
    }
}
