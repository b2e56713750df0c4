using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.EthernetIP;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using StandIns.Cip;
using StandIns.FdtFrame;

namespace Dtm1600EScreens.Tests
{
    /// <summary>
    /// The client device of the 1600E built as the 1600E DTM builds it (CIPDTMApplication.CreateDevice/Connect): a
    /// ClientFDADevice over an EtherNet/IP data source on the EtherNet/IP DTM channel, whose frame communication reaches a
    /// CIP device stand-in (the 1600E's identity), with the DTM's client configuration (FDADevice_V0.xml, which holds the
    /// screens' items) and its data source's command configuration (EthernetIP1600E_V0.xml, which holds their commands), and
    /// the package's texts.
    /// </summary>
    internal sealed class ScreenDevice : IDPIApplication, IDisposable
    {
        public const string PackageName = "SOLRELIO.DTM1600EPackage";

        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        public static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("Dtm1600EScreens.Tests"));

        private readonly DTMContainer _Container = new DTMContainer();
        private readonly EthernetIPDtmChannel _Channel;
        private readonly EthernetIPDataSource _DataSource;

        public ScreenDevice()
        {
            Package = NewPackage();
            TypeLoader = new TypeLoader(Package, Log);
            _Container.RegisterInstance<IDPIPackage>(Package);
            // As DTMApplication.Initialize: the texts of the package, which the client device's data items use.
            ResourceProvider resources = new ResourceProvider(Log) { Package = Package };
            resources.SetCurrentUICulture(DTMApplication.DefaultCulture);
            _Container.RegisterInstance<IResourceProvider>(resources);

            Cip = new CipDevice(new CipDeviceSettings { VendorId = 57, ProductCode = 78, MajorRevision = 1, MinorRevision = 31 });
            _Channel = new EthernetIPDtmChannel(Log) { Communication = new CipCommunication(Cip), Name = "solrelio.dtm.ethernetip" };

            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.ethernetip";
            _DataSource = new EthernetIPDataSource(properties, this, NLog.LogManager.GetLogger("Dtm1600EScreens.Tests"))
            {
                ConfigurationPath = PackageName + "/EthernetIP1600E_V0.xml"
            };
            _DataSource.Initialize(_Channel);
            DiagnosticInfo diagnosticInfo;
            _Channel.Connect(out diagnosticInfo);

            ClientDevice = new ClientFDADevice(_Container, _DataSource, Log);
            ClientDevice.FDADeviceConfigurationPath = PackageName + "/FDADevice_V0.xml";
            // As the UI application builds the device the screens run on (DTMUIApplication.BuildDevice): with the UI
            // configuration, and Initialize loads the client configuration's formatters and validators too.
            ClientDevice.DeviceConfigurationPath = PackageName + "/DTM1600EUI.xml";
            ClientDevice.Initialize();
            ClientDevice.DeviceCommunicationStatus = CommunicationStatus.Online;
        }

        public DTMPackage Package { get; private set; }

        /// <summary>
        /// The 1600E DTM's package as the DTM opens it (beside the assemblies of the output folder).
        /// </summary>
        public static DTMPackage NewPackage()
        {
            return new DTMPackage(new AssemblyPackageInformation(PackageName, "1.0.0.0", null, BinFolder), Log);
        }

        public CipDevice Cip { get; private set; }

        public ClientFDADevice ClientDevice { get; private set; }

        public IDPIContainer Container
        {
            get { return _Container; }
        }

        public ITypeLoader TypeLoader { get; private set; }

        public DeviceRegistry DeviceRegistry
        {
            get { return null; }
        }

        public IDevice Device
        {
            get { return ClientDevice; }
        }

        /// <summary>
        /// The first register of the item in the data source's command configuration (one-based, as configured).
        /// </summary>
        public static int RegisterOf(string itemName)
        {
            XElement command = XDocument.Load(Path.Combine(BinFolder, PackageName, "EthernetIP1600E_V0.xml"))
                .Descendants("commandSection").Elements()
                .First(element => (string)element.Attribute("name") == itemName);
            return (int)command.Attribute("address");
        }

        public ushort[] Registers(string itemName, int count)
        {
            return Cip.GetHoldingRegisters(RegisterOf(itemName) - 1, count);
        }

        public void SetRegisters(string itemName, params ushort[] values)
        {
            Cip.SetHoldingRegisters(RegisterOf(itemName) - 1, values);
        }

        public bool ExpireAllCachedData()
        {
            return true;
        }

        public string GetApplicationData(string key)
        {
            return null;
        }

        public void SetApplicationData(string key, string value)
        {
        }

        public void Dispose()
        {
            ClientDevice.Stop();
            _Channel.ReleaseChannel(_DataSource);
            _DataSource.Dispose();
            _Channel.Dispose();
        }
    }
}
