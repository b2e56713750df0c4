using System;
using System.Collections.Generic;
using System.IO;
using StandIns.FdtFrame;

namespace Dtm5700.Tests
{
    /// <summary>
    /// A frame session with the 5700 DTM and a HART device stand-in of the 5700's identity (manufacturer 38,
    /// device type 0x73, software revision 14) unless the test gives other settings. Shared by the 5700 DTM tests
    /// and the DTM user interface tests (linked into both projects).
    /// </summary>
    internal sealed class Dtm5700Frame : IDisposable
    {
        public const string ProgId = "SOLRELIO.DTM5700.Device5700ConfigDTM";

        public readonly StringWriter Output = new StringWriter();
        public readonly FrameSession Session;

        public Dtm5700Frame(params string[] settings)
        {
            var all = new List<string>
            {
                "manufacturer=38", "deviceTypeCode=0x73", "softwareRevision=14",
                "commands=SOLRELIO.DTM5700Package/HART5700_V1.xml",
                "var.DampingValue=2.5", "var.DeviceTag=TT101", "var.DeviceDate=2024-05-01"
            };
            all.AddRange(settings);
            Session = new FrameSession(FrameSettings.Parse(all), Output);
        }

        /// <summary>
        /// Creates and initializes (or loads) the DTM, gives it environment, language and communication.
        /// </summary>
        public void Start(string bagFile = null)
        {
            Session.Create(ProgId);
            if (!Session.InitNewOrLoad(bagFile))
                Session.InitNew();
            Session.Environment();
            Session.SetLanguage();
            Session.SetCommunication();
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
