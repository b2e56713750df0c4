using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Core;
using SOLRELIO.Util;
using System;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// The licence features of the Orion screens (API, ED, CustodyTransfer) as the DTM's client device answers them:
    /// built by FeatureManager from the featureSection of the DTM's client configuration, they answer from the
    /// feature key the device holds, so a key without the bit keeps the licensed screens closed.
    /// </summary>
    public class LicenceKeyTests
    {
        private static FeatureManager Features(uint featureKey)
        {
            DTMPackage package = new DTMPackage(new AssemblyPackageInformation("SOLRELIO.OrionHFVMPackage", "1.0.0.0", string.Empty, AppDomain.CurrentDomain.BaseDirectory), UIConfigurationTests.Log);
            RecordingDevice device = new RecordingDevice { TypeLoader = new TypeLoader(package, UIConfigurationTests.Log) };
            device.FDAConfiguration = new FDADeviceConfiguration(device.TypeLoader, UIConfigurationTests.Log);
            Assert.True(device.FDAConfiguration.Load("SOLRELIO.OrionHFVMPackage/FDADevice_V0.xml"));
            device.Values["FeatureKeyCode"] = featureKey;
            FeatureManager features = new FeatureManager(device.Device, UIConfigurationTests.Log);
            features.InitializeFeatures();
            return features;
        }

        [Fact]
        public void AFeatureKeyWithoutTheApiBitLeavesApiUnlicensedAndOneWithItLicensesIt()
        {
            FeatureManager custodyOnly = Features(1);
            Assert.True(custodyOnly.IsFeatureEnabled("CustodyTransfer"));
            Assert.False(custodyOnly.IsFeatureEnabled("API"));
            Assert.False(custodyOnly.IsFeatureEnabled("ED"));

            Assert.True(Features(8).IsFeatureEnabled("API"));
        }
    }
}
