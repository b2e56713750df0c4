using System.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// The outputs of the 5700 main screen: its mediators built by the type names of its configuration on the widget's
    /// controller, over the 5700 client device.
    /// </summary>
    public class OutputTests
    {
        static OutputTests()
        {
            WpfStandIns.Install();
        }

        /// <summary>
        /// Added damping of the mA outputs (DampingMediator): a variable code that offers damping (1, PV) shows the
        /// output's damping control, one that does not (2) hides it.
        /// </summary>
        [Fact]
        public void TheDampingControlIsHiddenForAVariableWithoutDamping()
        {
            DTMPackage package = ScreenConfigurationTests.Package();
            DTMContainer container = new DTMContainer();
            container.RegisterInstance<IDPIPackage>(package);
            ClientFDADevice device = new ClientFDADevice(container, null, ScreenConfigurationTests.Logger) { ResourceProvider = new ResourceProvider(ScreenConfigurationTests.Logger) };
            device.FDADeviceConfigurationPath = ScreenConfigurationTests.PackageName + "/FDADevice_V0.xml";
            device.InitializeDeviceConfiguration();
            WidgetDefinition widget = ScreenConfigurationTests.LoadUIConfiguration(package).GetWidgetDefinition("DTM5700Main");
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
        /// A control that only holds what the controller sets on it.
        /// </summary>
        private sealed class PlainControl : IControl
        {
            public ControlDefinition Definition { get; set; }
            public IWidgetController Controller { get; set; }
            public IDevice Device { get; set; }
            public bool Enabled { get; set; }
            public bool Visible { get; set; }
            public void Initialize() { }
            public void Close() { }
            public void Dispose() { }
        }
    }
}
