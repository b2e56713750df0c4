// Small working replacement for the outside library InversionOfControl (the container's component
// list, reached as CompactContainer.Components), written from this tree's callers.
namespace InversionOfControl
{
    using System;
    using System.Collections.Generic;

    public class ComponentCollection
    {
        private readonly List<ComponentInfo> _Components = new List<ComponentInfo>();

        internal object SyncRoot
        {
            get { return _Components; }
        }

        internal IEnumerable<ComponentInfo> All
        {
            get { return _Components; }
        }

        /// <summary>
        /// Lists, in order of registration, every component that can be handed out as the given type.
        /// </summary>
        public List<ComponentInfo> GetAllImplementorsFor(Type type)
        {
            lock (SyncRoot)
            {
                return _Components.FindAll(c => c.Fits(type));
            }
        }

        internal ComponentInfo Find(string name)
        {
            return _Components.Find(c => c.Name == name);
        }

        internal void Add(ComponentInfo component)
        {
            if (Find(component.Name) != null)
                throw new ArgumentException("A component named '" + component.Name + "' is already registered.");
            _Components.Add(component);
        }

        internal void Remove(ComponentInfo component)
        {
            _Components.Remove(component);
        }
    }
}
