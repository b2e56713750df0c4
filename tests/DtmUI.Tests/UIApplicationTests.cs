using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.DTM5700;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The ActiveX helper refuses a call of the frame that names no function, before the 5700's UI application
    /// builds anything; without a DTM object the application builds no device and reports the build failed.
    /// </summary>
    public class UIApplicationTests
    {
        [Fact]
        public void ACallThatNamesNoFunctionIsRefusedAndBuildsNothing()
        {
            using (DTM5700UIApplication application = new DTM5700UIApplication(null, UIDeviceTests.Log, "invoke-1", new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", string.Empty, System.AppDomain.CurrentDomain.BaseDirectory)))
            {
                Assert.False(new DTMActiveXHelper("invoke-1", application, UIDeviceTests.Log).Init("<FDT><FunctionCall /></FDT>", new object()));
                Assert.Equal(0, application.FunctionID);
                Assert.Null(application.Device);
            }
        }

        [Fact]
        public void WithoutADtmObjectNoDeviceIsBuiltAndTheBuildFails()
        {
            using (DTM5700UIApplication application = new DTM5700UIApplication(null, UIDeviceTests.Log, "invoke-1", new AssemblyPackageInformation("SOLRELIO.DTM5700Package", "1.0.0.0", string.Empty, System.AppDomain.CurrentDomain.BaseDirectory)))
            {
                Assert.False(application.BuildDevice());
                Assert.Null(application.Device);
            }
        }
    }
}
