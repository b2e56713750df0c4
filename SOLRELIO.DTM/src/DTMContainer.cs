using System;
using System.Collections.Generic;
using InversionOfControl;
using SOLRELIO.UI;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The dependency container of a DTM application: instances and type mappings registered by the
    /// DTM (package, resource provider, data source, device definition, ...) are resolved from it,
    /// each mapped type built once.
    /// </summary>
    public class DTMContainer : IDPIContainer
    {
        private readonly CompactContainer _Container = new CompactContainer();
        private readonly HashSet<string> _Names = new HashSet<string>();

        public T Resolve<T>()
        {
            return _Container.Resolve<T>();
        }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(typeof(T).FullName, instance);
        }

        /// <summary>
        /// A registration under a name already in use replaces the earlier one.
        /// </summary>
        public void RegisterInstance<T>(string name, T instance)
        {
            Release(name);
            _Container.AddComponentInstance(name, typeof(T), instance);
        }

        public void RegisterTypeWithLifetimeManager(Type from, Type to)
        {
            Release(from.FullName);
            _Container.AddComponent(from.FullName, from, to);
        }

        private void Release(string name)
        {
            if (!_Names.Add(name))
            {
                _Container.RemoveComponent(name, null);
            }
        }
    }
}
