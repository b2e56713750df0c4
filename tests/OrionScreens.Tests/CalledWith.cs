using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace OrionScreens.Tests
{
    /// <summary>
    /// The string literals a class passes to a method of a given name (GetControl("x"), AddMethodPath("x"),
    /// LaunchUseCase("x", ...)), read from the IL of its methods and of the lambdas and nested types it holds: the
    /// names the screens' code looks up at run time. The IL is read from the assembly file (Mono.Cecil), as methods
    /// with WPF locals can't give their body through reflection under Mono.
    /// </summary>
    internal static class CalledWith
    {
        private static readonly Dictionary<string, ModuleDefinition> Modules = new Dictionary<string, ModuleDefinition>();

        public static TypeDefinition Definition(Type type)
        {
            ModuleDefinition module;
            if (!Modules.TryGetValue(type.Assembly.Location, out module))
            {
                DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
                resolver.AddSearchDirectory(System.IO.Path.GetDirectoryName(type.Assembly.Location));
                module = ModuleDefinition.ReadModule(type.Assembly.Location, new ReaderParameters { AssemblyResolver = resolver });
                Modules[type.Assembly.Location] = module;
            }
            return module.GetType(type.FullName.Replace('+', '/'));
        }

        /// <summary>
        /// The class derives from (or implements) the type of that full name, read from the metadata without
        /// loading the class (a class with WPF fields can't be loaded under Mono).
        /// </summary>
        public static bool IsA(Type type, string fullName)
        {
            for (TypeDefinition t = Definition(type); t != null; t = t.BaseType == null ? null : t.BaseType.Resolve())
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
            TypeDefinition definition = Definition(type);
            List<string> found = new List<string>();
            foreach (TypeDefinition t in new[] { definition }.Concat(definition.NestedTypes))
            {
                foreach (MethodDefinition method in t.Methods.Where(m => m.HasBody))
                {
                    Scan(method.Body, methodName, found);
                }
            }
            return found.Distinct();
        }

        /// <summary>
        /// A string loaded at most two instructions before the call (the use case name before its popup type).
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
