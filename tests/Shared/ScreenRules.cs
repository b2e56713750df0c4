using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using SOLRELIO.Common;
using SOLRELIO.Data;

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
    }
}
