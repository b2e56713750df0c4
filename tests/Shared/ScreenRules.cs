using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using TypeDefinition = Mono.Cecil.TypeDefinition;

namespace Shared
{
    /// <summary>
    /// The rules the screens' name checks apply to what NameFlow finds in the screens' code; each screens' test gives the
    /// places its configurations hold: names looked up that are not plain literals at the call, the kind of control a
    /// lookup casts to, the enumerations and enumerated items the code uses.
    /// </summary>
    internal static class ScreenRules
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The names the class gives the lookups through arrays, fields, returns or a helper's argument, written at none of
        /// its lookups' calls, that the place (of the widget of that name) lacks.
        /// </summary>
        public static IEnumerable<string> Missing(NameFlow flow, string owner, string widget, Func<NameFlow.Use, bool> lookup, Func<string, bool> present)
        {
            List<NameFlow.Use> uses = flow.Uses.Where(u => u.Owner == owner && NameFlow.Runs(u.Guard, widget) && Regex.IsMatch(u.Name, @"^\w+$") && lookup(u)).ToList();
            return uses.Where(u => !u.Literal && !present(u.Name) && !uses.Any(l => l.Literal && l.Name == u.Name)).Select(u => u.Name).Distinct();
        }

        /// <summary>
        /// The classes the configuration files name (type, objectType).
        /// </summary>
        public static IEnumerable<string> Configured(params string[] files)
        {
            return files.SelectMany(f => XDocument.Load(Path.Combine(Bin, f)).Descendants().SelectMany(e => e.Attributes()))
                .Where(a => (a.Name == "type" || a.Name == "objectType") && a.Value.Contains(",")).Select(a => a.Value.Split(',')[0].Trim()).Distinct();
        }

        /// <summary>
        /// The class the control factory builds for each element type of the UI configuration file: its objectType in
        /// configurationElementTypeSection, else the class of its template in the XAML dictionaries (file, then the file of
        /// the assembly that holds it).
        /// </summary>
        public static Dictionary<string, TypeDefinition> ElementClasses(string configurationFile, params string[] dictionaries)
        {
            Dictionary<string, TypeDefinition> classes = new Dictionary<string, TypeDefinition>();
            for (int i = 0; i < dictionaries.Length; i += 2)
            {
                foreach (XElement template in XDocument.Load(Path.Combine(Bin, dictionaries[i])).Root.Elements().Where(e => e.Name.LocalName == "DataTemplate"))
                {
                    XElement control = template.Elements().First();
                    classes[(string)template.Attributes().First(a => a.Name.LocalName == "Key")] = ScreenMetadata.Definition(Path.Combine(Bin, dictionaries[i + 1]),
                        control.Name.NamespaceName.Replace("clr-namespace:", "") + "." + control.Name.LocalName);
                }
            }
            foreach (XElement type in XDocument.Load(Path.Combine(Bin, configurationFile)).Root.Element("configurationElementTypeSection").Elements("add").Where(a => a.Attribute("objectType") != null))
            {
                string[] parts = ((string)type.Attribute("objectType")).Split(',');
                classes[(string)type.Attribute("name")] = ScreenMetadata.Definition(Path.Combine(Bin, parts[1].Trim() + ".dll"), parts[0].Trim());
            }
            return classes;
        }

        /// <summary>
        /// The classes of SOLRELIO.Controls that set an item's Checked (the kinds of control whose item's Checked means
        /// anything).
        /// </summary>
        private static readonly Lazy<List<TypeDefinition>> CheckingControls = new Lazy<List<TypeDefinition>>(() =>
            ScreenMetadata.Module(Path.Combine(Bin, "SOLRELIO.Controls.dll")).Types.Where(t => t.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                .Any(i => i.Operand is MethodReference && ((MethodReference)i.Operand).Name == "set_Checked" && ((MethodReference)i.Operand).DeclaringType.Namespace == "SOLRELIO.Data")).ToList());

