using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Shared.Tests
{
    /// <summary>
    /// The part of the hosting application a driver uses, for the driver tests: the device registry
    /// (the driver part's channel entries and the test's own files, relative to the output folder), a
    /// type loader over the output folder and a container holding the registry. No device is loaded
    /// (Device is null, unless a test sets it), as when a device is being connected.
    /// </summary>
    internal class DriverTestHost : IDPIApplication, IDPIPackage, IDPIContainer
    {
        public static readonly string BinFolder = Path.GetDirectoryName(typeof(DriverTestHost).Assembly.Location);

        private readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();

        private readonly Dictionary<string, string> _ApplicationData = new Dictionary<string, string>();

        protected DriverTestHost(string loggerName, params string[] registryFiles)
        {
            Log = new Logger(NLog.LogManager.GetLogger(loggerName));
            TypeLoader = new TypeLoader(this, Log);
            DeviceRegistry = new DeviceRegistry(TypeLoader, Log);
            foreach (string registryFile in registryFiles)
            {
                DeviceRegistry.Load(Path.Combine(BinFolder, registryFile));
            }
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
