using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.DTM5700;
using StandIns.FdtFrame;
using Xunit;

namespace Dtm5700.Tests
{
    public class Device5700ConfigDTMTests
    {
        [Fact]
        public void SavedDtmLoadsWithItsUploadFlag()
        {
            string bag = Path.Combine(Path.GetTempPath(), "Dtm5700-" + Guid.NewGuid() + ".xml");
            try
            {
                using (var frame = new Dtm5700Frame())
                {
                    frame.Start();
                    Assert.True(frame.Session.Connect());
                    Assert.True(frame.Session.Upload());
                    frame.Session.Release();
                    frame.Session.Save(bag);
                }

                using (var frame = new Dtm5700Frame("var.DampingValue=7"))
                {
                    frame.Start(bag);
                    Assert.True(frame.Session.Connect());
                    Assert.Equal("2.5", frame.Session.Read("DampingValue")["DampingValue"]);
                    Assert.True(frame.Session.Download());
                    Assert.Equal(2.5f, frame.Session.Device.GetVariable("DampingValue"));
                }
            }
            finally
            {
                File.Delete(bag);
            }
        }

        [Fact]
        public void A5700AboveRevision13GoesOnlineWithTheV1Configuration()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Container.Online);
                Assert.Contains("MeterFactor", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void A5700OfRevision13KeepsTheV0Configuration()
        {
            using (var frame = new Dtm5700Frame("softwareRevision=13"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.DoesNotContain("MeterFactor", frame.Session.GetItemList());
            }
        }

        [Fact]
        public void AnotherDeviceTypeIsRefusedWithItsMessage()
        {
            using (var frame = new Dtm5700Frame("deviceTypeCode=0x01"))
            {
                frame.Start();
                Assert.False(frame.Session.Connect());
                Assert.False(frame.Session.Container.Online);
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("device type 1") && m.Contains("not supported"));
            }
        }

        [Fact]
        public void ARevisionAboveTheRangeGoesOnlineWithAWarning()
        {
            using (var frame = new Dtm5700Frame("softwareRevision=21"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("revision 21 is newer"));
            }
        }

        [Fact]
        public void UploadedItemsAreReadAndAWriteReachesTheDevice()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.True(frame.Session.Upload());
                Assert.Equal("2.5", frame.Session.Read("DampingValue")["DampingValue"]);

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("DampingValue", "3.25") });

                Assert.Equal("Good", result["DampingValue"]);
                Assert.Equal(3.25f, frame.Session.Device.GetVariable("DampingValue"));
                Assert.Equal("3.25", frame.Session.Read("DampingValue")["DampingValue"]);
            }
        }

        [Fact]
        public void AWriteOfTheLicenceCodeIsRefusedAndTheDeviceKeepsItsCode()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("FeatureKeyCodeLicense", "65536") });

                Assert.NotEqual("Good", result["FeatureKeyCodeLicense"]);
                Assert.Equal(0L, frame.Session.Device.GetVariable("FeatureKeyCodeLicense"));
                ((IDtmSingleDeviceDataAccess)frame.Session.Dtm).ReadRequest("licence", "<ItemSelectionList><ItemSelection name=\"FeatureKeyCodeLicense\" /></ItemSelectionList>");
                XElement item = XElement.Parse(frame.Session.Container.WaitResponse("licence", FrameSession.Timeout)).Element("Item");
                Assert.Equal("0", (string)item.Attribute("value"));
            }
        }

        /// <summary>
        /// API licensed (bit 0x08) and off; a user enables it: the feature follows the item to on and stays on.
        /// </summary>
        [Fact]
        public void ApiStaysOnAfterItIsEnabled()
        {
            using (var frame = new Dtm5700Frame("var.FeatureKeyCodePermanentLicense=8"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                var dtm = (I5700DeviceDtm)frame.Session.Dtm;
                Assert.True(SpinWait.SpinUntil(() => dtm.IsAllFeaturesInitialized(0), 10000));
                Assert.False(dtm.IsFeatureEnabled(0, "IsAPICoilEnabled"));

                var result = frame.Session.Write(new[] { new System.Collections.Generic.KeyValuePair<string, string>("enable_api", "1") });

                Assert.Equal("Good", result["enable_api"]);
                Assert.True(SpinWait.SpinUntil(() => dtm.IsFeatureEnabled(0, "IsAPICoilEnabled"), 5000));
            }
        }

        [Fact]
        public void DownloadIsRefusedBeforeAnUploadAndRunsAfterOne()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());
                Assert.False(frame.Session.Download());
                Assert.Contains(frame.Session.Container.Messages, m => m.Contains("before the parameters have been uploaded"));

                Assert.True(frame.Session.Upload());
                frame.Session.Device.SetVariable("DampingValue", 9f);
                Assert.True(frame.Session.Download());
                Assert.Equal(2.5f, frame.Session.Device.GetVariable("DampingValue"));
            }
        }

        [Fact]
        public void DeviceStatusComesFromTheStatusBytes()
        {
            using (var frame = new Dtm5700Frame("var.DeviceSpecificStatus0=1"))
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                string status = frame.Session.GetDeviceStatus();

                Assert.Contains("name=\"DeviceStatus\" label=\"Device status\" value=\"Failed\"", status);
                Assert.Contains("name=\"DeviceSpecificStatus0\" label=\"Status byte 0\" value=\"1\"", status);
            }
        }

        [Fact]
        public void ReleasedDtmIsOfflineAndRefusesAnUpload()
        {
            using (var frame = new Dtm5700Frame())
            {
                frame.Start();
                Assert.True(frame.Session.Connect());

                Assert.True(frame.Session.Release());

                Assert.False(frame.Session.Container.Online);
                Assert.False(frame.Session.Upload());
            }
        }
    }
}
