/*
 * Exercises the SOLRELIO core through xUnit facts: value formatters, validators, feature
 * expressions and refresh, layered configuration loading, byte packing in big-endian and CIP
 * order, and device polling. Each fact builds the class it checks directly, handing in the one
 * shared logger, while small nested classes fill the container, application, finder and connection
 * interfaces with fixed answers, so a fact rests only on the class under test. Configuration facts
 * read files from a data folder beside the test assembly. The polling fact blocks on a wait handle
 * that the finder's completion event sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Connection;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Infrastructure;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Validators;
using Xunit;

namespace Core.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Static so that the nested helper classes can use it in their field initializers; every
        /// fact and helper shares this one logger.
        /// </summary>
        static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("Core.Tests"));

        /// <summary>
        /// Resolves test files under data/Core.Tests beside the built assembly, so the facts do not
        /// depend on the working directory.
        /// </summary>
        static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(CoreTests).Assembly.Location), "data", "Core.Tests", name);
        }

        [Fact]
        public void Formatters_TruncateFloatsAndFormatIntegers()
        {
            // 1.239 with "0.00" must come out as 1.23, not 1.24, so the value is cut after two
            // decimals rather than rounded.
            Assert.Equal("1.23", new FloatFormatter(Log).Format(1.239, "0.00"));
            Assert.Equal(string.Empty, new FloatFormatter(Log).Format(1.239, ""));
            Assert.Equal("0x1A", new HexaFormatter(Log).Format(26, "X"));
        }

        [Fact]
        public void Validators_CheckRangesLengthsAndFormats()
        {
            // The range is inclusive at the top: 10 passes, 11 fails, and text that is not a
            // number is refused rather than thrown on.
            IValidator range = new IntRangeValidator { Definition = new RangeValidatorDefinition { minValue = "1", maxValue = "10" } };
            Assert.True(range.isValid("10"));
            Assert.False(range.isValid("11"));
            Assert.False(range.isValid("abc"));

            IValidator length = new StringLengthValidator { Definition = new LengthValidatorDefinition { minLength = 1, maxLength = 3 } };
            Assert.True(length.isValid("abc"));
            Assert.False(length.isValid("abcd"));

            // "5.2f" allows two decimals: 12.34 passes, while 12.345, with three, fails.
            IValidator format = new FloatFormatValidator { Definition = new FormatValidatorDefinition { format = "5.2f" } };
            Assert.True(format.isValid("12.34"));
            Assert.False(format.isValid("12.345"));
        }

        [Fact]
        public void Validators_NumericAndAlphabeticFormatsRefuseOtherCharacters()
        {
            IValidator numeric = new StringFormatValidator { Definition = new FormatValidatorDefinition { format = "numeric" } };
            Assert.True(numeric.isValid("123"));
            Assert.False(numeric.isValid("12a"));

            IValidator alphabetic = new StringFormatValidator { Definition = new FormatValidatorDefinition { format = "alphabetic" } };
            Assert.True(alphabetic.isValid("abc"));
            Assert.False(alphabetic.isValid("ab1"));
        }

        /// <summary>
        /// Feature whose IsFeatureEnabled answer is fixed at construction, with empty names and no
        /// container given to the base.
        /// </summary>
        class Feature : FeatureBase, IFeature
        {
            readonly bool _Enabled;
            public Feature(bool enabled) : base("", "", null, Log) { _Enabled = enabled; }
            public override void InitializeFeature() { }
            public bool IsFeatureEnabled(string name) { return _Enabled; }
        }

        [Fact]
        public void FeatureExpressions_CombineFeaturesWithAndOrNot()
        {
            FeatureManager manager = new FeatureManager(null, Log);
            // Features go straight into the manager's dictionary, so no loading step is involved.
            manager._FeatureDictionary["A"] = new Feature(true);
            manager._FeatureDictionary["B"] = new Feature(false);
            manager._FeatureDictionary["C"] = new Feature(false);

            // With A on and B and C off, "A And Not B" is true and "B Or Not A" is false; a name
            // with no entry evaluates to false.
            Assert.True(manager.IsFeatureSetMatch("A And Not B"));
            Assert.False(manager.IsFeatureSetMatch("B Or Not A"));
            Assert.True(manager.IsFeatureSetMatch("C Or A"));
            Assert.False(manager.IsFeatureSetMatch("Unknown"));
        }

        [Fact]
        public void FeatureManager_IsNotRefreshedWhileAnyReadFeatureIsNotInitialized()
        {
            // A is left uninitialized while B is marked initialized; with both read, one
            // uninitialized feature is enough to keep the manager from reporting refreshed.
            FeatureManager manager = new FeatureManager(null, Log);
            manager._FeatureDictionary["A"] = new Feature(true);
            manager._FeatureDictionary["B"] = new Feature(true) { IsInitialized = true };
            manager.ReadFeature("A");
            manager.ReadFeature("B");

            Assert.False(manager.IsFeatureRefreshed());
        }

        /// <summary>
        /// Resolves only its one Instance, and only when it fits the asked type, else default;
        /// every registration is ignored.
        /// </summary>
        class Container : IDPIContainer
        {
            public object Instance;
            public T Resolve<T>() { return Instance is T ? (T)Instance : default(T); }
            public void RegisterInstance<T>(T instance) { }
            public void RegisterInstance<T>(string name, T instance) { }
            public void RegisterTypeWithLifetimeManager(Type from, Type to) { }
        }

        [Fact]
        public void FeatureManager_RefreshItemAnnouncesTheStoredNewValue()
        {
            ClientFDADevice device = new ClientFDADevice(new Container(), null, Log);
            FeatureManager manager = new FeatureManager(device, Log);
            IVariable variable = device.GetOrCreateVariable("DampingValue");
            object seen = null;
            // The handler reads Value inside the event, so the assertion proves the new value was
            // already stored when ValueChanged fired.
            variable.ValueChanged += (sender, args) => seen = variable.Value;

            manager.RefreshItem("DampingValue", 2.5);

            Assert.Equal(2.5, seen);
        }

        [Fact]
        public void Configuration_AddsRefinesRemovesAndInsertsTemplates()
        {
            // config.xml must give Density and MassFlow in that order, MassFlow as a cacheable
            // Float with StdUnit MassFlowUnit and range maximum "100.5", and no item named Gone.
            FDADeviceConfiguration configuration = new FDADeviceConfiguration(new TypeLoader(null, Log), Log);
            Assert.True(configuration.Load(Data("config.xml")));

            Assert.Equal(new[] { "Density", "MassFlow" }, configuration.GetSection("variableSection").Children.Select(c => c.Name).ToArray());
            FDAVariableDefinition massFlow = configuration.GetDataItemTag("MassFlow");
            Assert.Equal("Float", massFlow.DataType);
            Assert.True(massFlow.IsCacheable);
            Assert.Equal("MassFlowUnit", ((PropertyDefinition)massFlow.GetElement("StdUnit")).Value);
            Assert.Equal("100.5", ((RangeValidatorDefinition)configuration.GetValidators("MassFlow")[0]).maxValue);
            Assert.Equal("res_Density", configuration.GetDataItemTag("Density").Label);
            Assert.Null(configuration.GetDataItemTag("Gone"));

            // Loading refine.xml on top of the same configuration must change MassFlow's label; a
            // file that does not exist makes Load return false.
            Assert.True(configuration.Load(Data("refine.xml")));
            Assert.Equal("res_MassFlow2", configuration.GetDataItemTag("MassFlow").Label);
            Assert.False(configuration.Load(Data("missing.xml")));
        }

        [Fact]
        public void PackUtil_PacksBigEndianAndCipInBothByteOrders()
        {
            // 1.5 is binary 1.1 times 2 to the 0, so the exponent field is 127 and the mantissa's
            // top bit is set, giving 0x3FC00000, written most significant byte first.
            Parameter value = new Parameter { DataType = "Float", Length = 4, Value = 1.5f };
            byte[] packed = PackUtil.Pack(value, Log);
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0x00, 0x00 }, packed);
            Assert.Equal(1.5f, Convert.ToSingle(PackUtil.Unpack(packed, value, Log)));

            Parameter word = new Parameter { DataType = "UInt16", Length = 2, Value = 0x1234 };
            // CIP order puts the low byte first: 0x1234 becomes 34 12, and those bytes unpack back
            // to 0x1234.
            Assert.Equal(new byte[] { 0x34, 0x12 }, PackUtil.PackCIP(word, Log));
            Assert.Equal(0x1234, Convert.ToInt32(PackUtil.UnpackCIP(new byte[] { 0x34, 0x12 }, word, Log)));

            byte[] cipFloat = PackUtil.PackCIP(value, Log);
            Assert.Equal(1.5f, Convert.ToSingle(PackUtil.UnpackCIP(cipFloat, value, Log)));
            // The float must survive a CIP round trip both with the default call and with the
            // trailing 0 passed to pack and unpack alike.
            Assert.Equal(1.5f, Convert.ToSingle(PackUtil.UnpackCIP(PackUtil.PackCIP(value, Log, 0), value, Log, 0)));
        }

        [Fact]
        public void Configuration_InsertsBeforeTheNamedSibling()
        {
            FDADeviceConfiguration configuration = new FDADeviceConfiguration(new TypeLoader(null, Log), Log);
            Assert.True(configuration.Load(Data("config.xml")));
            Assert.True(configuration.Load(Data("insertBefore.xml")));
            // insertBefore.xml adds Temperature, which must land just before MassFlow rather than
            // at the end of the section.
            Assert.Equal(new[] { "Density", "Temperature", "MassFlow" }, configuration.GetSection("variableSection").Children.Select(c => c.Name).ToArray());
        }

        [Fact]
        public void PackUtil_UnpacksNegativeInt32AndOddCipString()
        {
            Parameter number = new Parameter { DataType = "Int32", Length = 4 };
            // FF FF FF FE read big-endian as Int32 is 0xFFFFFFFE, which is 2^32 minus 2, so -2;
            // packing and unpacking again must keep the sign.
            number.Value = PackUtil.Unpack(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, number, Log);
            Assert.Equal(-2, Convert.ToInt32(PackUtil.Unpack(PackUtil.Pack(number, Log), number, Log)));

            Parameter text = new Parameter { DataType = "String", Length = 3 };
            // The bytes 42 41 43 must read as "ABC": the first pair is swapped, and the odd last
            // byte stays where it is.
            Assert.Equal("ABC", PackUtil.UnpackCIP(new byte[] { 0x42, 0x41, 0x43 }, text, Log));
        }

        [Fact]
        public void PackUtil_CipWholeValueBoolReadsBackTrue()
        {
            // With Position -1, a true flag must read back as true after a CIP round trip at a
            // length of 4 bytes and at a length of 1.
            Parameter flag = new Parameter { DataType = "Bool", Length = 4, Position = -1, Value = true };
            Assert.Equal(true, PackUtil.UnpackCIP(PackUtil.PackCIP(flag, Log), flag, Log));

            Parameter oneByteFlag = new Parameter { DataType = "Bool", Length = 1, Position = -1, Value = true };
            Assert.Equal(true, PackUtil.UnpackCIP(PackUtil.PackCIP(oneByteFlag, Log), oneByteFlag, Log));
        }

        /// <summary>
        /// Application with a working type loader and device registry but no container and no
        /// device; application data reads give null.
        /// </summary>
        class Host : IDPIApplication
        {
            public IDPIContainer Container { get { return null; } }
            public ITypeLoader TypeLoader { get; } = new TypeLoader(null, Log);
            public DeviceRegistry DeviceRegistry { get; } = new DeviceRegistry(new TypeLoader(null, Log), Log);
            public IDevice Device { get { return null; } }
            public bool ExpireAllCachedData() { return true; }
            public string GetApplicationData(string key) { return null; }
            public void SetApplicationData(string key, string value) { }
        }

        [Fact]
        public void ConnectionService_PollOfUnregisteredConnectionTypeGivesNoFinder()
        {
            IDeviceFinder finder;
            // A connection string naming an unregistered CONNECTION_TYPE must leave the finder
            // null.
            new ConnectionService(new Host()).Poll("local", "CONNECTION_TYPE=unregistered", out finder);
            Assert.Null(finder);
        }

        /// <summary>
        /// A connection whose poll has ended and found the one device at the address its connection string gives.
        /// </summary>
        class Finder : IDeviceFinder
        {
            readonly DeviceIdentifierList _Devices = new DeviceIdentifierList();
            /// <summary>
            /// The connection string is parsed as the device address, so "1" yields one device at
            /// address 1; Find does nothing and IsInProgress is false, so the poll has ended at
            /// once.
            /// </summary>
            public Finder(string address) { _Devices.Add(new DeviceIdentity { Address = int.Parse(address) }); }
            public NamedProperties ConnectionProperties { get; set; }
            public void Initialize(NamedProperties connectionProperties) { }
            public void Find() { }
            public bool IsInProgress() { return false; }
            public void Stop() { }
            public int GetTimeRemaining() { return 0; }
            public string GetCurrentPollDevice() { return null; }
            public DeviceIdentifierList GetDeviceList() { return _Devices; }
            public DiagnosticInfoCollection GetErrors() { return null; }
        }

        class Connections : IConnectionService
        {
            public StatusCode ConnectDevice(string serverUrl, string deviceConnectionString, out IDataSourceConnector deviceConnection) { deviceConnection = null; return StatusCode.Good; }
            /// <summary>
            /// Every poll builds a Finder from the connection string itself, so the strings handed
            /// to PollDevices act as addresses.
            /// </summary>
            public StatusCode Poll(string serverUrl, string deviceConnectionString, out IDeviceFinder finder) { finder = new Finder(deviceConnectionString); return StatusCode.Good; }
            public IDevice SetupDevice(IDataSource dataSource) { return null; }
        }

        [Fact]
        public void DeviceFinder_PollOfTwoConnectionsReportsTheDevicesOfBoth()
        {
            DeviceFinder finder = new DeviceFinder(new Container { Instance = new Connections() });
            DeviceIdentifierList found = null;
            ManualResetEvent completed = new ManualResetEvent(false);
            // found is set before the handle is signalled, so reading it after WaitOne sees the
            // list even if the event is raised on another thread.
            finder.DevicePollCompleted += (sender, args) => { found = args.DeviceList; completed.Set(); };

            finder.PollDevices("local", new List<string> { "1", "2" });

            // Waits up to ten seconds, then expects addresses 1 and 2, in the order the connection
            // strings were given.
            Assert.True(completed.WaitOne(10000));
            Assert.Equal(new[] { 1, 2 }, found.Select(device => device.Address).ToArray());
        }
    }
}
