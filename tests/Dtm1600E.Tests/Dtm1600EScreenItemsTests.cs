using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using StandIns.FdtFrame;
using Xunit;

namespace Dtm1600E.Tests
{
    /// <summary>
    /// Items of the 1600E screens through the DTM as the frame uses it: offline the screens' parameters are the DTM's data
    /// set, which the download writes to the device; the licence codes are not written.
    /// </summary>
    public class Dtm1600EScreenItemsTests
    {
        private static KeyValuePair<string, string>[] Value(string name, string value)
        {
            return new[] { new KeyValuePair<string, string>(name, value) };
        }

        /// <summary>
        /// The one-based holding register of the item in the 1600E's EtherNet/IP command configuration.
        /// </summary>
        private static int RegisterOf(string itemName)
        {
            return (int)XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SOLRELIO.DTM1600EPackage", "EthernetIP1600E_V0.xml"))
                .Descendants("commandSection").Elements().First(command => (string)command.Attribute("name") == itemName).Attribute("address");
        }

        private static ushort[] Registers(Dtm1600EFrame frame, string itemName)
        {
            int address = RegisterOf(itemName);
            return new[] { frame.Register(address), frame.Register(address + 1) };
        }

        [Fact]
        public void AScreenParameterIsEditedOfflineInTheDataSetAndDownloaded()
        {
            string bag = Path.Combine(Path.GetTempPath(), "Dtm1600E-" + Guid.NewGuid() + ".xml");
            try
            {
                using (var frame = new Dtm1600EFrame())
                {
                    frame.Start();
                    Assert.True(frame.Session.Connect());
                    Assert.True(frame.Session.Upload());
                    frame.Session.Release();
                    frame.Session.Save(bag);
                }

                using (var frame = new Dtm1600EFrame())
                {
                    frame.Start(bag);
                    Assert.Equal("Good", frame.Session.Write(Value("AddedDampingOnPrimaryMaOutput", "2.5"))["AddedDampingOnPrimaryMaOutput"]);
                    Assert.Equal("2.5", frame.Session.Read("AddedDampingOnPrimaryMaOutput")["AddedDampingOnPrimaryMaOutput"]);

                    Assert.True(frame.Session.Connect());
                    Assert.True(frame.Session.Download());
                    Assert.Equal("Good", frame.Session.Write(Value("AddedDampingOnSecondaryMaOutput", "2.5"))["AddedDampingOnSecondaryMaOutput"]);

                    Assert.NotEqual(new ushort[] { 0, 0 }, Registers(frame, "AddedDampingOnPrimaryMaOutput"));
                    Assert.Equal(Registers(frame, "AddedDampingOnSecondaryMaOutput"), Registers(frame, "AddedDampingOnPrimaryMaOutput"));
                }
            }
            finally
            {
                File.Delete(bag);
            }
        }
    }
}
