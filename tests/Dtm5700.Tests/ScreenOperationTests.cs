using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Dtm5700.Tests
{
    /// <summary>
    /// Operations of the 5700 screens on the DTM's client device, online with the HART device stand-in: run by their
    /// widget's own controller (the SOLRELIO.Controls WidgetController) as a button of the screen runs them.
    /// </summary>
    public class ScreenOperationTests
    {
        static ScreenOperationTests()
        {
            Shared.WpfStandIns.Install();
        }

        /// <summary>
        /// Inventories: the stop button of inventory 1 triggers the device's separate stop item, Inventory1Stop.
        /// </summary>
        [Fact]
        public void StoppingAnInventoryTriggersItsStopItem()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                IDevice device = ((GenericDeviceDTM)frame.Session.Dtm).DtmBase.SOLRELIOApp.Device;
                DeviceConfiguration configuration = new DeviceConfiguration(device.TypeLoader, new Logger(NLog.LogManager.GetLogger("Dtm5700.Tests")));
                Assert.True(configuration.Load("SOLRELIO.DTM5700Package/UI5700.xml"));
                using (WidgetController controller = new WidgetController(device) { Definition = configuration.GetWidgetDefinition("Inventory1_7Widget") })
                {
                    Assert.True(controller.ExecuteOperation("StopInventory1Operation"));
                }

                Assert.Equal(true, frame.Session.Device.GetVariable("Inventory1Stop"));
            }
        }
    }
}
