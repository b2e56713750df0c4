using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Hart.Tests
{
    /// <summary>
    /// The part of the hosting application the HART driver uses: the device registry (the HART
    /// part's channel entries plus the test's device definition), a type loader over the output
    /// folder and a container holding the registry. No device is loaded yet (Device is null, unless a
    /// test sets it), as when a device is being connected.
    /// </summary>
    internal sealed class HartTestHost : IDPIApplication, IDPIPackage, IDPIContainer
    {
        public static readonly string BinFolder = Path.GetDirectoryName(typeof(HartTestHost).Assembly.Location);

        public static readonly string CommandConfigPath = Path.Combine(BinFolder, "config", "HART", "HartCommands.xml");

        private readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();

        private readonly Dictionary<string, string> _ApplicationData = new Dictionary<string, string>();

        public HartTestHost()
        {
            Log = new Logger(NLog.LogManager.GetLogger("Hart.Tests"));
            TypeLoader = new TypeLoader(this, Log);
            DeviceRegistry = new DeviceRegistry(TypeLoader, Log);
            DeviceRegistry.Load(Path.Combine(BinFolder, "config", "HART", "HartRegistry.xml"));
            DeviceRegistry.Load(Path.Combine(BinFolder, "HartTestRegistry.xml"));
            RegisterInstance(DeviceRegistry);
        }

        public ILogger Log { get; private set; }

        public IDPIContainer Container { get { return this; } }

        public ITypeLoader TypeLoader { get; private set; }

        public DeviceRegistry DeviceRegistry { get; private set; }

        public IDevice Device { get; set; }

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

        public string ApplicationPath { get { return BinFolder; } }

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
