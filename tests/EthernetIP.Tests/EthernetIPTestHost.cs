using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace EthernetIP.Tests
{
    /// <summary>
    /// The part of the hosting application the EtherNet/IP driver uses: the device registry with the
    /// part's channel entry, a type loader over the output folder and a container holding the registry.
    /// </summary>
    internal sealed class EthernetIPTestHost : IDPIApplication, IDPIPackage, IDPIContainer
    {
        public static readonly string BinFolder = Path.GetDirectoryName(typeof(EthernetIPTestHost).Assembly.Location);

        public static readonly string CommandConfigPath = Path.Combine(BinFolder, "config", "EthernetIP", "EthernetIPCommands.xml");

        private readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();

        private readonly Dictionary<string, string> _ApplicationData = new Dictionary<string, string>();

        public EthernetIPTestHost()
        {
            ILogger log = new Logger(NLog.LogManager.GetLogger("EthernetIP.Tests"));
            TypeLoader = new TypeLoader(this, log);
            DeviceRegistry = new DeviceRegistry(TypeLoader, log);
            DeviceRegistry.Load(Path.Combine(BinFolder, "config", "EthernetIP", "EthernetIPRegistry.xml"));
            RegisterInstance(DeviceRegistry);
        }

        public IDPIContainer Container { get { return this; } }

        public ITypeLoader TypeLoader { get; private set; }

        public DeviceRegistry DeviceRegistry { get; private set; }

        public IDevice Device { get { return null; } }

        public string ApplicationPath { get { return BinFolder; } }

        public bool ExpireAllCachedData() { return true; }

        public string GetApplicationData(string key)
        {
            string value;
            return _ApplicationData.TryGetValue(key, out value) ? value : null;
        }

        public void SetApplicationData(string key, string value) { _ApplicationData[key] = value; }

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
