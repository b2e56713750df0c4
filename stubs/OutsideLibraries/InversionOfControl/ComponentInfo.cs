// Small working replacement for the outside library InversionOfControl (ComponentInfo), written from
// this tree's callers: a named entry of a CompactContainer. Callers read only Instance.
namespace InversionOfControl
{
    using System;

    public class ComponentInfo
    {
        internal ComponentInfo(string name, Type serviceType, Type implementationType, object instance, bool hasInstance)
        {
            Name = name;
            ServiceType = serviceType;
            ImplementationType = implementationType;
            Instance = instance;
            HasInstance = hasInstance;
        }

        internal string Name { get; private set; }

        internal Type ServiceType { get; private set; }

        /// <summary>Type built on first resolve; null for a component added as an instance.</summary>
        internal Type ImplementationType { get; private set; }

        /// <summary>True once the component holds its object (given, or built by the container).</summary>
        internal bool HasInstance { get; set; }

        /// <summary>The component's object: the one given, or the one built on first resolve (null before).</summary>
        public object Instance { get; internal set; }

        /// <summary>True when this component can be handed out as a value of the given type.</summary>
        internal bool Fits(Type type)
        {
            if (type.IsAssignableFrom(ServiceType))
                return true;
            if (Instance != null)
                return type.IsInstanceOfType(Instance);
            return ImplementationType != null && type.IsAssignableFrom(ImplementationType);
        }
    }
}
