using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The UI application's package: its device registry (of the device set) and the language files of
    /// the frame's language; the ActiveX helper's refusal of a call that names no function.
    /// </summary>
    public class UIApplicationTests
    {
        private static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("DtmUI.Tests"));

        [Fact]
        public void TheUIApplicationReadsThePackagesRegistryAndTheTextsOfTheFramesLanguage()
        {
            using (TestUIApplication application = new TestUIApplication(null, Log))
            {
                Assert.True(application.Initialize(null));
                DeviceDefinition device = application.DeviceRegistry.GetDeviceDefinition("5700");
                Assert.Equal("DtmUI.TestPackage/UIConfiguration.xml", device.UIDeviceDefinition.ConfigurationPath);

                application.LoadResourceProvider();
                Assert.Equal("Test DTM", application.ResourceProvider.GetString("res_ApplicationTitle"));

                application.OnLanguageChanged(0x0407);
                Assert.Equal("Dämpfung", application.ResourceProvider.GetString("res_ViewDamping"));

                // The package has no Japanese texts: the English ones are shown.
                application.OnLanguageChanged(0x0411);
                Assert.Equal("Damping", application.ResourceProvider.GetString("res_ViewDamping"));
            }
        }

        [Fact]
        public void ADeviceSetIsReadFromItsOwnRegistryWhenThePackageHasOne()
        {
            using (TestUIApplication application = new TestUIApplication(null, Log))
            {
                Assert.True(application.Initialize("5700V1"));
                Assert.Equal("SOLRELIO.DTM5700Package/FDADevice_V1.xml", application.DeviceRegistry.GetDeviceDefinition("5700").ClientDeviceDefinition.ConfigurationPath);

                Assert.True(application.Initialize("5700V2"));
                Assert.Equal("SOLRELIO.DTM5700Package/FDADevice_V0.xml", application.DeviceRegistry.GetDeviceDefinition("5700").ClientDeviceDefinition.ConfigurationPath);
            }
        }

        [Fact]
        public void ACallThatNamesNoFunctionIsRefusedAndBuildsNothing()
        {
            using (TestUIApplication application = new TestUIApplication(null, Log))
            {
                Assert.False(new DTMActiveXHelper("invoke-1", application, Log).Init("<FDT><FunctionCall /></FDT>", new object()));
                Assert.Equal(0, application.FunctionID);
                Assert.Null(application.Device);
            }
        }
    }
}
