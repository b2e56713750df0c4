using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using StandIns.FdtFrame;

namespace Dtm1600E.Tests
{
    /// <summary>
    /// A frame session with the 1600E DTM and a CIP device stand-in of the 1600E's identity (vendor 57, product code 78)
    /// whose 700 core reports software revision 131 (register 14) and whose density unit (register 20) is 91, unless
    /// the test gives other settings.
    /// </summary>
    internal sealed class Dtm1600EFrame : IDisposable
    {
        public const string ProgId = "SOLRELIO.DTM1600E.Device1600EConfigDTM";

        // One-based holding register addresses of the 1600E's EtherNet/IP command configuration.
        public const int ResetConfigChangedRegister = 10;
        public const int DensityUnitCodeRegister = 20;
        public const int PressureUnitCodeRegister = 22;

        public readonly StringWriter Output = new StringWriter();
        public readonly FrameSession Session;

        public Dtm1600EFrame(params string[] settings)
        {
            var all = new List<string> { "vendorId=57", "productCode=78", "register.14=131", "register.20=91", "register.22=6" };
            all.AddRange(settings);
            Session = new FrameSession(FrameSettings.Parse(all), Output);
        }

        /// <summary>
        /// Creates and initializes (or loads) the DTM, gives it environment, language and communication.
        /// </summary>
        public void Start(string bagFile = null)
        {
            Session.Create(ProgId);
            bool loaded = Session.InitNewOrLoad(bagFile);
            Session.Environment();
            if (!loaded)
                Session.InitNew();
            Session.SetLanguage();
            Session.SetCommunication();
        }

        /// <summary>
        /// The DTM's own client device (its application's), as the screens and the 1600E's managers work on it.
        /// </summary>
        public ClientFDADevice Device
        {
            get { return (ClientFDADevice)((GenericDeviceDTM)Session.Dtm).DtmBase.SOLRELIOApp.Device; }
        }

        public ushort Register(int address)
        {
            return Session.CipDevice.GetHoldingRegisters(address - 1, 1)[0];
        }

        public void SetRegister(int address, ushort value)
        {
            Session.CipDevice.SetHoldingRegisters(address - 1, value);
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
