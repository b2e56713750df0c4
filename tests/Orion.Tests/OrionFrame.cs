using System;
using System.Collections.Generic;
using System.IO;
using StandIns.FdtFrame;

namespace Orion.Tests
{
    /// <summary>
    /// A frame session with one of the Orion DTMs and a HART device stand-in of the Orion identity (manufacturer 38,
    /// device type code 90, software revision 5) with the option board of the DTM's device, unless the test gives
    /// other settings. The device implements the commands of the package's HART configuration for revisions above 17.
    /// </summary>
    internal sealed class OrionFrame : IDisposable
    {
        public const string GdmProgId = "SOLRELIO.DTMOrionGDM.GeneratedDeviceDTM";
        public const string ElvabexProgId = "SOLRELIO.DTMOrionELVABEX.GeneratedDeviceDTM";
        public const string HfvmProgId = "SOLRELIO.DTMOrionHFVM.GeneratedDeviceDTM";

        public readonly StringWriter Output = new StringWriter();
        public readonly FrameSession Session;
        private readonly string _ProgId;

        static OrionFrame()
        {
            Shared.WpfStandIns.Install();
        }

        private OrionFrame(string progId, string package, string[] device, string[] settings)
        {
            _ProgId = progId;
            var all = new List<string>
            {
                "manufacturer=38", "deviceTypeCode=90", "softwareRevision=5",
                "commands=" + package + "/HARTOrion_V1.xml",
                "var.DeviceTag=ORION1", "var.Descriptor=DENSITY", "var.DampingValue=2.5", "var.DeviceDate=2024-05-01",
                "var.DEN_DensityOffset=0.25"
            };
            all.AddRange(device);
            all.AddRange(settings);
            Session = new FrameSession(FrameSettings.Parse(all), Output);
        }

        /// <summary>
        /// The GDM DTM with a gas density meter: gas board (option board code 21), gas measurement type 0.
        /// </summary>
        public static OrionFrame Gdm(params string[] settings)
        {
            return new OrionFrame(GdmProgId, "SOLRELIO.OrionGDMPackage", new[] { "var.OptionBoardCode=21", "var.GasMeasurementType=0" }, settings);
        }

        /// <summary>
        /// The ELVABEX DTM with a molecular weight meter: gas board (21), gas measurement type 4.
        /// </summary>
        public static OrionFrame Elvabex(params string[] settings)
        {
            return new OrionFrame(ElvabexProgId, "SOLRELIO.OrionELVABEXPackage", new[] { "var.OptionBoardCode=21", "var.GasMeasurementType=4" }, settings);
        }

        /// <summary>
        /// The HFVM DTM with a viscosity meter: fork board (22), fork type 8.
        /// </summary>
        public static OrionFrame Hfvm(params string[] settings)
        {
            return new OrionFrame(HfvmProgId, "SOLRELIO.OrionHFVMPackage", new[] { "var.OptionBoardCode=22", "var.ForkType=8" }, settings);
        }

        /// <summary>
        /// Creates and initializes (or loads) the DTM, gives it environment, language and communication, in the
        /// order of the frame's run.
        /// </summary>
        public void Start(string bagFile = null)
        {
            Session.Create(_ProgId);
            bool loaded = Session.InitNewOrLoad(bagFile);
            Session.Environment();
            if (!loaded)
                Session.InitNew();
            Session.SetLanguage();
            Session.SetCommunication();
        }

        public Dictionary<string, string> Write(string name, string value)
        {
            return Session.Write(new[] { new KeyValuePair<string, string>(name, value) });
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }
}