        /// <summary>
        /// Each control the class looks up by name and casts (as, cast, is) to a SOLRELIO type, or calls a member of one on,
        /// is of that kind (the class of its element type is, or derives from, that type); an item whose Checked it reads
        /// is bound by a control that sets Checked.
        /// </summary>
        public static IEnumerable<string> KindProblems(NameFlow flow, string owner, string widget, ICollection<ControlDefinition> controls, IDictionary<string, TypeDefinition> classes)
        {
            List<string> problems = new List<string>();
            TypeDefinition type;
            foreach (IGrouping<string, NameFlow.Result> looked in flow.Results.Where(r => r.Owner == owner && r.Lookup == "GetControl" && r.Member != null && r.Kind.StartsWith("SOLRELIO.") && NameFlow.Runs(r.Guard, widget)).GroupBy(r => r.Name))
            {
                ControlDefinition control = controls.FirstOrDefault(c => c.Name == looked.Key);
                List<string> kinds = control != null && classes.TryGetValue(control.TypeOf, out type) && type != null
                    ? looked.Select(r => r.Kind).Distinct().Where(k => !ScreenMetadata.IsA(type, k)).ToList() : new List<string>();
                if (kinds.Count > 0)
                    problems.Add(owner + " looks up " + looked.Key + " as " + string.Join(", ", kinds) + "; it is a " + control.TypeOf);
            }
            foreach (string item in flow.Results.Where(r => r.Owner == owner && r.Member == "get_Checked" && NameFlow.Runs(r.Guard, widget)).Select(r => r.Name).Distinct())
            {
                List<ControlDefinition> bound = controls.Where(c => c.DataItem == item).ToList();
                if (bound.Count > 0 && !bound.Any(c => classes.TryGetValue(c.TypeOf, out type) && CheckingControls.Value.Any(k => ScreenMetadata.IsA(type, k.FullName))))
                    problems.Add(owner + " reads Checked of the item " + item + "; it is bound by " + string.Join(", ", bound.Select(c => c.Name + " (" + c.TypeOf + ")"))
                        + ", no control that sets it (" + string.Join(", ", CheckingControls.Value.Select(k => k.Name)) + ")");
            }
            return problems;
        }

        /// <summary>
        /// The code that runs from the configured classes (and from the client configuration's item classes) names only
        /// enumerations of the client configuration (GetEnumeration) and shows only the labels of items that have one
        /// (GetEnumLabel); the items it casts as EnumDataItem (what a lookup of the name returns, a control's item, or an
        /// item whose Name it compares once cast) and the item of every SelectControl are EnumVariables (their element type
        /// builds an EnumDataItem) of an enumeration it holds.
        /// </summary>
        public static IEnumerable<string> EnumerationProblems(NameFlow flow, ICollection<string> owners, FDADeviceConfiguration client, ICollection<ControlDefinition> controls, IDictionary<string, TypeDefinition> classes)
        {
            List<Type> itemClasses = client.GetSection("configurationElementTypeSection").Children.Select(e => client.GetConfigElementType(e.Name)).Where(t => t != null).ToList();
            owners = flow.Reached(owners.Concat(itemClasses.Select(t => t.FullName)));
            List<string> problems = flow.Uses.Where(u => u.Call.Name == "GetEnumeration" && owners.Contains(u.Owner) && client.GetEnumeration(u.Name) == null)
                .Select(u => u.Owner + " names the enumeration " + u.Name + " the client configuration lacks").Distinct().ToList();
            IEnumerable<string[]> items = flow.Results.Where(r => owners.Contains(r.Owner) && r.Kind == typeof(EnumDataItem).FullName && r.Member == null)
                .SelectMany(r => r.Lookup.EndsWith(".DataItem") ? controls.Where(c => c.Name == r.Name && c.DataItem != null).Select(c => new[] { r.Owner, c.DataItem }) : new[] { new[] { r.Owner, r.Name } })
                .Concat(flow.ComparedWithEnumItemName.Where(c => owners.Contains(c[0])));
            problems.AddRange(flow.Uses.Where(u => u.Call.Name == "GetEnumLabel" && u.Parameter == 0 && owners.Contains(u.Owner))
                .Where(u => !(client.GetSection("variableSection").GetElement(u.Name) is VariableDefinition v && client.GetEnumeration(v.Enum) != null))
                .Select(u => u.Owner + " shows the label of " + u.Name + "'s code; it has no enumeration of the client configuration").Distinct());
            TypeDefinition type;
            items = items.Concat(controls.Where(c => classes.TryGetValue(c.TypeOf, out type) && type != null && ScreenMetadata.IsA(type, "SOLRELIO.Controls.SelectControl"))
                .Select(c => new[] { "the SelectControl " + c.Name, c.DataItem }));
            foreach (string[] item in items)
            {
                VariableDefinition variable = item[1] == null ? null : client.GetSection("variableSection").GetElement(item[1]) as VariableDefinition;
                Type built = variable == null ? null : client.GetConfigElementType(variable.TypeOf);
                // An item class of its own may attach the enumerations it names itself (reported above when missing).
                bool enumerated = built != null && (client.GetEnumeration(variable.Enum) != null || (built != typeof(EnumDataItem) && flow.Uses.Any(u => u.Owner == built.FullName && u.Call.Name == "GetEnumeration")));
                if (!enumerated || !typeof(EnumDataItem).IsAssignableFrom(built))
                    problems.Add(item[0] + " uses " + (item[1] ?? "no item") + " as an EnumDataItem; it is no EnumVariable of an enumeration of the client configuration");
            }
            return problems.Distinct();
        }

