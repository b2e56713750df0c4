using System.IO;

namespace SOLRELIO.Core
{
    /// <summary>
    /// The installed package of the application: resolves file names inside the package to
    /// streams and paths, and assembly names to their full names.
    /// </summary>
    public interface IDPIPackage
    {
        string ApplicationPath { get; }

        Stream GetFileStream(string fileName);

        string GetFileAbsoultePath(string fileName);

        string GetAssemblyFullName(string assemblyName);
    }
}
