using System;
using System.Collections.Generic;
using System.Globalization;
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
        private static readonly Dictionary<string, NameFlow> Flows = new Dictionary<string, NameFlow>();

        /// <summary>
        /// Where the names the code of the assembly files holds go (walked once per set of files).
        /// </summary>
        public static NameFlow Flow(params string[] files)
        {
            NameFlow flow;
            if (!Flows.TryGetValue(string.Join("|", files), out flow))
            {
                Flows[string.Join("|", files)] = flow = new NameFlow(files.Select(Module).Where(m => m != null));
            }
            return flow;
        }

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
            return IsA(Definition(type), fullName);
        }

        public static bool IsA(TypeDefinition type, string fullName)
        {
            for (TypeDefinition t = type; t != null; t = t.BaseType == null ? null : Resolve(t.BaseType))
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

        /// <summary>
        /// The definition of the reference, or null when its assembly can't be found.
        /// </summary>
        internal static TypeDefinition Resolve(TypeReference reference)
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

        internal static MethodDefinition Resolve(MethodReference reference)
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
            if (call.Name == "op_Equality")
            {
                MethodReference before = at > 0 && (code[at - 1].OpCode == OpCodes.Call || code[at - 1].OpCode == OpCodes.Callvirt) ? (MethodReference)code[at - 1].Operand : null;
                return next == at + 1 && before != null && before.Name == "get_Name" && ItemTypes.Contains(before.DeclaringType.Name);
            }
            return IsItemLookup(call) && (call.DeclaringType.Name != "KeyedCollection`2" || next == at + 1);
        }

        /// <summary>
        /// The method takes an item name: new Item(..), new ItemValue(..), an item's Name, the widget controller's item
        /// members, a result collection's Contains and this[..].
        /// </summary>
        public static bool IsItemLookup(MethodReference call)
        {
            string owner = call.DeclaringType.Name;
            return (call.Name == ".ctor" && (owner == "Item" || owner == "ItemValue"))
                || (call.Name == "set_Name" && ItemTypes.Contains(owner))
                || (owner == "IWidgetController" && ControllerItemMembers.Contains(call.Name))
                || (owner == "KeyedCollection`2" && (call.Name == "Contains" || call.Name == "get_Item"));
        }
    }

    /// <summary>
    /// Where the names a set of assemblies' code holds go: one walk of each method's code (its evaluation stack followed,
    /// branches joined, to a fixed point over all methods) that follows every string literal through locals, fields
    /// (static or instance), arrays and collections, returns and the parameters of the assemblies' own methods (a helper's
    /// argument) to the calls of other assemblies' methods that take it (GetControl, GetItem, ...); what such a call
    /// returns to the casts (as T) and members applied to it; and the Name of an EnumDataItem and each string parameter to
    /// the literals they are compared with (==, Equals, a switch, the keys of a dictionary or a list's items); the names
    /// string.Format builds from literals and a counting loop's index; the items whose value is read as a number or a Bool.
    /// </summary>
    internal sealed class NameFlow
    {
        /// <summary>
        /// The literal Name of the class Owner reaches the parameter of Call (Created: of a new object); Literal when written
        /// at the call (or in an array built there); Guard: the widget names the code holding it runs under (Runs).
        /// </summary>
        public sealed class Use
        {
            public string Owner, Name, Guard;
            public MethodReference Call;
            public int Parameter;
            public bool Created, Literal;
        }

        /// <summary>
        /// What Lookup returned for the Name (of the class Owner) is cast to the type Kind (Member null) or given to the
        /// Member of the type Kind (the type it was cast to, else the member's).
        /// </summary>
        public sealed class Result
        {
            public string Owner, Name, Guard, Lookup, Kind, Member;
        }

        /// <summary>
        /// The atoms a value holds, by their first character: L literal at its call, l literal held (owner, name, guard), A
        /// array or collection built at its call, a one held (site), R result of a lookup (lookup, owner, name, guard, the
        /// string local that gave the name), C such a result cast (type, then as R), E an EnumDataItem, N the Name of an
        /// EnumDataItem, P a string parameter (method, index), V a string local, W the widget's Name, B a comparison the
        /// code branches on: the widget's Name with a literal (=name, !name) or a string local with one (~local:name), K the
        /// index of a counting loop (first:last), D the value of what a lookup returned, or its text (owner, name, guard).
        /// </summary>
        private const char Sep = '\u0001';

        private readonly Dictionary<string, MethodDefinition> _Methods = new Dictionary<string, MethodDefinition>();
        private readonly Dictionary<string, TypeDefinition> _Types = new Dictionary<string, TypeDefinition>();
        private readonly Dictionary<string, HashSet<string>> _Slots = new Dictionary<string, HashSet<string>>();
        private readonly HashSet<string> _Seen = new HashSet<string>();
        private bool _Changed;
        private string _Guard = "";

        public readonly List<Use> Uses = new List<Use>();
        public readonly List<Result> Results = new List<Result>();

        /// <summary>
        /// The literals (owner, name) compared with the Name of an EnumDataItem.
        /// </summary>
        public readonly List<string[]> ComparedWithEnumItemName = new List<string[]>();

        private readonly List<string[]> _ComparedWithParameter = new List<string[]>();

        /// <summary>
        /// The names (owner, name, guard) whose looked-up item's value the code parses as a number from its text
        /// (ushort.TryParse, Convert.ToInt16 of a string) or whose text it compares with a number's.
        /// </summary>
        public readonly List<string[]> ReadAsNumber = new List<string[]>();

        /// <summary>
        /// The names whose looked-up item's value the code reads as a Bool (Convert.ToBoolean, bool.Parse, its text compared
        /// with "True" or "False").
        /// </summary>
        public readonly List<string[]> ReadAsBool = new List<string[]>();

        private readonly Dictionary<string, int[]> _Loops = new Dictionary<string, int[]>();

        public NameFlow(IEnumerable<ModuleDefinition> modules)
        {
            foreach (TypeDefinition type in modules.SelectMany(m => m.Types))
            {
                _Types[type.FullName] = type;
            }
            foreach (MethodDefinition method in modules.SelectMany(m => m.GetTypes()).SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                _Methods[method.FullName] = method;
            }
            do
            {
                _Changed = false;
                foreach (MethodDefinition method in _Methods.Values)
                {
                    Walk(method);
                }
            }
            while (_Changed);
        }

        /// <summary>
        /// The classes of the assemblies that run when these do: they, and the classes their code (their nested classes'
        /// included) or their base classes name, and so on.
        /// </summary>
        public HashSet<string> Reached(IEnumerable<string> classes)
        {
            HashSet<string> reached = new HashSet<string>();
            for (Queue<string> queue = new Queue<string>(classes); queue.Count > 0; )
            {
                string name = queue.Dequeue();
                TypeDefinition type;
                if (!_Types.TryGetValue(name, out type) || !reached.Add(name))
                {
                    continue;
                }
                IEnumerable<TypeDefinition> types = new[] { type }.Concat(type.NestedTypes).Concat(type.NestedTypes.SelectMany(n => n.NestedTypes));
                foreach (TypeReference used in types.Select(t => t.BaseType).Where(b => b != null).Concat(types.SelectMany(t => t.Methods).Where(m => m.HasBody)
                    .SelectMany(m => m.Body.Instructions).Select(i => i.Operand is MemberReference && !(i.Operand is TypeReference) ? ((MemberReference)i.Operand).DeclaringType : i.Operand as TypeReference)
                    .Where(t => t != null)))
                {
                    TypeReference outer = used.GetElementType();
                    while (outer.DeclaringType != null)
                    {
                        outer = outer.DeclaringType;
                    }
                    queue.Enqueue(outer.FullName);
                }
            }
            return reached;
        }

        /// <summary>
        /// The literals (owner, name) the string parameter of that index of the method is compared with.
        /// </summary>
        public IEnumerable<string[]> ComparedWith(MethodDefinition method, int parameter)
        {
            string marker = "P" + method.FullName + Sep + (parameter + (method.HasThis ? 1 : 0));
            return _ComparedWithParameter.Where(c => c[0] == marker).Select(c => new[] { c[1], c[2] });
        }

        private void Record<T>(List<T> list, string key, T record)
        {
            if (_Seen.Add(key))
            {
                list.Add(record);
                _Changed = true;
            }
        }

        private HashSet<string> Slot(string key)
        {
            HashSet<string> slot;
            if (!_Slots.TryGetValue(key, out slot))
            {
                _Slots[key] = slot = new HashSet<string>();
            }
            return slot;
        }

        /// <summary>
        /// Keeps the atoms in the slot; once held, a literal or collection is no longer at its call (unless kept so: the
        /// items of an array built at its call).
        /// </summary>
        private void Store(string key, IEnumerable<string> atoms, bool asIs = false)
        {
            HashSet<string> slot = Slot(key);
            foreach (string atom in atoms.ToList())
            {
                string held = asIs || (atom[0] != 'L' && atom[0] != 'A') ? atom : char.ToLower(atom[0]) + atom.Substring(1);
                _Changed |= slot.Add(held);
            }
        }

        private static IEnumerable<string> Held(IEnumerable<string> atoms)
        {
            return atoms.Select(a => a[0] == 'L' || a[0] == 'A' ? char.ToLower(a[0]) + a.Substring(1) : a);
        }

        private IEnumerable<string> Items(IEnumerable<string> value, string slot = "c")
        {
            return value.Where(a => a[0] == 'A' || a[0] == 'a').SelectMany(a => Slot(slot + a.Substring(1)).ToList());
        }

        private static bool IsEnumItem(TypeReference type)
        {
            return type.FullName == "SOLRELIO.Data.EnumDataItem";
        }

        private static bool TakesName(TypeReference type)
        {
            return type.IsGenericParameter || type.FullName == "System.String" || type.FullName == "System.String[]"
                || type.FullName == "System.Collections.Generic.IEnumerable`1<System.String>";
        }

        /// <summary>
        /// Walks the method's code from each entry, joining the stacks where branches meet; a branch on the widget's Name
        /// compared with a literal guards the code it leads to (the literals loaded there hold the guard).
        /// </summary>
        private void Walk(MethodDefinition method)
        {
            IList<Instruction> code = method.Body.Instructions;
            Dictionary<Instruction, int> at = new Dictionary<Instruction, int>();
            for (int i = 0; i < code.Count; i++)
            {
                at[code[i]] = i;
            }
            List<HashSet<string>>[] states = new List<HashSet<string>>[code.Count];
            HashSet<string>[] guards = new HashSet<string>[code.Count];
            Queue<int> work = new Queue<int>();
            Action<int, List<HashSet<string>>, IEnumerable<string>> flowTo = (to, stack, guard) =>
            {
                List<HashSet<string>> state = states[to];
                HashSet<string> joined = state == null ? new HashSet<string>(guard) : Join(guards[to], guard);
                bool grew = state == null || !joined.SetEquals(guards[to]);
                guards[to] = joined;
                states[to] = state = state ?? stack.Select(v => new HashSet<string>()).ToList();
                for (int i = 0; i < Math.Min(state.Count, stack.Count); i++)
                {
                    if (!state[i].IsSupersetOf(stack[i]))
                    {
                        state[i] = new HashSet<string>(state[i].Union(stack[i]));
                        grew = true;
                    }
                }
                if (grew)
                {
                    work.Enqueue(to);
                }
            };
            flowTo(0, new List<HashSet<string>>(), new string[0]);
            foreach (ExceptionHandler handler in method.Body.ExceptionHandlers)
            {
                bool caught = handler.HandlerType == ExceptionHandlerType.Catch || handler.HandlerType == ExceptionHandlerType.Filter;
                flowTo(at[handler.HandlerStart], caught ? new List<HashSet<string>> { new HashSet<string>() } : new List<HashSet<string>>(), new string[0]);
                if (handler.FilterStart != null)
                {
                    flowTo(at[handler.FilterStart], new List<HashSet<string>> { new HashSet<string>() }, new string[0]);
                }
            }
            while (work.Count > 0)
            {
                int i = work.Dequeue();
                List<HashSet<string>> stack = new List<HashSet<string>>(states[i]);
                Instruction instruction = code[i];
                string name = instruction.OpCode.Code.ToString();
                string[] test = name.StartsWith("Br") && (name.Contains("true") || name.Contains("false")) && stack.Count > 0
                    ? stack[stack.Count - 1].Where(a => a[0] == 'B').ToArray() : new string[0];
                string met = test.Length != 1 ? null : test[0].Substring(1);
                string taken = name.Contains("true") ? met : Negate(met), passed = name.Contains("true") ? Negate(met) : met;
                HashSet<string> guard = guards[i];
                Step(method, instruction, stack, string.Join(",", guard.OrderBy(g => g)));
                FlowControl flow = instruction.OpCode.FlowControl;
                if (flow == FlowControl.Branch || flow == FlowControl.Cond_Branch)
                {
                    foreach (Instruction target in instruction.Operand as Instruction[] ?? new[] { (Instruction)instruction.Operand })
                    {
                        flowTo(at[target], new List<HashSet<string>>(stack), taken == null ? guard : guard.Concat(new[] { taken }));
                    }
                }
                if (flow != FlowControl.Branch && flow != FlowControl.Return && flow != FlowControl.Throw && i + 1 < code.Count)
                {
                    flowTo(i + 1, stack, passed == null ? guard : guard.Concat(new[] { passed }));
                }
            }
        }

        /// <summary>
        /// The code under the guard runs in the widget of that name (in some widget, when none is named). A guard holds
        /// =widget or !widget (the widget's Name compared with a literal) and ~local:value|value (a string local equal to
        /// one of the literals).
        /// </summary>
        public static bool Runs(string guard, string widget)
        {
            return widget == null || guard.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Where(g => g[0] != '~').All(g => (g.Substring(1) == widget) == (g[0] == '='));
        }

        private static string Negate(string condition)
        {
            return condition == null || condition[0] == '~' ? null : (condition[0] == '=' ? "!" : "=") + condition.Substring(1);
        }

        /// <summary>
        /// Where two paths meet, what holds on both: their common conditions, and a local equal to a literal of either.
        /// </summary>
        private static HashSet<string> Join(HashSet<string> one, IEnumerable<string> other)
        {
            HashSet<string> joined = new HashSet<string>(one.Intersect(other));
            foreach (IGrouping<string, string> local in one.Concat(other.Except(one)).Where(g => g[0] == '~' && !joined.Contains(g)).GroupBy(g => g.Substring(0, g.IndexOf(':'))))
            {
                if (one.Any(g => g.StartsWith(local.Key + ":")) && other.Any(g => g.StartsWith(local.Key + ":")))
                {
                    joined.RemoveWhere(g => g.StartsWith(local.Key + ":"));
                    joined.Add(local.Key + ":" + string.Join("|", local.SelectMany(g => g.Substring(g.IndexOf(':') + 1).Split('|')).Distinct().OrderBy(v => v)));
                }
            }
            return joined;
        }

        private void Step(MethodDefinition method, Instruction instruction, List<HashSet<string>> stack, string guard)
        {
            _Guard = guard;
            Func<HashSet<string>> pop = () =>
            {
                HashSet<string> top = stack.Count == 0 ? new HashSet<string>() : stack[stack.Count - 1];
                if (stack.Count > 0)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                return top;
            };
            Action<IEnumerable<string>> push = atoms => stack.Add(new HashSet<string>(atoms));
            string key = method.FullName;
            object operand = instruction.Operand;
            Code code = instruction.OpCode.Code;
            string name = code.ToString();
            if (code == Code.Ldstr)
            {
                TypeDefinition owner = method.DeclaringType;
                while (owner.DeclaringType != null)
                {
                    owner = owner.DeclaringType;
                }
                push(new[] { "L" + owner.FullName + Sep + (string)operand + Sep + guard });
            }
            else if (name.StartsWith("Ldarg") || name.StartsWith("Starg"))
            {
                int index = operand is ParameterDefinition ? ((ParameterDefinition)operand).Index + (method.HasThis ? 1 : 0) : name[name.Length - 1] - '0';
                int parameter = index - (method.HasThis ? 1 : 0);
                TypeReference type = parameter < 0 ? method.DeclaringType : method.Parameters[parameter].ParameterType;
                if (name.StartsWith("Starg"))
                {
                    Store("p" + key + Sep + index, pop());
                    return;
                }
                List<string> value = Slot("p" + key + Sep + index).ToList();
                if (type.FullName == "System.String")
                {
                    value.Add("P" + key + Sep + index);
                }
                if (IsEnumItem(type))
                {
                    value.Add("E");
                }
                push(value);
            }
            else if (name.StartsWith("Ldloc") || name.StartsWith("Stloc"))
            {
                int index = operand is VariableDefinition ? ((VariableDefinition)operand).Index : name[name.Length - 1] - '0';
                if (name.StartsWith("Stloc"))
                {
                    Store("v" + key + Sep + index, pop());
                    return;
                }
                TypeReference type = method.Body.Variables[index].VariableType;
                int[] loop = type.FullName == "System.Int32" ? Loop(method, index) : null;
                push(Slot("v" + key + Sep + index).Concat(IsEnumItem(type) ? new[] { "E" } : type.FullName == "System.String" ? new[] { "V" + key.GetHashCode() + "." + index } : new string[0])
                    .Concat(loop == null ? new string[0] : new[] { "K" + loop[0] + ":" + loop[1] }));
            }
            else if (code == Code.Ldfld || code == Code.Ldflda || code == Code.Ldsfld || code == Code.Ldsflda)
            {
                if (code == Code.Ldfld || code == Code.Ldflda)
                {
                    pop();
                }
                FieldReference field = (FieldReference)operand;
                push(Slot("f" + field.FullName).Concat(IsEnumItem(field.FieldType) ? new[] { "E" } : new string[0]));
            }
            else if (code == Code.Stfld || code == Code.Stsfld)
            {
                HashSet<string> value = pop();
                if (code == Code.Stfld)
                {
                    pop();
                }
                Store("f" + ((FieldReference)operand).FullName, value);
            }
            else if (code == Code.Newarr)
            {
                pop();
                push(new[] { "A" + key + Sep + instruction.Offset });
            }
            else if (name.StartsWith("Stelem"))
            {
                HashSet<string> value = pop();
                pop();
                foreach (string array in pop().Where(a => a[0] == 'A' || a[0] == 'a'))
                {
                    Store("c" + array.Substring(1), value, true);
                }
            }
            else if (name.StartsWith("Ldelem"))
            {
                pop();
                push(Held(Items(pop())));
            }
            else if (code == Code.Dup)
            {
                HashSet<string> top = pop();
                stack.Add(top);
                stack.Add(top);
            }
            else if (code == Code.Isinst || code == Code.Castclass)
            {
                HashSet<string> value = pop();
                string kind = ((TypeReference)operand).FullName;
                Cast(value, kind, null);
                push(value.Select(a => a[0] == 'R' || a[0] == 'C' ? "C" + kind + Sep + a.Substring(a[0] == 'R' ? 1 : a.IndexOf(Sep) + 1) : a)
                    .Concat(IsEnumItem((TypeReference)operand) ? new[] { "E" } : new string[0]));
            }
            else if (code == Code.Box || code == Code.Unbox_Any)
            {
                push(pop());
            }
            else if (code == Code.Call || code == Code.Callvirt || code == Code.Newobj)
            {
                Call(key, (MethodReference)operand, code == Code.Newobj, instruction.Offset, pop, push);
            }
            else if (code == Code.Ret)
            {
                if (method.ReturnType.FullName != "System.Void")
                {
                    Store("r" + key, pop());
                }
            }
            else
            {
                OpCode op = instruction.OpCode;
                string pops = op.StackBehaviourPop.ToString();
                if (op.StackBehaviourPop == StackBehaviour.PopAll)
                {
                    stack.Clear();
                }
                else if (op.StackBehaviourPop == StackBehaviour.Varpop)
                {
                    CallSite site = (CallSite)operand;
                    for (int i = 0; i < site.Parameters.Count + (site.HasThis ? 2 : 1); i++)
                    {
                        pop();
                    }
                }
                else
                {
                    for (int i = 0; i < (pops == "Pop0" ? 0 : pops.Split('_').Length); i++)
                    {
                        pop();
                    }
                }
                int pushes = op.StackBehaviourPush == StackBehaviour.Push0 ? 0 : op.StackBehaviourPush == StackBehaviour.Push1_push1 ? 2 : 1;
                if (op.StackBehaviourPush == StackBehaviour.Varpush && ((CallSite)operand).ReturnType.FullName == "System.Void")
                {
                    pushes = 0;
                }
                for (int i = 0; i < pushes; i++)
                {
                    push(new string[0]);
                }
            }
        }

        /// <summary>
        /// The results of lookups in the value are cast to the type, or given to the member of it.
        /// </summary>
        private void Cast(IEnumerable<string> value, string kind, string member)
        {
            string[] values = _Guard.Split(',').Where(g => g.StartsWith("~")).ToArray();
            foreach (string[] result in value.Where(a => a[0] == 'R' || (a[0] == 'C' && member != null)).Select(a => a.Substring(1).Split(Sep)))
            {
                int at = result.Length - 5;
                if (values.Any(g => g.StartsWith("~" + result[at + 4] + ":") && !g.Substring(g.IndexOf(':') + 1).Split('|').Contains(result[at + 2])))
                {
                    continue;
                }
                string cast = at == 1 ? result[0] : kind;
                Record(Results, "R" + string.Join("|", result) + "|" + cast + "|" + member, new Result { Lookup = result[at], Owner = result[at + 1], Name = result[at + 2], Guard = result[at + 3], Kind = cast, Member = member });
            }
        }

        /// <summary>
        /// Literals of one side compared with the Name of an EnumDataItem or a string parameter on the other; an item's value
        /// compared with a number's text or a Bool's.
        /// </summary>
        private void Compare(IEnumerable<string> one, IEnumerable<string> other)
        {
            double number;
            foreach (IEnumerable<string>[] side in new[] { new[] { one, other }, new[] { other, one } })
            {
                if (side[1].Any(a => (a[0] == 'L' || a[0] == 'l') && double.TryParse(a.Substring(1).Split(Sep)[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number)))
                    side[0].Where(a => a[0] == 'D').ToList().ForEach(value => Record(ReadAsNumber, "#" + value, value.Substring(1).Split(Sep)));
                if (side[1].Any(a => (a[0] == 'L' || a[0] == 'l') && new[] { "true", "false" }.Contains(a.Substring(1).Split(Sep)[1].ToLowerInvariant())))
                    side[0].Where(a => a[0] == 'D').ToList().ForEach(value => Record(ReadAsBool, "?" + value, value.Substring(1).Split(Sep)));
            }
            foreach (string[] pair in new[] { new[] { one, other }, new[] { other, one } }.Select(p => new[] { p[0].ToList(), p[1].ToList() })
                .SelectMany(p => p[0].Where(m => m[0] == 'N' || m[0] == 'P').SelectMany(m => p[1].Where(a => a[0] == 'L' || a[0] == 'l').Select(a => new[] { m, a }))))
            {
                string[] literal = pair[1].Substring(1).Split(Sep);
                Record(pair[0] == "N" ? ComparedWithEnumItemName : _ComparedWithParameter, "C" + pair[0] + Sep + pair[1].Substring(1),
                    pair[0] == "N" ? literal : new[] { pair[0], literal[0], literal[1] });
            }
        }

        private static readonly string[] Numbers = { "Byte", "SByte", "Int16", "UInt16", "Int32", "UInt32", "Int64", "UInt64", "Single", "Double", "Decimal" };

        /// <summary>
        /// The method reads a number from a string: a number type's Parse or TryParse, Convert.ToInt16(string) and the like.
        /// </summary>
        private static bool ParsesNumber(MethodReference call)
        {
            return call.DeclaringType.Namespace == "System" && call.Parameters.Count > 0 && call.Parameters[0].ParameterType.FullName == "System.String"
                && ((Numbers.Contains(call.DeclaringType.Name) && (call.Name == "Parse" || call.Name == "TryParse")) || (call.DeclaringType.Name == "Convert" && Numbers.Any(n => call.Name == "To" + n)));
        }

        /// <summary>
        /// The names string.Format builds from a literal format and arguments that are literals or a counting loop's index
        /// (string.Format("{0}{1}", "Point", i) for i from 0 to 10), held (not written at the call).
        /// </summary>
        private static IEnumerable<string> Formatted(List<HashSet<string>> args)
        {
            List<List<object>> values = args.Skip(1).Select(a => a.Where(v => v[0] == 'L' || v[0] == 'l').Select(v => (object)v.Substring(1).Split(Sep)[1])
                .Concat(a.Where(v => v[0] == 'K').Select(v => v.Substring(1).Split(':').Select(int.Parse).ToArray()).SelectMany(r => Enumerable.Range(r[0], r[1] - r[0] + 1).Cast<object>())).ToList()).ToList();
            List<object[]> combinations = new List<object[]> { new object[0] };
            foreach (List<object> value in values)
            {
                combinations = combinations.SelectMany(c => value.Select(v => c.Concat(new[] { v }).ToArray())).Take(1000).ToList();
            }
            List<string> names = new List<string>();
            foreach (string[] format in args[0].Where(a => a[0] == 'L' || a[0] == 'l').Select(a => a.Substring(1).Split(Sep)))
            {
                try
                {
                    names.AddRange(combinations.Select(c => "l" + format[0] + Sep + string.Format(format[1], c) + Sep + format[2]));
                }
                catch (FormatException)
                {
                }
            }
            return names;
        }

        /// <summary>
        /// The first and last value of an Int32 local that counts up by one from a constant while below (or up to) a constant
        /// (for (int i = 0; i <= 10; i++): the test follows the step), or null.
        /// </summary>
        private int[] Loop(MethodDefinition method, int local)
        {
            string key = method.FullName + Sep + local;
            int[] range;
            if (_Loops.TryGetValue(key, out range))
            {
                return range;
            }
            IList<Instruction> code = method.Body.Instructions;
            Func<int, bool> isLocal = at => at >= 0 && at < code.Count && (code[at].Operand is VariableDefinition ? ((VariableDefinition)code[at].Operand).Index
                : code[at].OpCode.Code.ToString().EndsWith("_" + local) ? local : -1) == local;
            List<int> firsts = new List<int>(), lasts = new List<int>();
            bool counted = true;
            for (int at = 1; at < code.Count; at++)
            {
                if (!code[at].OpCode.Code.ToString().StartsWith("Stloc") || !isLocal(at))
                {
                    continue;
                }
                bool step = at > 2 && code[at - 1].OpCode.Code == Code.Add && Constant(code[at - 2]) == 1 && code[at - 3].OpCode.Code.ToString().StartsWith("Ldloc") && isLocal(at - 3);
                if (Constant(code[at - 1]) != null)
                {
                    firsts.Add(Constant(code[at - 1]).Value);
                }
                else if (!step)
                {
                    counted = false;
                }
                int? bound = at + 3 < code.Count && code[at + 1].OpCode.Code.ToString().StartsWith("Ldloc") && isLocal(at + 1) ? Constant(code[at + 2]) : null;
                Code test = at + 3 < code.Count ? code[at + 3].OpCode.Code : Code.Nop;
                if (step && bound != null && (test == Code.Clt || test == Code.Blt || test == Code.Blt_S))
                {
                    lasts.Add(bound.Value - 1);
                }
                else if (step && bound != null && (test == Code.Ble || test == Code.Ble_S || (test == Code.Cgt && at + 5 < code.Count && Constant(code[at + 4]) == 0 && code[at + 5].OpCode.Code == Code.Ceq)))
                {
                    lasts.Add(bound.Value);
                }
            }
            range = counted && firsts.Distinct().Count() == 1 && lasts.Distinct().Count() == 1 && lasts[0] >= firsts[0] && lasts[0] - firsts[0] < 100 ? new[] { firsts[0], lasts[0] } : null;
            _Loops[key] = range;
            return range;
        }

        private static int? Constant(Instruction instruction)
        {
            Code code = instruction.OpCode.Code;
            return code == Code.Ldc_I4 ? (int)instruction.Operand : code == Code.Ldc_I4_S ? (sbyte)instruction.Operand : code == Code.Ldc_I4_M1 ? -1
                : code >= Code.Ldc_I4_0 && code <= Code.Ldc_I4_8 ? code - Code.Ldc_I4_0 : (int?)null;
        }

        private void Call(string caller, MethodReference call, bool created, int offset, Func<HashSet<string>> pop, Action<IEnumerable<string>> push)
        {
            int count = call.Parameters.Count + (call.HasThis && !created ? 1 : 0);
            List<HashSet<string>> args = new List<HashSet<string>>();
            for (int i = 0; i < count; i++)
            {
                args.Insert(0, pop());
            }
            HashSet<string> instance = call.HasThis && !created ? args[0] : new HashSet<string>();
            List<HashSet<string>> rest = args.Skip(call.HasThis && !created ? 1 : 0).ToList();
            TypeReference returned = created ? call.DeclaringType : call.ReturnType;
            bool returns = created || returned.FullName != "System.Void";
            string key = call.GetElementMethod().FullName;
            if (call.HasThis && !created)
            {
                Cast(instance, call.DeclaringType.GetElementType().FullName, call.Name);
            }
            MethodDefinition own;
            if (_Methods.TryGetValue(key, out own))
            {
                for (int i = 0; i < args.Count; i++)
                {
                    Store("p" + key + Sep + (i + (created ? 1 : 0)), args[i]);
                }
                if (returns)
                {
                    push(created ? new string[0] : Slot("r" + key).Concat(IsEnumItem(returned) ? new[] { "E" } : new string[0]).ToList());
                }
                return;
            }

            for (int i = 0; i < rest.Count; i++)
            {
                if (!TakesName(call.Parameters[i].ParameterType))
                {
                    continue;
                }
                IEnumerable<string> atoms = rest[i].Where(a => a[0] == 'L' || a[0] == 'l')
                    .Concat(rest[i].Where(a => a[0] == 'A' || a[0] == 'a').SelectMany(a => Items(new[] { a }).Where(c => c[0] == 'L' || c[0] == 'l').Select(c => a[0] == 'A' ? c : "l" + c.Substring(1))));
                foreach (string atom in atoms.ToList())
                {
                    string[] literal = atom.Substring(1).Split(Sep);
                    Record(Uses, "U" + atom + Sep + call.FullName + Sep + i + created, new Use { Owner = literal[0], Name = literal[1], Guard = literal[2], Call = call, Parameter = i, Created = created, Literal = atom[0] == 'L' });
                }
            }

            string member = call.Name;
            bool collection = instance.Any(a => a[0] == 'A' || a[0] == 'a');
            if (member == "op_Equality" || member == "op_Inequality" || member == "Equals" || member == "Compare")
            {
                Compare(args[0], args.Count > 1 ? args[1] : new HashSet<string>());
            }
            else if (collection && rest.Count > 0 && (member == "ContainsKey" || member == "TryGetValue" || member == "get_Item" || member == "Contains"))
            {
                IEnumerable<string> keys = Items(instance, "k");
                Compare(rest[0], keys.Any() ? keys : Items(instance));
            }
            else if (member == "Contains" && call.DeclaringType.FullName == "System.Linq.Enumerable")
            {
                Compare(rest[1], Items(rest[0]));
            }
            if (collection && rest.Count == 2 && (member == "Add" || member == "set_Item"))
            {
                instance.Where(a => a[0] == 'A' || a[0] == 'a').ToList().ForEach(a => { Store("k" + a.Substring(1), rest[0]); Store("c" + a.Substring(1), rest[1]); });
            }
            else if (collection && rest.Count > 0 && new[] { "Add", "Insert", "Push", "Enqueue", "AddRange", "InsertRange", "AddFirst", "AddLast" }.Contains(member))
            {
                instance.Where(a => a[0] == 'A' || a[0] == 'a').ToList().ForEach(a => Store("c" + a.Substring(1), rest.Last().Concat(Items(rest.Last()))));
            }

            if (ParsesNumber(call))
            {
                args[0].Where(a => a[0] == 'D').ToList().ForEach(value => Record(ReadAsNumber, "#" + value, value.Substring(1).Split(Sep)));
            }
            if (args.Count > 0 && (call.DeclaringType.FullName == "System.Convert" && member == "ToBoolean" || call.DeclaringType.FullName == "System.Boolean" && member.EndsWith("Parse")))
            {
                args[0].Where(a => a[0] == 'D').ToList().ForEach(value => Record(ReadAsBool, "?" + value, value.Substring(1).Split(Sep)));
            }
            if (!returns)
            {
                return;
            }
            List<string> result = new List<string>();
            if (created && call.DeclaringType.Namespace.StartsWith("System.Collections"))
            {
                result.Add("A" + caller + Sep + offset);
                Store("c" + caller + Sep + offset, args.SelectMany(a => a.Concat(Items(a))).Where(a => a[0] == 'L' || a[0] == 'l'));
            }
            HashSet<string> source = call.DeclaringType.FullName == "System.Linq.Enumerable" && rest.Count > 0 ? rest[0] : instance;
            if (source.Any(a => a[0] == 'A' || a[0] == 'a'))
            {
                result.AddRange(Held(source.Where(a => a[0] == 'A' || a[0] == 'a')).Concat(Held(Items(source, member == "get_Keys" ? "k" : "c"))));
            }
            if (member == "get_Name" && instance.Contains("E"))
            {
                result.Add("N");
            }
            if (member == "get_Name")
            {
                // The Name of what a lookup returned is the name looked up.
                result.AddRange(instance.Where(a => a[0] == 'R' || a[0] == 'C').Select(a => a.Substring(1).Split(Sep)).Select(r => "l" + string.Join(Sep.ToString(), r.Skip(r.Length - 4).Take(3))));
            }
            if (member == "get_Name" && call.DeclaringType.Name.EndsWith("WidgetController"))
            {
                result.Add("W");
            }
            List<string> widgets = args.Count == 2 && (member == "op_Equality" || member == "op_Inequality" || member == "Equals") && args.Any(a => a.Contains("W"))
                ? args.SelectMany(a => a).Where(a => a[0] == 'L' || a[0] == 'l').Select(a => a.Substring(1).Split(Sep)[1]).Distinct().ToList() : new List<string>();
            if (widgets.Count == 1)
            {
                result.Add("B" + (member == "op_Inequality" ? "!" : "=") + widgets[0]);
            }
            string[] compared = args.Count == 2 && member != "op_Inequality" ? args.SelectMany(a => a).Where(a => a[0] == 'V').ToArray() : new string[0];
            List<string> values = args.Where(a => !a.Any(v => v[0] == 'V')).SelectMany(a => a).Where(a => a[0] == 'L').Select(a => a.Substring(1).Split(Sep)[1]).Distinct().ToList();
            if (widgets.Count == 0 && compared.Length == 1 && values.Count == 1 && (member == "op_Equality" || member == "Equals"))
            {
                result.Add("B~" + compared[0].Substring(1) + ":" + values[0]);
            }
            if (IsEnumItem(returned))
            {
                result.Add("E");
            }
            if (member == "Format" && call.DeclaringType.FullName == "System.String" && rest.Count > 1 && call.Parameters[0].ParameterType.FullName == "System.String")
            {
                result.AddRange(Formatted(rest));
            }
            if (member == "get_Value" || member == "get_DeviceValue" || member == "get_UserValue")
            {
                // The value of what a lookup returned is the value of the item looked up.
                result.AddRange(instance.Where(a => a[0] == 'R' || a[0] == 'C').Select(a => a.Substring(1).Split(Sep)).Select(r => "D" + string.Join(Sep.ToString(), r.Skip(r.Length - 4).Take(3))));
            }
            if (member == "ToString")
            {
                result.AddRange(instance.Where(a => a[0] == 'D'));
            }
            if (!returned.IsValueType && !returned.IsPrimitive && returned.FullName != "System.String")
            {
                if (rest.Count > 0 && TakesName(call.Parameters[0].ParameterType))
                {
                    string[] local = rest[0].Where(a => a[0] == 'V').ToArray();
                    result.AddRange(rest[0].Where(a => a[0] == 'L' || a[0] == 'l').Select(a => "R" + member + Sep + a.Substring(1) + Sep + (local.Length == 1 ? local[0].Substring(1) : "")));
                }
                if (member == "get_DataItem")
                {
                    result.AddRange(instance.Where(a => a[0] == 'R' || a[0] == 'C').Select(a => a.Substring(1).Split(Sep)).Select(r => r.Skip(r.Length - 5).ToArray())
                        .Select(r => "R" + r[0] + ".DataItem" + Sep + string.Join(Sep.ToString(), r.Skip(1))));
                }
            }
            push(result);
        }
    }
}