        private static readonly string[] WriteCalls = { "WriteAsync", "WriteHotItemsAsync" };

        private static List<TypeDefinition> ClassAndBases(TypeDefinition page)
        {
            List<TypeDefinition> classes = new List<TypeDefinition>();
            for (TypeDefinition t = page; t != null; t = t.BaseType == null ? null : ScreenMetadata.Resolve(t.BaseType))
                classes.Add(t);
            return classes;
        }

        /// <summary>
        /// The OnNext of the nearest of the classes (a class, then its bases) that has one.
        /// </summary>
        private static MethodDefinition OnNextOf(List<TypeDefinition> classes)
        {
            return classes.SelectMany(t => t.Methods).FirstOrDefault(m => m.Name == "OnNext" && m.HasBody);
        }

        /// <summary>
        /// The page class's OnNext (its own, else its nearest base's) writes the device: it calls WriteAsync or
        /// WriteHotItemsAsync itself, in its lambdas or through the methods of its class and bases it calls.
        /// </summary>
        private static bool WritesOnNext(TypeDefinition page)
        {
            List<TypeDefinition> own = ClassAndBases(page);
            Queue<MethodDefinition> todo = new Queue<MethodDefinition>(new[] { OnNextOf(own) }.Where(m => m != null));
            for (HashSet<MethodDefinition> seen = new HashSet<MethodDefinition>(); todo.Count > 0; )
            {
                MethodDefinition method = todo.Dequeue();
                foreach (MethodReference called in method.Body.Instructions.Select(i => i.Operand).OfType<MethodReference>())
                {
                    if (WriteCalls.Contains(called.Name))
                        return true;
                    MethodDefinition next = ScreenMetadata.Resolve(called);
                    TypeDefinition owner = next == null ? null : next.DeclaringType;
                    while (owner != null && owner.DeclaringType != null)
                        owner = owner.DeclaringType;
                    if (next != null && next.HasBody && own.Contains(owner) && seen.Add(next))
                        todo.Enqueue(next);
                }
            }
            return false;
        }

