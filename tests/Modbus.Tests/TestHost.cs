using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Modbus.Tests
{
    /// <summary>
    /// The part of the hosting application the Modbus driver uses: the device registry shipped
    /// with the part (config/Modbus), a type loader over the output folder and a container that
    /// holds the registry. No device is loaded (Device is null).
    /// </summary>
    internal sealed class TestHost : IDPIApplication, IDPIPackage, IDPIContainer
    {
        public static readonly string BinFolder = Path.GetDirectoryName(typeof(TestHost).Assembly.Location);

        public static readonly string ConfigFolder = Path.Combine(BinFolder, "config", "Modbus");

        private readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();

        private readonly Dictionary<string, string> _ApplicationData = new Dictionary<string, string>();

        public TestHost()
        {
            Log = new Logger(NLog.LogManager.GetLogger("Modbus.Tests"));
            TypeLoader = new TypeLoader(this, Log);
            DeviceRegistry = new DeviceRegistry(TypeLoader, Log);
            DeviceRegistry.Load(Path.Combine(ConfigFolder, "ModbusRegistry.xml"));
            RegisterInstance(DeviceRegistry);
        }

        public ILogger Log { get; private set; }

        public IDPIContainer Container { get { return this; } }

        public ITypeLoader TypeLoader { get; private set; }

        public DeviceRegistry DeviceRegistry { get; private set; }

        public IDevice Device { get { return null; } }

        public bool ExpireAllCachedData() { return true; }

        public string GetApplicationData(string key)
        {
            string value;
            return _ApplicationData.TryGetValue(key, out value) ? value : null;
        }

        public void SetApplicationData(string key, string value) { _ApplicationData[key] = value; }

        public string ApplicationPath { get { return BinFolder; } }

        public Stream GetFileStream(string fileName) { return File.OpenRead(GetFileAbsoultePath(fileName)); }

        public string GetFileAbsoultePath(string fileName) { return Path.Combine(BinFolder, fileName); }

        public string GetAssemblyFullName(string assemblyName) { return assemblyName; }

        public T Resolve<T>()
        {
            object instance;
            return _Instances.TryGetValue(typeof(T), out instance) ? (T)instance : default(T);
        }

        public void RegisterInstance<T>(T instance) { _Instances[typeof(T)] = instance; }

        public void RegisterInstance<T>(string name, T instance) { _Instances[typeof(T)] = instance; }

        public void RegisterTypeWithLifetimeManager(Type from, Type to) { }
    }
}
