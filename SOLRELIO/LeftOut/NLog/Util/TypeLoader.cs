/*
 * Resolves a type from a "TypeName, AssemblyName" string using the paths held by an IDPIPackage.
 * Load asks the package for the assembly's full name and loads it by name. LoadFrom asks for the
 * file's absolute path, appends ".dll" and loads that file. LoadType is LoadFrom without the
 * assembly output. A load failure is logged and leaves both out values null, and a missing type
 * leaves only loadedType null.
 */
using System;
using System.Reflection;
using SOLRELIO.Core;
using SOLRELIO.Util;
using NLog;

namespace SOLRELIO.Util
{
    public class TypeLoader : ITypeLoader
    {
        #region Fields
        /// <summary>
        /// Package which contain various paths extracted froma package.xml
        /// </summary>
        private IDPIPackage _Package;

        public IDPIPackage Package
        {
            get { return _Package; }
        }

        protected Logger _Log = LogManager.GetCurrentClassLogger();
        #endregion


        #region CTor
        /// <summary>
        /// Constructor
        /// </summary>
        public TypeLoader(IDPIPackage package, Logger logger)
        {
            // The logger passed in replaces the class logger created by the field initializer.
            _Log = logger;
            _Package = package;
        }
        #endregion

        #region Type loading helpers

        public Type LoadType(string path)
        {
            Type imLoadedType = null;
            Assembly Asm = null;
            LoadFrom(path, out imLoadedType, out Asm);
            return imLoadedType;
        }

        public void Load(String path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");

            loadedAssembly = null;
            loadedType = null;

            string assemblyName = string.Empty;
            try
            {
                // Example: "Ns.Widget, WidgetLib" gives type "Ns.Widget" and assembly "WidgetLib",
                // and any further tokens are ignored. Text without a comma makes tokens[1] throw,
                // which is caught and logged with an empty assembly name.
                string[] tokens = path.Split(',');
                //Parse 
                String contructorname = tokens[0].Trim();
                assemblyName = tokens[1].Trim();
                assemblyName = _Package.GetAssemblyFullName(assemblyName);

                // Load the assembly.
                loadedAssembly = Assembly.Load(assemblyName);
                // Assembly.GetType returns null rather than throwing when the assembly has no type
                // of that name, so callers must check loadedType.
                loadedType = loadedAssembly.GetType(contructorname);
            }
            catch (Exception e)
            {
                _Log.Error("Could not find " + assemblyName + " Assembly. Exception : " + e);
            }
        }

        public void LoadFrom(String path, out Type loadedType, out Assembly loadedAssembly)
        {
            Guard.StringNotNullOrEmpty(path, "path");

            loadedAssembly = null;
            loadedType = null;
            // Note: the loaded type 'path' are relative and not absolute..

            string assemblyName = string.Empty;
            try
            {
                string[] tokens = path.Split(',');

                //Parse 
                String contructorname = tokens[0].Trim();

                // Note: this works differently in .NETCF that it does in .NET (relative vs absolute path)
                // Note2: LoadFrom throws FileNotFound even if a process is running.
                assemblyName = tokens[1].Trim();

                string assemblyFullPath = _Package.GetFileAbsoultePath(assemblyName);
                // Example: "WidgetLib" becomes the absolute path the package returns for it,
                // followed by ".dll".
                string loadPath = assemblyFullPath + ".dll";

                // Load the assembly.
                loadedAssembly = Assembly.LoadFrom(loadPath);
                loadedType = loadedAssembly.GetType(contructorname);
            }
            catch (Exception e)
            {
                _Log.Error("LoadFrom Could not find " + assemblyName + " Assembly. Exception : " + e);
            }
        }

        #endregion
    }
}
