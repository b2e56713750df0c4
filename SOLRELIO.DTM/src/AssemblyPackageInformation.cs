namespace SOLRELIO.Core
{
    /// <summary>
    /// Names the package of a DTM: the package assembly's name, version and public key token, and the
    /// folder the DTM is installed in. The package's files are looked up through DTMPackage.
    /// </summary>
    public class AssemblyPackageInformation
    {
        public AssemblyPackageInformation(string name, string version, string publicKeyToken, string path)
        {
            Name = name;
            Version = version;
            PublicKeyToken = publicKeyToken;
            Path = path;
        }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public string PublicKeyToken { get; private set; }

        public string Path { get; private set; }
    }
}
