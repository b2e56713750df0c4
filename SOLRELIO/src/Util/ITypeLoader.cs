using System;
using System.Reflection;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Loads types named "Namespace.Class, Assembly" from the assemblies of the application package.
    /// </summary>
    public interface ITypeLoader
    {
        /// <summary>
        /// Returns the type, or null when it cannot be loaded.
        /// </summary>
        Type LoadType(string path);

        void Load(string path, out Type loadedType, out Assembly loadedAssembly);

        void LoadFrom(string path, out Type loadedType, out Assembly loadedAssembly);
    }
}
