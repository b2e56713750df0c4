namespace SOLRELIO.Common
{
    using InversionOfControl;
    using SOLRELIO.Util;
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Provides a common place to access Components across the Application 
    /// using RegisterComponent and GetComponent. Components will be by default singleton components.
    /// </summary>
    public class ObjectRegistry
    {
        #region --- Fields ---
        /// <summary>
        /// Represents the Component Container which is a singleton object.
        /// </summary>
        private static CompactContainer _Container = new CompactContainer();
        #endregion

        /// <summary>
        /// Registers the compontent service.
        ///  Register the given component and object instance with the registry container. 
        /// This will be a singleton component
        /// </summary>
        /// <param name="objInstance">The object instance.</param>
        public static void RegisterComponentInstance(string name, Type type, object objInstance)
        {
            // A failed registration, such as a duplicate name, is ignored, so callers cannot tell
            // whether the instance was added.
            try
            {
                _Container.AddComponentInstance(name, type, objInstance);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Results follow the order returned by the container, and the cast throws if a registered
        /// instance is not a T.
        /// </summary>
        public static List<T> GetAll<T>()
        {
            List<ComponentInfo> componentList = _Container.Components.GetAllImplementorsFor(typeof(T));

            List<T> retList = new List<T>();

            foreach(ComponentInfo comp in componentList)
            {
                retList.Add((T) comp.Instance);
            }

            return retList;
        }

        /// <summary>
        /// Gets the given object reference. This will be a singleton component.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static object GetComponent(string name, Type type)
        {
            // Unlike register and remove, resolve failures are not caught and reach the caller.
            return _Container.Resolve(name, type);
        }

        /// <summary>
        /// Removes the component from the Container.
        /// </summary>
        /// <param name="type">The type.</param>
        public static void RemoveComponentInstance(string name, Type type)
        {
            // Removal errors, including an unknown name, are ignored.
            try
            {
                _Container.RemoveComponent(name, type);
            }
            catch(Exception)
            {
                
            }
        }
    }
}
