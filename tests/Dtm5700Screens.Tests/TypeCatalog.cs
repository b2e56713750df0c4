using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using SOLRELIO.Core;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// The classes an assembly of the package declares, read from its metadata without loading them (under Mono a
    /// class deriving from a WPF type cannot be loaded), each with the simple name of its direct base class.
    /// </summary>
    internal static class TypeCatalog
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Assemblies = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The simple name of the direct base class of "Namespace.Class, Assembly", or null when the package's assembly
        /// of that name declares no such class.
        /// </summary>
        internal static string BaseOf(IDPIPackage package, string typeName)
        {
            string[] parts = typeName.Split(',');
            if (parts.Length < 2)
            {
                return null;
            }
            Dictionary<string, string> types = Read(package.GetFileAbsoultePath(parts[1].Trim()) + ".dll");
            string baseName;
            return types.TryGetValue(parts[0].Trim(), out baseName) ? baseName : null;
        }

        private static Dictionary<string, string> Read(string file)
        {
            Dictionary<string, string> types;
            if (Assemblies.TryGetValue(file, out types))
            {
                return types;
            }
            types = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                using (PEReader peReader = new PEReader(File.OpenRead(file)))
                {
                    MetadataReader reader = peReader.GetMetadataReader();
                    foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                    {
                        TypeDefinition type = reader.GetTypeDefinition(handle);
                        string name = reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
                        types[name] = BaseName(reader, type.BaseType);
                    }
                }
            }
            Assemblies[file] = types;
            return types;
        }

        private static string BaseName(MetadataReader reader, EntityHandle baseType)
        {
            if (baseType.IsNil)
            {
                return string.Empty;
            }
            switch (baseType.Kind)
            {
                case HandleKind.TypeDefinition:
                    return reader.GetString(reader.GetTypeDefinition((TypeDefinitionHandle)baseType).Name);
                case HandleKind.TypeReference:
                    return reader.GetString(reader.GetTypeReference((TypeReferenceHandle)baseType).Name);
                default:
                    return string.Empty;
            }
        }
    }
}
