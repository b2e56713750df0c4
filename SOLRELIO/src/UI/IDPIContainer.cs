using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The application's dependency container: instances and type mappings are registered and
    /// resolved through it.
    /// </summary>
    public interface IDPIContainer
    {
        T Resolve<T>();

        void RegisterInstance<T>(T instance);

        void RegisterInstance<T>(string name, T instance);

        void RegisterTypeWithLifetimeManager(Type from, Type to);
    }
}
