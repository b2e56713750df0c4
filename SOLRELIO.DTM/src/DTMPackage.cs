using System.IO;
using System.Reflection;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The installed package of a DTM, named by its AssemblyPackageInformation: the package's files
    /// (registry, configurations, language files, DTM information) lie in the folder of the package's
    /// name beside the DTM; the assemblies the configurations name lie beside the DTM itself.
    /// </summary>
    public class DTMPackage : IDPIPackage
    {
        private readonly AssemblyPackageInformation _Information;
        private readonly string _PackagePath;
        private readonly ILogger _Log;

        public DTMPackage(AssemblyPackageInformation information, ILogger logger)
        {
            _Information = information;
            _PackagePath = Path.Combine(information.Path, information.Name);
            _Log = logger;
        }

        public AssemblyPackageInformation Information
        {
            get { return _Information; }
        }

        /// <summary>
        /// The folder the DTM is installed in.
        /// </summary>
        public string ApplicationPath
        {
            get { return _Information.Path; }
        }

        /// <summary>
        /// Opens a file of the package; null when the package has no such file.
        /// </summary>
        public Stream GetFileStream(string fileName)
        {
            string path = GetFileAbsoultePath(fileName);
            if (!File.Exists(path))
            {
                _Log.Error("DTMPackage::GetFileStream: the package holds no file " + fileName);
                return null;
            }
            return File.OpenRead(path);
        }

        /// <summary>
        /// A file of the package when the package holds it, else an assembly beside the DTM (named with
        /// or without ".dll"), else the path the file would have in the package.
        /// </summary>
        public string GetFileAbsoultePath(string fileName)
        {
            string packageFile = Path.Combine(_PackagePath, fileName);
            if (File.Exists(packageFile))
            {
                return packageFile;
            }

            string dtmFile = Path.Combine(_Information.Path, fileName);
            if (File.Exists(dtmFile) || File.Exists(dtmFile + ".dll"))
            {
                return dtmFile;
            }
            return packageFile;
        }

        /// <summary>
        /// The full name of an assembly beside the DTM, so Assembly.Load finds it; the name as given
        /// when there is none.
        /// </summary>
        public string GetAssemblyFullName(string assemblyName)
        {
            string file = Path.Combine(_Information.Path, assemblyName + ".dll");
            return File.Exists(file) ? AssemblyName.GetAssemblyName(file).FullName : assemblyName;
        }
    }
}
