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
            return Strings(type.Assembly.Location, type.FullName, methodName);
        }

        /// <summary>
        /// The class of that full name calls a method of that name (whatever its arguments, e.g. AddMethodPath with a path
        /// given by an enum value).
        /// </summary>
        public static bool Calls(string file, string fullName, string methodName)
        {
            TypeDefinition type = Definition(file, fullName);
            return type != null && new[] { type }.Concat(type.NestedTypes).SelectMany(t => t.Methods).Where(m => m.HasBody)
                .SelectMany(m => m.Body.Instructions).Any(i => (i.OpCode == OpCodes.Call || i.OpCode == OpCodes.Callvirt) && ((MethodReference)i.Operand).Name == methodName);
        }

        /// <summary>
        /// The literals passed to the method by any class of the assembly file.
        /// </summary>
        public static IEnumerable<string> Strings(string file, string methodName)
        {
            ModuleDefinition module = Module(file);
            return module == null ? Enumerable.Empty<string>() : module.Types.SelectMany(t => Strings(file, t.FullName, methodName)).Distinct();
        }

        /// <summary>
        /// The literals passed to the method by the class of that name in the assembly file (its nested classes
        /// included; none when there is no such class: for classes that can't be loaded under Mono), outside the methods
        /// of the class named skip (and their lambdas).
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

        private static readonly string[] ControllerItemMembers =
        {
            "GetItem", "GetValue", "SetValue", "SetUserValue", "GetItemValue", "SetHotItem", "ClearHotItem", "GetOrCreateBindableDataItem",
            "EnableItem", "DisableItem", "EnableItems", "DisableItems", "ShowItem", "HideItem", "EnableOrDisableItems", "ShowOrHideItems"
        };

        private static readonly string[] ItemTypes = { "Item", "ItemValue", "ItemIdentifier", "ItemResult", "ItemValueResult", "DataItem", "DataItemBase" };

        /// <summary>
        /// The item names the class, and the helper classes it creates, reads, writes or handles: the literals given to
        /// new Item(..), new ItemValue(..) or ItemValue.Name, to the widget controller's item members (GetItem, SetValue,
        /// EnableItems, ...), looked up in a result collection (Contains, this[..]) or compared with an item's Name.
        /// </summary>
        public static IEnumerable<string> ItemNames(Type type)
        {
            TypeDefinition definition = Definition(type);
            List<string> found = new List<string>();
            List<TypeDefinition> types = new List<TypeDefinition> { definition };
            for (int i = 0; i < types.Count; i++)
            {
                foreach (MethodDefinition method in types[i].Methods.Concat(types[i].NestedTypes.SelectMany(n => n.Methods)).Where(m => m.HasBody))
                {
                    IList<Instruction> code = method.Body.Instructions;
                    for (int at = 0; at < code.Count; at++)
                    {
                        MethodReference created = code[at].OpCode == OpCodes.Newobj ? (MethodReference)code[at].Operand : null;
                        TypeDefinition helper = created == null ? null : Resolve(created.DeclaringType);
                        if (helper != null && !types.Contains(helper) && helper.BaseType != null && helper.BaseType.FullName == "System.Object"
                            && !helper.Name.Contains("<") && helper.Module.Assembly.Name.Name != "SOLRELIO")
                        {
                            types.Add(helper);
                        }
                        if (code[at].OpCode == OpCodes.Ldstr && IsItemUse(code, at))
                        {
                            found.Add((string)code[at].Operand);
                        }
                    }
                }
            }
            return found.Distinct();
        }

        /// <summary>
        /// The literal at the index is an item name: the first call after it (past the building of a string array) takes
        /// it as one, or it is compared with an item's Name.
        /// </summary>
        private static bool IsItemUse(IList<Instruction> code, int at)
        {
            int next = at + 1;
            while (next < code.Count && (code[next].OpCode.Code == Code.Ldstr || code[next].OpCode.Code == Code.Dup || code[next].OpCode.Code == Code.Newarr
                || code[next].OpCode.Code == Code.Stelem_Ref || code[next].OpCode.Code == Code.Box || code[next].OpCode.Name.StartsWith("ldc.")))
            {
                next++;
            }
            MethodReference call = next < code.Count && (code[next].OpCode == OpCodes.Call || code[next].OpCode == OpCodes.Callvirt || code[next].OpCode == OpCodes.Newobj)
                ? (MethodReference)code[next].Operand : null;
            if (call == null)
            {
                return false;
            }
            string owner = call.DeclaringType.Name;
            if (call.Name == "op_Equality")
            {
                MethodReference before = at > 0 && (code[at - 1].OpCode == OpCodes.Call || code[at - 1].OpCode == OpCodes.Callvirt) ? (MethodReference)code[at - 1].Operand : null;
                return next == at + 1 && before != null && before.Name == "get_Name" && ItemTypes.Contains(before.DeclaringType.Name);
            }
            return (call.Name == ".ctor" && (owner == "Item" || owner == "ItemValue"))
                || (call.Name == "set_Name" && ItemTypes.Contains(owner))
                || (owner == "IWidgetController" && ControllerItemMembers.Contains(call.Name))
                || (owner == "KeyedCollection`2" && (call.Name == "Contains" || call.Name == "get_Item") && next == at + 1);
        }
    }
}
