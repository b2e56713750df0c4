using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// The UI configuration each Orion DTM ships (UIConfiguration.xml in its package) as its UI device loads it:
    /// every type it names is a compiled class of the kind its element needs (loaded by name through the package's
    /// type loader, as WidgetController and MethodWidget load them, without building any), every use case the
    /// screens launch is one of its widgets, every method path a wizard page adds is a path of that wizard, every
    /// control a page, mediator or operation looks up is a control of its widget and every item it reads, writes or
    /// handles is bound by a control of its widget; every widget and page view is a layout holding its controls, the
    /// last page of a path is marked unless its code goes on into a further path, and every bound item is a variable
    /// of the DTM's client configuration with its data type and, unless it is a screen item, a read command in its HART configuration.
    /// </summary>
    public class UIConfigurationTests
    {
        internal static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("OrionScreens.Tests"));

        /// <summary>
        /// (package, assembly of its screens, or null when only SOLRELIO.DTMOrion's are used).
        /// </summary>
        public static readonly string[][] Packages =
        {
            new[] { "SOLRELIO.OrionGDMPackage", "SOLRELIO.OrionGDMBL" },
            new[] { "SOLRELIO.OrionELVABEXPackage", "SOLRELIO.OrionSGMBL" },
            new[] { "SOLRELIO.OrionHFVMPackage", null },
        };

        internal static DeviceConfiguration Load(string package, string file, Func<ITypeLoader, DeviceConfiguration> create = null)
        {
            DTMPackage dtmPackage = new DTMPackage(new AssemblyPackageInformation(package, "1.0.0.0", string.Empty, AppDomain.CurrentDomain.BaseDirectory), Log);
            TypeLoader typeLoader = new TypeLoader(dtmPackage, Log);
            DeviceConfiguration configuration = new DeviceConfiguration(typeLoader, Log);
            Assert.True(configuration.Load(package + "/" + file), package + "/" + file);
            return configuration;
        }

        /// <summary>
        /// A page of a wizard of the package's UI configuration, built by its type name as MethodWidget builds it.
        /// </summary>
        internal static IMethodPage Page(string package, string wizard, string page)
        {
            MethodWidgetDefinition definition = (MethodWidgetDefinition)Load(package, "UIConfiguration.xml").GetWidgetDefinition(wizard);
            return (IMethodPage)Activator.CreateInstance(Type.GetType(((MethodPageDefinition)definition.View.GetElement(page)).Type), Log);
        }

        /// <summary>
        /// The class each type name of the configuration names, as its type loader finds it (null where it finds none).
        /// </summary>
        private static Func<string, Mono.Cecil.TypeDefinition> ClassesOf(DeviceConfiguration configuration)
        {
            return typeName => configuration.TypeLoader.LoadType(typeName) == null ? null : ScreenMetadata.Definition(configuration.TypeLoader.LoadType(typeName));
        }

        private static IEnumerable<ElementDefinition> Descendants(IConfigurationElement element)
        {
            foreach (IConfigurationElement child in ((ConfigurationElement)element).Children)
            {
                if (child is ElementDefinition)
                {
                    yield return (ElementDefinition)child;
                }
                foreach (ElementDefinition grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The paths a wizard takes on cancel or abort; a page that adds only these ends its own path.
        /// </summary>
        private static readonly string[] CancelPaths = { "CancelFlow", "Process_Abort_Flow", "ProcessAbortFlow", "SafeCancelFlow", "SafeFlow", "AbortedFlow" };

        /// <summary>
        /// The licence code and the licensed feature flags (FeatureKeyHandler): read only (the flags: GDM only).
        /// </summary>
        private static readonly string[] LicenceItems = { "FeatureKeyCode", "PetroleumMeasurementFeature_Hart", "ConcentrationMeasurementFeature_Hart" };

        [Fact]
        public void EachDtmsUIConfigurationNamesCompiledClassesAndEveryUseCasePathControlAndItemOfItsScreens()
        {
            List<string> problems = new List<string>();
            foreach (string[] package in Packages)
            {
                DeviceConfiguration configuration = Load(package[0], "UIConfiguration.xml");
                FDADeviceConfiguration client = new FDADeviceConfiguration(configuration.TypeLoader, Log);
                Assert.True(client.Load(package[0] + "/FDADevice_V0.xml"));
                XElement[] commands = XDocument.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, package[0], "HARTOrion_V0.xml"))
                    .Descendants("commandSection").Elements().ToArray();
                Section widgets = configuration.GetSection("widgetSection");
                Assert.NotNull(widgets);
                List<WidgetDefinition> all = widgets.Children.OfType<WidgetDefinition>().ToList();
                Assert.False(all[0] is MethodWidgetDefinition, package[0] + ": the first widget is the main view");

                HashSet<string> launched = new HashSet<string>();
                if (package[1] != null)
                {
                    foreach (Type type in LoadableTypes(Assembly.Load(package[1])))
                    {
                        launched.UnionWith(ScreenMetadata.Strings(type, "LaunchUseCase"));
                    }
                }
                HashSet<string> bound = new HashSet<string>();
                foreach (WidgetDefinition widget in all)
                {
                    List<ElementDefinition> elements = Descendants(widget).ToList();
                    HashSet<string> controls = new HashSet<string>(elements.OfType<ControlDefinition>().Select(c => c.Name));
                    HashSet<string> items = new HashSet<string>(elements.OfType<ControlDefinition>().Select(c => c.DataItem).Where(i => i != null));
                    bound.UnionWith(items);
                    IEnumerable<ElementDefinition> views = widget is MethodWidgetDefinition
                        ? elements.OfType<MethodPageDefinition>().Select(p => p.View)
                        : new[] { (ElementDefinition)widget.GetElement("View") };
                    foreach (ElementDefinition view in views)
                    {
                        LayoutDefinition layout = view == null ? null : view.Children.FirstOrDefault() as LayoutDefinition;
                        if (layout == null || !layout.Children.OfType<ControlDefinition>().Any(c => !(c is ButtonDefinition) || widget == all[0]))
                        {
                            problems.Add(package[0] + " " + widget.Name + "/" + (view == null ? "?" : ((ElementDefinition)view.Parent).Name) + ": no layout of controls first in its view");
                        }
                    }
                    foreach (ElementDefinition element in elements.Where(e => !string.IsNullOrEmpty(e.Type)))
                    {
                        Type type = configuration.TypeLoader.LoadType(element.Type);
                        string where = package[0] + " " + widget.Name + "/" + element.Name + ": " + element.Type;
                        if (type == null || !OfItsKind(element, type))
                        {
                            problems.Add(where + " is not a compiled class of its kind");
                            continue;
                        }
                        launched.UnionWith(ScreenMetadata.Strings(type, "LaunchUseCase"));
                        foreach (string control in ScreenMetadata.Strings(type, "GetControl").Where(c => !controls.Contains(c)))
                        {
                            problems.Add(where + " looks up the control " + control + " its widget lacks");
                        }
                        foreach (string item in ScreenMetadata.ItemNames(type).Where(i => !items.Contains(i)))
                        {
                            problems.Add(where + " uses the item " + item + " no control of its widget binds");
                        }
                        MethodWidgetDefinition method = widget as MethodWidgetDefinition;
                        if (method != null && element is MethodPageDefinition)
                        {
                            foreach (string path in ScreenMetadata.Strings(type, "AddMethodPath").Where(p => Path(method, p) == null))
                            {
                                problems.Add(where + " adds the method path " + path + " its wizard lacks");
                            }
                        }
                    }
                    foreach (ButtonDefinition button in elements.OfType<ButtonDefinition>())
                    {
                        if (button.ActionType == "UseCase")
                        {
                            launched.Add(button.Action);
                        }
                        else if (button.ActionType == "Operation" && !(widget.GetElement("Operations") is ElementDefinition operations && operations.ContainsElement(button.Action)))
                        {
                            problems.Add(package[0] + " " + widget.Name + ": the button " + button.Name + " runs no operation of its widget");
                        }
                    }
                    if (widget is MethodWidgetDefinition wizard)
                    {
                        CheckWizard(package[0], wizard, configuration.TypeLoader, problems);
                    }
                }
                foreach (string useCase in launched.Where(u => configuration.GetWidgetDefinition(u) == null))
                {
                    problems.Add(package[0] + ": the use case " + useCase + " is launched but is no widget");
                }
                foreach (string item in bound.Union(LicenceItems))
                {
                    VariableDefinition variable = client.GetSection("variableSection").GetElement(item) as VariableDefinition;
                    Func<string, bool> carries = part => commands.Any(c => c.Elements(part).Concat(c.Elements("Extension" + part)).Elements().Any(p => (string)p.Attribute("name") == item));
                    if (variable == null || string.IsNullOrEmpty(variable.DataType) || (variable.Source != "Screen" && !carries("Reply")))
                    {
                        problems.Add(package[0] + ": the item " + item + " is no variable with a data type and a HART read command");
                    }
                    else if (LicenceItems.Contains(item) && (item == "FeatureKeyCode" || package[0] == "SOLRELIO.OrionGDMPackage") && (variable.Access != "Read" || carries("Request")))
                    {
                        problems.Add(package[0] + ": the licence item " + item + " can be written");
                    }
                }
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        private static Dictionary<string, Mono.Cecil.TypeDefinition> ElementClasses(string package)
        {
            return ScreenRules.ElementClasses(package + "/UIConfiguration.xml", "ControlTemplates.xaml", "SOLRELIO.Controls.dll");
        }

        private static NameFlow Flow()
        {
            return ScreenMetadata.Flow(new[] { "SOLRELIO.DTMOrion", "SOLRELIO.OrionGDMBL", "SOLRELIO.OrionSGMBL" }.Select(a => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a + ".dll")).ToArray());
        }

        /// <summary>
        /// The classes each widget of a DTM's UI configuration names (pages, mediators, operations), with the widget's
        /// controls (its layouts' and its nested widgets').
        /// </summary>
        private static IEnumerable<Tuple<string, string, List<ControlDefinition>>> Classes(string package)
        {
            DeviceConfiguration configuration = Load(package, "UIConfiguration.xml");
            foreach (WidgetDefinition widget in configuration.GetSection("widgetSection").Children.OfType<WidgetDefinition>())
            {
                List<ControlDefinition> controls = Descendants(widget).OfType<ControlDefinition>().ToList();
                foreach (Type type in Descendants(widget).Where(e => !string.IsNullOrEmpty(e.Type)).Select(e => configuration.TypeLoader.LoadType(e.Type)).Where(t => t != null).Distinct())
                {
                    yield return Tuple.Create(widget.Name, type.FullName, controls);
                }
            }
        }

        /// <summary>
        /// The names the screens' classes look up without writing them at the call (held in fields or arrays, returned, or
        /// given to a helper's argument) are where the literal ones are: each widget holds every control its classes look
        /// up so and a control bound to every item they read, write or handle so.
        /// </summary>
        [Fact]
        public void EachWidgetHoldsTheNamesItsCodePassesThroughFieldsArraysAndHelpers()
        {
            List<string> problems = new List<string>();
            int found = 0;
            foreach (string[] package in Packages)
            {
                foreach (Tuple<string, string, List<ControlDefinition>> used in Classes(package[0]))
                {
                    found += Flow().Uses.Count(u => u.Owner == used.Item2 && !u.Literal);
                    problems.AddRange(ScreenRules.Missing(Flow(), used.Item2, used.Item1, u => u.Call.Name == "GetControl", n => used.Item3.Any(c => c.Name == n))
                        .Select(n => package[0] + " " + used.Item1 + ": " + used.Item2 + " looks up the control " + n));
                    problems.AddRange(ScreenRules.Missing(Flow(), used.Item2, used.Item1, u => ScreenMetadata.IsItemLookup(u.Call), n => used.Item3.Any(c => c.DataItem == n))
                        .Select(n => package[0] + " " + used.Item1 + ": " + used.Item2 + " uses the item " + n + " no control binds"));
                }
            }
            Assert.True(found > 0, "no name passed through fields, arrays or helpers found");
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems.Distinct()));
        }

        /// <summary>
        /// Each control a class of a widget looks up and casts to a kind (as GroupBoxLayout, as TextControl, a member of
        /// one) is of that kind: the class its element type builds is that type or derives from it.
        /// </summary>
        [Fact]
        public void EachControlTheScreensCastIsOfThatKind()
        {
            List<string> problems = new List<string>();
            int found = 0;
            foreach (string[] package in Packages)
            {
                Dictionary<string, Mono.Cecil.TypeDefinition> classes = ElementClasses(package[0]);
                foreach (Tuple<string, string, List<ControlDefinition>> used in Classes(package[0]))
                {
                    problems.AddRange(ScreenRules.KindProblems(Flow(), used.Item2, used.Item1, used.Item3, classes).Select(p => package[0] + " " + used.Item1 + ": " + p));
                    found += Flow().Results.Count(r => r.Owner == used.Item2 && r.Lookup == "GetControl" && r.Kind.StartsWith("SOLRELIO."));
                }
            }
            Assert.True(found > 0, "no control looked up and cast found");
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems.Distinct()));
        }

        /// <summary>
        /// Each control of each DTM's screens is given what its class needs to be shown, wired and typed into (ScreenRules.ControlProblems).
        /// </summary>
        [Fact]
        public void EachControlIsGivenWhatItsClassNeeds()
        {
            List<string> problems = Packages.SelectMany(package => ScreenRules.ControlProblems(package[0] + "/UIConfiguration.xml", package[0] + "/FDADevice_V0.xml",
                ElementClasses(package[0])).Select(p => package[0] + ": " + p)).ToList();
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// The enumerations each DTM's screens name (GetEnumeration) are in its client configuration; the items they cast
        /// as EnumDataItem and those of its SelectControls are EnumVariables of its enumerations.
        /// </summary>
        [Fact]
        public void EveryEnumerationAndEnumeratedItemOfTheScreensIsInTheClientConfiguration()
        {
            Assert.Contains(Flow().Uses, u => u.Call.Name == "GetEnumeration");
            Assert.Contains(Flow().Results, r => r.Kind == typeof(SOLRELIO.Data.EnumDataItem).FullName);
            List<string> problems = new List<string>();
            foreach (string[] package in Packages)
            {
                DeviceConfiguration configuration = Load(package[0], "UIConfiguration.xml");
                FDADeviceConfiguration client = new FDADeviceConfiguration(configuration.TypeLoader, Log);
                Assert.True(client.Load(package[0] + "/FDADevice_V0.xml"));
                List<string> owners = ScreenRules.Configured(package[0] + "/UIConfiguration.xml", package[0] + "/FDADevice_V0.xml").ToList();
                problems.AddRange(ScreenRules.EnumerationProblems(Flow(), owners, client, Descendants(configuration.GetSection("widgetSection")).OfType<ControlDefinition>().ToList(),
                    ElementClasses(package[0])).Select(p => package[0] + ": " + p));
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// A control binds its item through the client device (ClientFDADevice.CreateBindableDataItem): the item's
        /// variable names through its element type the data item class the device builds (the special viscosity unit's
        /// reads its unit items from the data source, which answers nothing here).
        /// </summary>
        [Fact]
        public void TheClientDeviceBuildsTheDataItemOfEveryBoundControl()
        {
            foreach (string[] package in Packages)
            {
                DTMContainer container = new DTMContainer();
                container.RegisterInstance<SOLRELIO.Localization.IResourceProvider>(new SOLRELIO.Localization.ResourceProvider(Log));
                container.RegisterInstance<IDPIPackage>(new DTMPackage(new AssemblyPackageInformation(package[0], "1.0.0.0", string.Empty, AppDomain.CurrentDomain.BaseDirectory), Log));
                IDataSource dataSource = (IDataSource)new RecordingDevice(typeof(IDataSource)).GetTransparentProxy();
                ClientFDADevice device = new ClientFDADevice(container, dataSource, Log) { FDADeviceConfigurationPath = package[0] + "/FDADevice_V0.xml" };
                device.InitializeDeviceConfiguration();
                Section widgets = Load(package[0], "UIConfiguration.xml").GetSection("widgetSection");
                foreach (string item in widgets.Children.SelectMany(w => Descendants(w)).OfType<ControlDefinition>().Select(c => c.DataItem).Where(i => i != null).Distinct())
                {
                    Assert.True(device.CreateBindableDataItem(item) != null, package[0] + ": no data item for " + item);
                }
            }
        }

        /// <summary>
        /// Each wizard's paths follow its pages' code (ScreenRules.WizardProblems): no page that writes its items in OnNext is
        /// marked last, no path ends on a page whose write calls back without adding a path, the default path holds no page
        /// of a path its earlier pages add, no page holds two controls of one name.
        /// </summary>
        [Fact]
        public void WizardPathsFollowThePagesCode()
        {
            List<string> problems = new List<string>();
            foreach (string[] package in Packages)
            {
                DeviceConfiguration configuration = Load(package[0], "UIConfiguration.xml");
                problems.AddRange(Descendants(configuration.GetSection("widgetSection")).OfType<MethodWidgetDefinition>()
                    .SelectMany(w => ScreenRules.WizardProblems(w, ClassesOf(configuration))).Select(p => package[0] + " " + p));
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// The classes of a widget or wizard share its controller (ScreenRules.ControllerProblems): a key a class reads with
        /// GetObject that another class sets is set by one on a widget or wizard the reader stands on; an operation that casts its widget
        /// to MethodWidget is listed on a wizard.
        /// </summary>
        [Fact]
        public void EachValueAClassReadsIsSetOnItsWidgetAndEachWizardsOperationIsOnAWizard()
        {
            List<string> problems = new List<string>();
            foreach (string[] package in Packages)
            {
                DeviceConfiguration configuration = Load(package[0], "UIConfiguration.xml");
                problems.AddRange(ScreenRules.ControllerProblems(Flow(), configuration.GetSection("widgetSection"), ClassesOf(configuration)).Select(p => package[0] + " " + p));
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        private static void CheckWizard(string package, MethodWidgetDefinition wizard, ITypeLoader loader, List<string> problems)
        {
            string start = string.IsNullOrEmpty(wizard.DefaultMethodPath) ? "OptionFlow" : wizard.DefaultMethodPath;
            if (Path(wizard, start) == null)
            {
                problems.Add(package + " " + wizard.Name + ": no path " + start + " to start with");
            }
            else if (start == "OptionFlow")
            {
                // The first page of OptionFlow picks the path (MethodPage.GetFlow calls back with its name).
                MethodPageDefinition picker = wizard.View.GetElement(Path(wizard, start).Children.OfType<ElementDefinition>().First().Name) as MethodPageDefinition;
                Type type = picker == null ? null : loader.LoadType(picker.Type);
                foreach (string path in type == null ? new string[0] : ScreenMetadata.Strings(type, "Invoke").Where(p => !p.Contains(" ") && Path(wizard, p) == null))
                {
                    problems.Add(package + " " + wizard.Name + ": " + picker.Name + " picks the path " + path + " its wizard lacks");
                }
            }
            foreach (ElementDefinition path in ((ElementDefinition)wizard.GetElement("methodPaths")).Children.OfType<ElementDefinition>())
            {
                foreach (ElementDefinition page in path.Children.OfType<ElementDefinition>().Where(p => !(wizard.View.GetElement(p.Name) is MethodPageDefinition)))
                {
                    problems.Add(package + " " + wizard.Name + ": the path " + path.Name + " names the page " + page.Name + " its view lacks");
                }
                MethodPageDefinition last = wizard.View.GetElement(path.Children.OfType<ElementDefinition>().Last().Name) as MethodPageDefinition;
                Type type = last == null ? null : loader.LoadType(last.Type);
                if (last != null && !last.IsLast && (type == null || ScreenMetadata.Strings(type, "AddMethodPath").All(p => CancelPaths.Contains(p))))
                {
                    problems.Add(package + " " + wizard.Name + ": the path " + path.Name + " ends on the page " + last.Name + " that is not marked last");
                }
            }
        }

        private static ElementDefinition Path(MethodWidgetDefinition wizard, string name)
        {
            ElementDefinition paths = wizard.GetElement("methodPaths") as ElementDefinition;
            return paths == null ? null : paths.GetElement(name) as ElementDefinition;
        }

        /// <summary>
        /// An operation is an OperationBase with a public bool Execute(), a mediator a WidgetMediatorBase, a page a
        /// MethodPage (read from the metadata: under Mono a class with WPF fields loads by name but can't be built).
        /// </summary>
        private static bool OfItsKind(ElementDefinition element, Type type)
        {
            if (element is OperationDefinition)
            {
                return ScreenMetadata.IsA(type, typeof(OperationBase).FullName)
                    && ScreenMetadata.Definition(type).Methods.Any(m => m.Name == "Execute" && m.IsPublic && !m.HasParameters && m.ReturnType.FullName == "System.Boolean");
            }
            if (element is WidgetMediatorDefinition)
            {
                return ScreenMetadata.IsA(type, typeof(SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase).FullName);
            }
            if (element is MethodPageDefinition)
            {
                return ScreenMetadata.IsA(type, typeof(SOLRELIO.Controls.MethodPage).FullName);
            }
            return false;
        }

        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // The XAML controls (WPF base classes) do not load under Mono; nothing of theirs is named by a configuration.
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
