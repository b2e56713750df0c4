/*
 * Resolves a Type from a "TypeName, AssemblyName" string, finding the assembly through the package
 * given to the constructor. Load asks the package for the assembly's full name and calls
 * Assembly.Load. LoadFrom asks the package for a file path, appends ".dll" and calls
 * Assembly.LoadFrom, and LoadType goes through LoadFrom. Failures inside the try are logged and
 * leave both outputs null instead of throwing.
 */
using System;
using System.Reflection;
using SOLRELIO.Core;

namespace SOLRELIO.Util
{
    public class TypeLoader : ITypeLoader
    {
        protected ILogger _Log;

        private IDPIPackage _Package;

        public IDPIPackage Package
        {
            get
            {
                return _Package;
            }
        }

        public TypeLoader(IDPIPackage package, ILogger logger)
        {
            _Log = logger;
            _Package = package;
        }

        /// <summary>
        /// Returns null when loading fails or the type is not found; the assembly found by LoadFrom
        /// is dropped.
        /// </summary>
        public Type LoadType(string path)
        {
            Type loadedType = null;
            Assembly loadedAssembly = null;
            LoadFrom(path, out loadedType, out loadedAssembly);
            return loadedType;
        }

        public void Load(string path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");
            loadedAssembly = null;
            loadedType = null;
            string assemblyName = string.Empty;
            try
            {
                // The string is split at every comma, but only the first two parts are used. A
                // string without a comma makes parts[1] throw IndexOutOfRangeException, which the
                // catch logs.
                string[] parts = path.Split(new char[]
                {
                    ','
                });
                string typeName = parts[0].Trim();
                assemblyName = parts[1].Trim();
                assemblyName = _Package.GetAssemblyFullName(assemblyName);
                loadedAssembly = Assembly.Load(assemblyName);
                // Assembly.GetType returns null for a name the assembly lacks, so loadedType can
                // be null while loadedAssembly is set.
                loadedType = loadedAssembly.GetType(typeName);
            }
            catch (Exception logException)
            {
                _Log.Exception("Could not find " + assemblyName + " Assembly. Exception : ", logException);
            }
        }

        public void LoadFrom(string path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");
            loadedAssembly = null;
            loadedType = null;
            string assemblyName = string.Empty;
            try
            {
                string[] parts = path.Split(new char[]
                {
                    ','
                });
                string typeName = parts[0].Trim();
                assemblyName = parts[1].Trim();
                string absolutePath = _Package.GetFileAbsoultePath(assemblyName);
                // The name in the string carries no extension; ".dll" is appended to whatever path
                // the package returns.
                string assemblyFile = absolutePath + ".dll";
                loadedAssembly = Assembly.LoadFrom(assemblyFile);
                loadedType = loadedAssembly.GetType(typeName);
            }
            catch (Exception logException)
            {
                _Log.Exception("LoadFrom Could not find " + assemblyName + " Assembly. Exception : ", logException);
            }
        }
    }
}
