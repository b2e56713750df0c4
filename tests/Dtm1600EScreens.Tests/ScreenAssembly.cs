using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace Dtm1600EScreens.Tests
{
    /// <summary>
    /// What an assembly of the screens declares, read from its metadata without loading it (under Mono a class deriving
    /// from a WPF type cannot be loaded): its classes with the chain of their base class names, and the use case names
    /// its code passes as literals to LaunchUseCase.
    /// </summary>
    internal sealed class ScreenAssembly
    {
        private static readonly Dictionary<short, OperandType> OperandTypes = typeof(OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(field => (OpCode)field.GetValue(null))
            .ToDictionary(code => code.Value, code => code.OperandType);

        private static readonly Dictionary<string, ScreenAssembly> Read = new Dictionary<string, ScreenAssembly>();

        private readonly Dictionary<string, string> _Bases = new Dictionary<string, string>();
        private readonly HashSet<string> _LaunchedUseCases = new HashSet<string>();

        private ScreenAssembly(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }
            using (PEReader peReader = new PEReader(File.OpenRead(file)))
            {
                MetadataReader reader = peReader.GetMetadataReader();
                foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                {
                    TypeDefinition type = reader.GetTypeDefinition(handle);
                    _Bases[FullName(reader, type)] = BaseName(reader, type.BaseType);
                    foreach (MethodDefinitionHandle methodHandle in type.GetMethods())
                    {
                        MethodDefinition method = reader.GetMethodDefinition(methodHandle);
                        if (method.RelativeVirtualAddress != 0)
                        {
                            ScanForUseCases(reader, peReader.GetMethodBody(method.RelativeVirtualAddress).GetILBytes());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The use case names passed as string literals to LaunchUseCase.
        /// </summary>
        public IEnumerable<string> LaunchedUseCases
        {
            get { return _LaunchedUseCases; }
        }

        public static ScreenAssembly Of(string file)
        {
            ScreenAssembly assembly;
            if (!Read.TryGetValue(file, out assembly))
            {
                assembly = new ScreenAssembly(file);
                Read[file] = assembly;
            }
            return assembly;
        }

        /// <summary>
        /// The names of the base classes of the class, nearest first, as far as this assembly declares them (the last
        /// one is a class of another assembly); null when the assembly declares no such class.
        /// </summary>
        public IList<string> BasesOf(string fullName)
        {
            if (!_Bases.ContainsKey(fullName))
            {
                return null;
            }
            List<string> bases = new List<string>();
            string current = fullName;
            while (_Bases.ContainsKey(current) && bases.Count < 20)
            {
                string baseName = _Bases[current];
                bases.Add(baseName.Substring(baseName.LastIndexOf('.') + 1));
                current = baseName;
            }
            return bases;
        }

        private void ScanForUseCases(MetadataReader reader, byte[] il)
        {
            string lastLiteral = null;
            int offset = 0;
            while (offset < il.Length)
            {
                short value = il[offset] == 0xFE ? (short)(0xFE00 | il[offset + 1]) : (short)il[offset];
                offset += il[offset] == 0xFE ? 2 : 1;
                OperandType operand;
                if (!OperandTypes.TryGetValue(value, out operand))
                {
                    return;
                }
                int token = operand == OperandType.InlineNone || operand == OperandType.ShortInlineBrTarget || operand == OperandType.ShortInlineI || operand == OperandType.ShortInlineVar || operand == OperandType.InlineSwitch || operand == OperandType.InlineVar || operand == OperandType.InlineI8 || operand == OperandType.InlineR
                    ? 0 : BitConverter.ToInt32(il, offset);
                if (value == OpCodes.Ldstr.Value)
                {
                    lastLiteral = reader.GetUserString(MetadataTokens.UserStringHandle(token & 0xFFFFFF));
                }
                else if (value == OpCodes.Call.Value || value == OpCodes.Callvirt.Value || value == OpCodes.Newobj.Value)
                {
                    if (MemberName(reader, token) == "LaunchUseCase" && lastLiteral != null)
                    {
                        _LaunchedUseCases.Add(lastLiteral);
                    }
                    lastLiteral = null;
                }
                offset += OperandSize(operand, il, offset);
            }
        }

        private static int OperandSize(OperandType operand, byte[] il, int offset)
        {
            switch (operand)
            {
                case OperandType.InlineNone:
                    return 0;
                case OperandType.ShortInlineBrTarget:
                case OperandType.ShortInlineI:
                case OperandType.ShortInlineVar:
                    return 1;
                case OperandType.InlineVar:
                    return 2;
                case OperandType.InlineI8:
                case OperandType.InlineR:
                    return 8;
                case OperandType.InlineSwitch:
                    return 4 + 4 * BitConverter.ToInt32(il, offset);
                default:
                    return 4;
            }
        }

        private static string MemberName(MetadataReader reader, int token)
        {
            EntityHandle handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.MemberReference:
                    return reader.GetString(reader.GetMemberReference((MemberReferenceHandle)handle).Name);
                case HandleKind.MethodDefinition:
                    return reader.GetString(reader.GetMethodDefinition((MethodDefinitionHandle)handle).Name);
                default:
                    return null;
            }
        }

        private static string FullName(MetadataReader reader, TypeDefinition type)
        {
            return reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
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
                    return FullName(reader, reader.GetTypeDefinition((TypeDefinitionHandle)baseType));
                case HandleKind.TypeReference:
                    TypeReference reference = reader.GetTypeReference((TypeReferenceHandle)baseType);
                    return reader.GetString(reference.Namespace) + "." + reader.GetString(reference.Name);
                default:
                    return string.Empty;
            }
        }
    }
}
