using System;



using InversionOfControl;
using System.Collections.Generic;


namespace SOLRELIO.Common
{
    /// <summary>
    /// A registry that provides access to  common objects.
    /// </summary>
    public class ObjectRegistry
    {

        /// <summary>
        /// One container shared by the whole process. All registrations are global.
        /// </summary>
        static CompactContainer _Container = new CompactContainer();
        /// <summary>
        /// Registers the component instance with the specified name.
        /// </summary>
        /// <param name="name">Name of the component.</param>
        /// <param name="type">Type of the component.</param>
        /// <param name="objInstance">Component instance.</param>
        public static void RegisterComponentInstance(string name, Type type, object objInstance)
        {
            // Failures are swallowed, so a duplicate or rejected registration returns without any
            // signal to the caller.
            try
            {
                _Container.AddComponentInstance(name, type, objInstance);                
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Lists all components that implement the given type
        /// </summary>
        public static List<T> GetAll<T>()
        {
            List<InversionOfControl.ComponentInfo> all = _Container.Components.GetAllImplementorsFor(typeof(T));
            List<T> objs = new List<T>();
            foreach (InversionOfControl.ComponentInfo ci in all)
            {

                // The cast throws InvalidCastException if a registered instance is not actually a
                // T.
                objs.Add((T)ci.Instance);
            }
            return objs;
        }


        /// <summary>
        /// Gets the component with the specified name.
        /// </summary>
        /// <param name="name">Name of the component whose instance is to be retrieved.</param>
        /// <param name="type">Type of the component.</param>
        /// <returns>Component instance.</returns>
        public static object GetComponent(string name, Type type)
        {
            // Unlike register and remove, resolve failures are not caught and reach the caller.
            return _Container.Resolve(name, type);
            
        }

        /// <summary>
        /// Removes the component with the specified name.
        /// </summary>
        /// <param name="name">Name of the component instance.</param>
        /// <param name="type">Type of the component.</param>
        public static void RemoveComponentInstance(string name, Type type)
        {
            try
            {
                _Container.RemoveComponent(name, type);                
            }
            catch(Exception)
            {
            }
        }
    }
    /// <summary>
    /// The operation context.
    /// </summary>
    public class OperationContext
    {
        #region Properties
        /// <summary>
        /// Defaults are 3 retries and priority 2. Each context gets a unique ID when it is
        /// constructed.
        /// </summary>
        private int _NumberOfRetry = 3;
        public int NumberOfRetry
        {
            get { return _NumberOfRetry; }
            set { _NumberOfRetry = value; }
        }
        private int _RetryAttempted = 0;
        public int RetryAttempted
        {
            get { return _RetryAttempted; }
            set { _RetryAttempted = value; }
        }
        private int _priority = 2;
      
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        public string SessionID { get; set; }
        private string _ID = System.Guid.NewGuid().ToString();
        /// <summary>
        /// Gets the operation id.
        /// </summary>
        public string ID
        {
            get { return _ID; }
        }
        #endregion
    }
}