        /// <summary>
        /// The page class's OnNext writes with a callback (its lambda) that calls the wizard back before it adds any path,
        /// the OnNext adding none before the write: on success the wizard goes on to the next page of the path.
        /// </summary>
        private static bool CallsBackWithoutAPath(TypeDefinition page)
        {
            MethodDefinition onNext = OnNextOf(ClassAndBases(page));
            MethodDefinition written = null;
            foreach (Mono.Cecil.Cil.Instruction instruction in onNext == null ? new Mono.Cecil.Cil.Instruction[0] : onNext.Body.Instructions.ToArray())
            {
                MethodReference called = instruction.Operand as MethodReference;
                if (instruction.OpCode == Mono.Cecil.Cil.OpCodes.Ldftn)
                    written = ScreenMetadata.Resolve(called);
                else if (called != null && called.Name == "AddMethodPath")
                    return false;
                else if (called != null && WriteCalls.Contains(called.Name))
                    break;
            }
            foreach (MethodReference called in written == null || !written.HasBody ? new MethodReference[0] : written.Body.Instructions.Select(i => i.Operand).OfType<MethodReference>().ToArray())
            {
                if (called.Name == "AddMethodPath")
                    return false;
                if (called.Name == "Invoke" && called.DeclaringType.Name == "LoadNextCallback")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The paths the page class (its nested classes and lambdas included) adds to the pages it keeps on its way on: the
        /// literals (or enumeration values' names) it passes to AddMethodPath, but for those it adds after RemoveAllPages or
        /// on cancel.
        /// </summary>
        private static IEnumerable<string> AddedPaths(TypeDefinition page)
        {
            List<string> added = new List<string>();
            foreach (MethodDefinition method in new[] { page }.Concat(page.NestedTypes).SelectMany(t => t.Methods).Where(m => m.HasBody && !m.Name.Contains("OnCancel")))
            {
                string name = null;
                object number = null;
                bool cleared = false;
                foreach (Mono.Cecil.Cil.Instruction instruction in method.Body.Instructions)
                {
                    MethodReference called = instruction.Operand as MethodReference;
                    TypeDefinition enumeration = instruction.OpCode == Mono.Cecil.Cil.OpCodes.Constrained ? ScreenMetadata.Resolve((TypeReference)instruction.Operand) : null;
                    if (instruction.OpCode.Name.StartsWith("ldc.i4"))
                        number = instruction.Operand ?? (object)instruction.OpCode.Name.Split('.').Last().Replace("m1", "-1");
                    if (instruction.Operand is string)
                        name = (string)instruction.Operand;
                    else if (enumeration != null && enumeration.IsEnum && number != null)
                        name = enumeration.Fields.Where(f => f.HasConstant).Select(f => f.Name).FirstOrDefault(f => enumeration.Fields.First(e => e.Name == f).Constant.ToString() == number.ToString());
                    else if (called != null && called.Name == "RemoveAllPages")
                        cleared = true;
                    else if (called != null && called.Name == "AddMethodPath")
                    {
                        if (!cleared && name != null)
                            added.Add(name);
                        cleared = false;
                    }
                }
            }
            return added.Distinct();
        }

        /// <summary>
        /// A wizard's paths against its pages' code (classOf gives the class a page's type names): a page that binds items and
        /// whose OnNext writes is not marked last (MethodWidget shows Finish there, which writes nothing; a page binding
        /// nothing, the page a method completes on, has nothing of its own to write), and no path ends on a page whose write
        /// calls back without adding a path (the wizard would reload its first page); the default path holds no page of a
        /// path one of its earlier pages adds to the pages it keeps (AddMethodPath appends that path after the rest of the
        /// default path); no page holds two controls of one name (two radio buttons of one name undo each other, and the
        /// wizard's controller keeps one of them).
        /// </summary>
        public static IEnumerable<string> WizardProblems(MethodWidgetDefinition wizard, Func<string, TypeDefinition> classOf)
        {
            List<string> problems = new List<string>();
            List<MethodPageDefinition> pages = wizard.View.Children.OfType<MethodPageDefinition>().ToList();
            foreach (MethodPageDefinition page in pages)
            {
                TypeDefinition type = string.IsNullOrEmpty(page.Type) ? null : classOf(page.Type);
                if (page.IsLast && type != null && WritesOnNext(type) && PageControls(page).Any(c => !string.IsNullOrEmpty(c.DataItem)))
                    problems.Add(wizard.Name + "/" + page.Name + " writes its items in OnNext but is marked last");
                problems.AddRange(PageControls(page).GroupBy(c => c.Name).Where(g => g.Count() > 1).Select(g => wizard.Name + "/" + page.Name + " holds " + g.Count() + " controls " + g.Key));
            }
            ElementDefinition paths = wizard.GetElement("methodPaths") as ElementDefinition;
            ElementDefinition first = paths == null || string.IsNullOrEmpty(wizard.DefaultMethodPath) ? null : paths.GetElement(wizard.DefaultMethodPath) as ElementDefinition;
            List<string> walk = first == null ? new List<string>() : first.Children.Select(p => p.Name).ToList();
            for (int i = 0; i < walk.Count; i++)
            {
                MethodPageDefinition page = wizard.View.GetElement(walk[i]) as MethodPageDefinition;
                TypeDefinition type = page == null || string.IsNullOrEmpty(page.Type) ? null : classOf(page.Type);
                foreach (string added in type == null ? new string[0] : AddedPaths(type).Where(p => p != first.Name))
                {
                    ElementDefinition path = paths.GetElement(added) as ElementDefinition;
                    problems.AddRange(walk.Skip(i + 1).Where(p => path != null && path.ContainsElement(p)).Distinct()
                        .Select(p => wizard.Name + "/" + first.Name + " holds " + p + " of the path " + added + " its page " + walk[i] + " adds"));
                }
            }
            foreach (ElementDefinition path in paths == null ? new ElementDefinition[0] : paths.Children.OfType<ElementDefinition>().ToArray())
            {
                MethodPageDefinition end = path.Children.Count == 0 ? null : wizard.View.GetElement(path.Children.Last().Name) as MethodPageDefinition;
                TypeDefinition type = end == null || end.IsLast || string.IsNullOrEmpty(end.Type) ? null : classOf(end.Type);
                if (type != null && CallsBackWithoutAPath(type))
                    problems.Add(wizard.Name + "/" + path.Name + " ends on " + end.Name + ", whose write calls back without adding a path");
            }
            return problems.Distinct();
        }

        /// <summary>
        /// Each widget and wizard (a nested one apart: each has its own controller) against its classes (mediators,
        /// operations, pages, their bases; classOf gives the class a type names): a key a class reads with GetObject that
        /// another class of a widget sets with SetObject is set by a class on a widget the reader stands on (it may stand
        /// where none sets it too, as a result page shown with and without the calibration that sets its flag); an
        /// operation that casts its widget to MethodWidget is listed on a wizard.
        /// </summary>
        public static IEnumerable<string> ControllerProblems(NameFlow flow, IConfigurationElement widgets, Func<string, TypeDefinition> classOf)
        {
            List<string> problems = new List<string>();
            Dictionary<WidgetDefinition, List<string>> classes = new Dictionary<WidgetDefinition, List<string>>();
            foreach (WidgetDefinition widget in Within(widgets, e => true).OfType<WidgetDefinition>())
            {
                List<ElementDefinition> own = Within(widget, e => !(e is WidgetDefinition)).OfType<ElementDefinition>()
                    .Where(e => !(e is WidgetDefinition) && !string.IsNullOrEmpty(e.Type) && classOf(e.Type) != null).ToList();
                classes[widget] = own.SelectMany(e => ClassAndBases(classOf(e.Type))).Select(t => t.FullName).Distinct().ToList();
                foreach (OperationDefinition operation in widget is MethodWidgetDefinition ? new OperationDefinition[0] : own.OfType<OperationDefinition>().ToArray())
                {
                    if (ClassAndBases(classOf(operation.Type)).SelectMany(t => t.NestedTypes.Concat(new[] { t })).SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                        .Any(i => (i.OpCode == Mono.Cecil.Cil.OpCodes.Isinst || i.OpCode == Mono.Cecil.Cil.OpCodes.Castclass) && ((TypeReference)i.Operand).FullName == "SOLRELIO.Controls.MethodWidget"))
                        problems.Add(widget.Name + "/" + operation.Name + " (" + operation.Type.Split(',')[0] + ") casts its widget to MethodWidget; it is no wizard");
                }
            }
            Func<string, List<NameFlow.Use>> uses = call => flow.Uses.Where(u => u.Call.Name == call && u.Parameter == 0 && u.Call.DeclaringType.Namespace.StartsWith("SOLRELIO")).ToList();
            foreach (KeyValuePair<WidgetDefinition, List<string>> widget in classes)
            {
                foreach (NameFlow.Use read in uses("GetObject").Where(u => widget.Value.Contains(u.Owner) && NameFlow.Runs(u.Guard, widget.Key.Name)))
                {
                    List<NameFlow.Use> set = uses("SetObject").Where(u => u.Name == read.Name && u.Owner != read.Owner && classes.Values.Any(c => c.Contains(u.Owner))).ToList();
                    if (set.Count > 0 && !classes.Any(c => c.Value.Contains(read.Owner) && set.Any(u => c.Value.Contains(u.Owner) && NameFlow.Runs(u.Guard, c.Key.Name))))
                        problems.Add(widget.Key.Name + ": " + read.Owner + " reads " + read.Name + "; it is set by " + string.Join(", ", set.Select(u => u.Owner).Distinct()
                            .Select(o => o + " on " + string.Join(", ", classes.Where(c => c.Value.Contains(o)).Select(c => c.Key.Name)))));
                }
            }
            return problems.Distinct();
        }

        /// <summary>
        /// Each element of the UI configuration's widgetSection is given what its control class's Initialize needs (classes:
        /// ElementClasses; the client configuration's variables with a unit): a button its horizontalAlignment (else it is
        /// hidden and never wired), a text or select control a labelled definition (TextDefinition and SelectDefinition draw
        /// it plain, label collapsed) and showUnit where its unitItem or item gives a unit, a StaticTextBlock its fontWeight
        /// (else it throws), a GroupBoxLayout its child, each state of an ImageStateControl its imageSource, a radio button
        /// its dataItem and groupName, an editable TextControl its dataItem (typing into it reads the item), a TextControl its
        /// label (ApplyLabels names the field by that alone).
        /// </summary>
        public static IEnumerable<string> ControlProblems(string configurationFile, string clientFile, IDictionary<string, TypeDefinition> classes)
        {
            XElement root = XDocument.Load(Path.Combine(Bin, configurationFile), LoadOptions.SetLineInfo).Root;
            Dictionary<string, string> definitions = root.Element("configurationElementTypeSection").Elements("add")
                .ToDictionary(a => (string)a.Attribute("name"), a => ((string)a.Attribute("type")).Split(',')[0].Trim());
            HashSet<string> withUnit = new HashSet<string>(XDocument.Load(Path.Combine(Bin, clientFile)).Descendants().Where(e => e.Attribute("unit") != null).Select(e => (string)e.Attribute("name")));
            List<string> problems = new List<string>();
            foreach (XElement element in root.Element("widgetSection").Descendants())
            {
                TypeDefinition type;
                if (!classes.TryGetValue(element.Name.LocalName, out type) || type == null)
                    continue;
                Func<string, bool> isA = name => ScreenMetadata.IsA(type, "SOLRELIO.Controls." + name) || type.Name == name;
                Func<string, bool> lacks = attribute => string.IsNullOrEmpty((string)element.Attribute(attribute));
                string definition;
                definitions.TryGetValue(element.Name.LocalName, out definition);
                string where = element.Name.LocalName + " " + (string)element.Attribute("name") + " (line " + ((System.Xml.IXmlLineInfo)element).LineNumber + ")";
                if (isA("ButtonControl") && lacks("horizontalAlignment"))
                    problems.Add(where + " has no horizontalAlignment: hidden and not wired");
                if ((isA("TextControl") || isA("SelectControl") || isA("EnumTextBox") || isA("PVTextControl"))
                    && (definition == "SOLRELIO.Common.TextDefinition" || definition == "SOLRELIO.Common.SelectDefinition"))
                    problems.Add(element.Name.LocalName + " is drawn plain by " + definition + ": its label is collapsed");
                if ((!lacks("unitItem") || withUnit.Contains((string)element.Attribute("dataItem") ?? "")) && !string.Equals((string)element.Attribute("showUnit"), "True", StringComparison.OrdinalIgnoreCase) && ScreenMetadata.IsA(type, "SOLRELIO.Controls.DataControl"))
                    problems.Add(where + " has a unit but no showUnit=\"True\"");
                if (isA("StaticTextBlock") && lacks("fontWeight"))
                    problems.Add(where + " has no fontWeight: Initialize throws");
                if (isA("GroupBoxLayout") && !element.HasElements)
                    problems.Add(where + " holds nothing: it reads Children[0]");
                if (isA("ImageStateControl"))
                    problems.AddRange(element.Elements().Where(e => string.IsNullOrEmpty((string)e.Attribute("imageSource"))).Select(e => where + ": its state " + (string)e.Attribute("name") + " has no imageSource"));
                if (isA("SOLRELIORadioButton") && (lacks("dataItem") || lacks("groupName")))
                    problems.Add(where + " has no " + (lacks("dataItem") ? "dataItem" : "groupName"));
                if (isA("TextControl") && lacks("dataItem") && !string.Equals((string)element.Attribute("enabled"), "False", StringComparison.OrdinalIgnoreCase))
                    problems.Add(where + " is editable without a dataItem: typing into it throws");
                if (isA("TextControl") && lacks("label"))
                    problems.Add(where + " has no label: DataControl.ApplyLabels leaves its name empty");
            }
            return problems.Distinct();
        }

        private static IEnumerable<IConfigurationElement> Within(IConfigurationElement element, Func<IConfigurationElement, bool> into)
        {
            foreach (IConfigurationElement child in element.Children)
            {
                yield return child;
                foreach (IConfigurationElement descendant in into(child) ? Within(child, into) : new IConfigurationElement[0])
                    yield return descendant;
            }
        }

        private static IEnumerable<ControlDefinition> PageControls(IConfigurationElement element)
        {
            foreach (IConfigurationElement child in element.Children.Where(c => !(c is WidgetDefinition)))
            {
                if (child is ControlDefinition && !(child is MethodPageDefinition))
                    yield return (ControlDefinition)child;
                foreach (ControlDefinition control in PageControls(child))
                    yield return control;
            }
        }
    }
}
