using System;
using System.IO;
using SOLRELIO.DTM;
using StandIns.FdtFrame;

namespace DtmUI.Tests
{
    /// <summary>
    /// The 5700 DTM as the FDT frame stand-in starts it (created by its ProgId, initialized, given its
    /// environment, language and a communication to a HART device stand-in of the 5700's identity)
    /// and takes it online.
    /// </summary>
    internal sealed class Dtm5700Frame : IDisposable
    {
        public const string ProgId = "SOLRELIO.DTM5700.Device5700ConfigDTM";

        public readonly FrameSession Session;

        public Dtm5700Frame()
        {
            Session = new FrameSession(FrameSettings.Parse(new[]
            {
                "manufacturer=38", "deviceTypeCode=0x73", "softwareRevision=14",
                "commands=SOLRELIO.DTM5700Package/HART5700_V1.xml", "var.DampingValue=2.5"
            }), new StringWriter());
        }

        public GenericDeviceDTM Dtm
        {
            get { return (GenericDeviceDTM)Session.Dtm; }
        }

        public bool StartOnline()
        {
            Session.Create(ProgId);
            Session.InitNewOrLoad(null);
            Session.Environment();
            Session.SetLanguage();
            Session.SetCommunication();
            return Session.Connect();
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
