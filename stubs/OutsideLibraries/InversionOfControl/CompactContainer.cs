// Small working replacement for the outside library InversionOfControl (CompactContainer), written
// from this tree's callers (ObjectRegistry, SmartParserSection, ClientFDADevice, FeatureManager,
// HartConfiguration, EthernetIPConfiguration, ModbusDataSource): a registry of named components.
// A component is a given object or a type built on first resolve and kept (one object per component).
// A type is built with its public constructor of most parameters that the other components can all
// fill: a parameter takes the component that fits its type, and among several such, the one whose
// name equals the parameter name (ignoring case), else the first registered.
namespace InversionOfControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    public class CompactContainer
    {
        private readonly ComponentCollection _Components = new ComponentCollection();

        public ComponentCollection Components
        {
            get { return _Components; }
        }

        public void AddComponent(string name, Type type)
        {
            AddComponent(name, type, type);
        }

        public void AddComponent(string name, Type serviceType, Type implementationType)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (implementationType == null)
                throw new ArgumentNullException("implementationType");
            lock (_Components.SyncRoot)
            {
                _Components.Add(new ComponentInfo(name, serviceType ?? implementationType, implementationType, null, false));
            }
        }

        public void AddComponentInstance(string name, Type serviceType, object instance)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");
            lock (_Components.SyncRoot)
            {
                _Components.Add(new ComponentInfo(name, serviceType, null, instance, true));
            }
        }

        /// <summary>
        /// Removes the component of that name; throws when there is none of that name and type.
        /// </summary>
        public void RemoveComponent(string name, Type type)
        {
            lock (_Components.SyncRoot)
            {
                ComponentInfo component = _Components.Find(name);
                if (component == null || (type != null && !component.Fits(type)))
                    throw new ArgumentException("No component named '" + name + "' of type " + type + " is registered.");
                _Components.Remove(component);
            }
        }

        /// <summary>
        /// The object of the first component registered for T (exactly, else any that fits), or null.
        /// </summary>
        public T Resolve<T>()
        {
            lock (_Components.SyncRoot)
            {
                ComponentInfo component = _Components.All.FirstOrDefault(c => c.ServiceType == typeof(T))
                    ?? _Components.All.FirstOrDefault(c => c.Fits(typeof(T)));
                if (component == null)
                    return default(T);
                return (T)GetInstance(component, new List<ComponentInfo>());
            }
        }

        public T Resolve<T>(string name)
        {
            return (T)Resolve(name, typeof(T));
        }

        /// <summary>
        /// The object of the named component, or null when no component has that name.
        /// </summary>
        public object Resolve(string name, Type type)
        {
            lock (_Components.SyncRoot)
            {
                ComponentInfo component = _Components.Find(name);
                if (component == null)
                    return null;
                object instance = GetInstance(component, new List<ComponentInfo>());
                if (instance != null && type != null && !type.IsInstanceOfType(instance))
                    throw new InvalidCastException("Component '" + name + "' (" + instance.GetType() + ") is not a " + type + ".");
                return instance;
            }
        }

        private object GetInstance(ComponentInfo component, List<ComponentInfo> building)
        {
            if (component.HasInstance)
                return component.Instance;

            building.Add(component);
            try
            {
                component.Instance = Build(component.ImplementationType, building);
                component.HasInstance = true;
                return component.Instance;
            }
            finally
            {
                building.Remove(component);
            }
        }

        private object Build(Type type, List<ComponentInfo> building)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException("Cannot create an instance of " + type + ".");

            foreach (ConstructorInfo constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                ComponentInfo[] sources = new ComponentInfo[parameters.Length];
                bool filled = true;
                for (int i = 0; i < parameters.Length && filled; i++)
                {
                    sources[i] = FindFor(parameters[i], building);
                    filled = sources[i] != null;
                }
                if (!filled)
                    continue;

                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    arguments[i] = GetInstance(sources[i], building);
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            throw new InvalidOperationException("No public constructor of " + type + " can be filled from the registered components.");
        }

        private ComponentInfo FindFor(ParameterInfo parameter, List<ComponentInfo> building)
        {
            List<ComponentInfo> candidates = _Components.All
                .Where(c => !building.Contains(c) && c.Fits(parameter.ParameterType))
                .ToList();
            return candidates.FirstOrDefault(c => string.Equals(c.Name, parameter.Name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault();
        }
    }
}
