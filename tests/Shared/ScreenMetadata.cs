using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Shared
{
    /// <summary>
    /// What the screens' assemblies declare, read from the assembly files (Mono.Cecil) without loading the classes: under
    /// Mono a class deriving from a WPF type can't be loaded and methods with WPF locals can't give their body through
    /// reflection. Gives a class's base classes and the string literals its code passes to a method of a given name
    /// (GetControl("x"), AddMethodPath("x"), LaunchUseCase("x", ...)): the names the screens look up at run time.
    /// </summary>
    internal static class ScreenMetadata
    {
        private static readonly Dictionary<string, ModuleDefinition> Modules = new Dictionary<string, ModuleDefinition>();

        /// <summary>
        /// The module of the assembly file, or null when there is no such file.
        /// </summary>
        public static ModuleDefinition Module(string file)
        {
            ModuleDefinition module;
            if (!Modules.TryGetValue(file, out module))
            {
                if (File.Exists(file))
                {
                    DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
                    resolver.AddSearchDirectory(Path.GetDirectoryName(file));
                    module = ModuleDefinition.ReadModule(file, new ReaderParameters { AssemblyResolver = resolver });
                }
                Modules[file] = module;
            }
            return module;
        }

        public static TypeDefinition Definition(Type type)
        {
            return Definition(type.Assembly.Location, type.FullName);
        }

        public static TypeDefinition Definition(string file, string fullName)
        {
            ModuleDefinition module = Module(file);
            return module == null ? null : module.GetType(fullName.Replace('+', '/'));
        }

        /// <summary>
        /// The simple names of the class's base classes, nearest first; null when the assembly declares no such class.
        /// </summary>
        public static IList<string> BasesOf(string file, string fullName)
        {
            TypeDefinition type = Definition(file, fullName);
            if (type == null)
            {
                return null;
            }
            List<string> bases = new List<string>();
            for (TypeReference baseType = type.BaseType; baseType != null; )
            {
                bases.Add(baseType.Name);
                TypeDefinition resolved = Resolve(baseType);
                baseType = resolved == null ? null : resolved.BaseType;
            }
            return bases;
        }

        /// <summary>
        /// The class derives from (or implements) the type of that full name.
        /// </summary>
        public static bool IsA(Type type, string fullName)
        {
            for (TypeDefinition t = Definition(type); t != null; t = t.BaseType == null ? null : Resolve(t.BaseType))
            {
                if (t.FullName == fullName || t.Interfaces.Any(i => i.InterfaceType.FullName == fullName))
                {
                    return true;
                }
            }
            return false;
        }

        public static IEnumerable<string> Strings(Type type, string methodName)
        {
            return Strings(new[] { Definition(type) }, methodName);
        }

        /// <summary>
        /// The literals passed to the method by any class of the assembly file.
        /// </summary>
        public static IEnumerable<string> Strings(string file, string methodName)
        {
            ModuleDefinition module = Module(file);
            return module == null ? Enumerable.Empty<string>() : Strings(module.Types, methodName);
        }

        /// <summary>
        /// The literals passed to the method by the class of that name in the assembly file (its nested classes
        /// included), outside the methods of the class named skip (and their lambdas).
        /// </summary>
        public static IEnumerable<string> Strings(string file, string fullName, string methodName, string skip = null)
        {
            TypeDefinition type = Definition(file, fullName);
            List<string> found = new List<string>();
            for (Queue<TypeDefinition> types = new Queue<TypeDefinition>(type == null ? new TypeDefinition[0] : new[] { type }); types.Count > 0; )
            {
                TypeDefinition t = types.Dequeue();
                t.NestedTypes.ToList().ForEach(types.Enqueue);
                foreach (MethodDefinition method in t.Methods.Where(m => m.HasBody && (skip == null || m.Name != skip && !m.Name.Contains("<" + skip + ">"))))
                {
                    Scan(method.Body, methodName, found);
                }
            }
            return found.Distinct();
        }

        private static IEnumerable<string> Strings(IEnumerable<TypeDefinition> types, string methodName)
        {
            List<string> found = new List<string>();
            foreach (TypeDefinition definition in types)
            {
                foreach (TypeDefinition t in new[] { definition }.Concat(definition.NestedTypes))
                {
                    foreach (MethodDefinition method in t.Methods.Where(m => m.HasBody))
                    {
                        Scan(method.Body, methodName, found);
                    }
                }
            }
            return found.Distinct();
        }

        private static TypeDefinition Resolve(TypeReference reference)
        {
            try
            {
                return reference.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return null;
            }
        }

        /// <summary>
        /// A string loaded at most three instructions before the call (the use case name before its popup type).
        /// </summary>
        private static void Scan(MethodBody body, string methodName, List<string> found)
        {
            string lastString = null;
            int sinceString = int.MaxValue;
            foreach (Instruction instruction in body.Instructions)
            {
                sinceString = sinceString == int.MaxValue ? sinceString : sinceString + 1;
                if (instruction.OpCode == OpCodes.Ldstr)
                {
                    lastString = (string)instruction.Operand;
                    sinceString = 0;
                }
                else if ((instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt) && sinceString <= 3
                    && ((MethodReference)instruction.Operand).Name == methodName)
                {
                    found.Add(lastString);
                }
            }
        }
    }
}
