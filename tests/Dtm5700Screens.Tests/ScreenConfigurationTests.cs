using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.Util;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// The 5700 UI configuration and the client and HART configurations of the screens' items, read from the 5700 package
    /// as the DTM reads them (DTMPackage, TypeLoader, DeviceConfiguration); the screens' classes are read from their
    /// assembly's metadata (most can't be loaded under Mono).
    /// </summary>
    public class ScreenConfigurationTests
    {
        internal const string PackageName = "SOLRELIO.DTM5700Package";

        internal static readonly ILogger Logger = new Logger(NLog.LogManager.GetLogger("Dtm5700Screens.Tests"));

        private static readonly string[] GenericWritePages = { "WriteMethod", "WriteMethod1", "WriteMethod2", "WriteMethod3" };

        static ScreenConfigurationTests()
        {
            // The job tests load the widget controller: the stand-ins go in before any class of the screens loads.
            WpfStandIns.Install();
        }

        internal static DTMPackage Package()
        {
            return new DTMPackage(new AssemblyPackageInformation(PackageName, "1.0.0.0", null, AppDomain.CurrentDomain.BaseDirectory), Logger);
        }

        internal static DeviceConfiguration LoadUIConfiguration(DTMPackage package)
        {
            DeviceConfiguration configuration = new DeviceConfiguration(new TypeLoader(package, Logger), Logger);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("UI5700.xml")));
            return configuration;
        }

        /// <summary>
        /// The screens' client device (ClientFDADevice with the package's client configuration) over the data source given.
        /// </summary>
        internal static ClientFDADevice ClientDevice(SOLRELIO.Network.IDataSource dataSource)
        {
            DTMContainer container = new DTMContainer();
            container.RegisterInstance<IDPIPackage>(Package());
            ClientFDADevice device = new ClientFDADevice(container, dataSource, Logger) { ResourceProvider = new ResourceProvider(Logger) };
            device.FDADeviceConfigurationPath = PackageName + "/FDADevice_V0.xml";
            device.InitializeDeviceConfiguration();
            return device;
        }

        private static Configuration LoadClientConfiguration(DTMPackage package)
        {
            Configuration configuration = new Configuration(new TypeLoader(package, Logger), Logger);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("FDADevice_V0.xml")));
            return configuration;
        }

        /// <summary>
        /// The assembly file and full class name of "Namespace.Class, Assembly".
        /// </summary>
        private static string[] ClassOf(IDPIPackage package, string typeName)
        {
            string[] parts = typeName.Split(',');
            return new[] { package.GetFileAbsoultePath(parts[1].Trim()) + ".dll", parts[0].Trim() };
        }

        /// <summary>
        /// The class each type name of the configuration names, from its assembly's metadata.
        /// </summary>
        private static Func<string, Mono.Cecil.TypeDefinition> ClassesOf(IDPIPackage package)
        {
            return typeName =>
            {
                string[] type = ClassOf(package, typeName);
                return ScreenMetadata.Definition(type[0], type[1]);
            };
        }

        /// <summary>
        /// Every use case the screens launch is a widget. Each widget (a widget nested in a layout is one of its own) and each
        /// wizard holds, in its layouts, every control its mediators, operations and pages look up (GetControl) and a
        /// control bound to every item they read from it (GetItem); every class it names is a class of its assembly with
        /// the base its place needs; no widget or page is empty (a layout with controls as its view's first child); every
        /// path a page adds is a path of its wizard, no path holds only generic write pages that bind nothing, and every
        /// path ends on a page that adds another path or on the page marked last.
        /// </summary>
        [Fact]
        public void EachScreenHoldsWhatItsCodeLooksUpAndEachWizardWalksToItsLastPage()
        {
            DTMPackage package = Package();
            DeviceConfiguration configuration = LoadUIConfiguration(package);
            List<WidgetDefinition> widgets = configuration.GetSection("widgetSection").Children.OfType<WidgetDefinition>().ToList();
            List<string> problems = new List<string>();
            Assert.False(widgets[0] is MethodWidgetDefinition);

            Dictionary<string, string> expectedBase = new Dictionary<string, string>
            {
                { typeof(MethodPageDefinition).Name, "MethodPage" }, { typeof(OperationDefinition).Name, "OperationBase" },
                { typeof(WidgetMediatorDefinition).Name, "WidgetMediatorBase" }
            };
            foreach (WidgetDefinition widget in widgets.SelectMany(Scopes))
            {
                List<ElementDefinition> own = Own(widget).ToList();
                HashSet<string> controls = new HashSet<string>(own.OfType<ControlDefinition>().Select(c => c.Name));
                HashSet<string> items = new HashSet<string>(own.OfType<ControlDefinition>().Select(c => c.DataItem).Where(i => i != null));
                MethodWidgetDefinition wizard = widget as MethodWidgetDefinition;
                ElementDefinition paths = wizard == null ? null : wizard.GetElement("methodPaths") as ElementDefinition;

                foreach (ElementDefinition typed in own.Where(e => !string.IsNullOrEmpty(e.Type)))
                {
                    string[] type = ClassOf(package, typed.Type);
                    IList<string> bases = ScreenMetadata.BasesOf(type[0], type[1]);
                    string where = widget.Name + "/" + typed.Name + " (" + type[1] + ")";
                    if (bases == null || (expectedBase.ContainsKey(typed.GetType().Name) && !bases.Contains(expectedBase[typed.GetType().Name])))
                    {
                        problems.Add(where + ": not a class of its kind");
                        continue;
                    }
                    problems.AddRange(ScreenMetadata.Strings(type[0], type[1], "GetControl").Where(c => !controls.Contains(c)).Select(c => where + " looks up the control " + c));
                    problems.AddRange(ScreenMetadata.Strings(type[0], type[1], "GetItem").Where(i => !items.Contains(i)).Select(i => where + " reads the item " + i + " no control binds"));
                    if (typed is MethodPageDefinition)
                    {
                        problems.AddRange(ScreenMetadata.Strings(type[0], type[1], "AddMethodPath").Where(p => !paths.ContainsElement(p)).Select(p => where + " adds the path " + p));
                    }
                }
                foreach (ButtonDefinition button in own.OfType<ButtonDefinition>().Where(b => b.ActionType == "Operation"))
                {
                    ElementDefinition operations = widget.GetElement("Operations") as ElementDefinition;
                    if (operations == null || !operations.ContainsElement(button.Action))
                        problems.Add(widget.Name + "/" + button.Name + " runs no operation of its widget");
                }

                if (wizard == null)
                {
                    if (IsEmpty(widget))
                        problems.Add(widget.Name + " is empty");
                    continue;
                }
                List<MethodPageDefinition> pages = wizard.View.Children.OfType<MethodPageDefinition>().ToList();
                problems.AddRange(pages.Where(IsEmpty).Select(p => widget.Name + "/" + p.Name + " is an empty page"));
                if (!paths.ContainsElement(wizard.DefaultMethodPath))
                    problems.Add(widget.Name + ": no default path " + wizard.DefaultMethodPath);
                foreach (ElementDefinition path in paths.Children.OfType<ElementDefinition>())
                {
                    List<MethodPageDefinition> walk = path.Children.Select(p => wizard.View.GetElement(p.Name) as MethodPageDefinition).ToList();
                    if (walk.Count == 0 || walk.Contains(null))
                    {
                        problems.Add(widget.Name + "/" + path.Name + " names a page its wizard lacks");
                        continue;
                    }
                    if (walk.All(p => GenericWritePages.Contains(ClassOf(package, p.Type)[1].Split('.').Last()) && !Bound(p).Any()))
                        problems.Add(widget.Name + "/" + path.Name + " holds only a placeholder page");
                    MethodPageDefinition last = walk.Last();
                    string[] lastClass = ClassOf(package, last.Type);
                    if (!last.IsLast && !ScreenMetadata.Calls(lastClass[0], lastClass[1], "AddMethodPath"))
                        problems.Add(widget.Name + "/" + path.Name + " ends on " + last.Name + ", neither the last page nor one that goes on");
                }
            }

            HashSet<string> widgetNames = new HashSet<string>(widgets.Select(w => w.Name));
            string screens = package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll";
            IEnumerable<string> launched = ScreenMetadata.Strings(screens, "LaunchUseCase")
                .Concat(widgets.SelectMany(w => Own(w)).OfType<ButtonDefinition>().Where(b => b.ActionType == "UseCase").Select(b => b.Action));
            foreach (DTMAlertDefinition alert in configuration.GetSection("dtmAlertSection").Children.OfType<DTMAlertGroupDefinition>().SelectMany(g => g.Children.OfType<DTMAlertDefinition>()))
                launched = launched.Concat(alert.Children.Select(link => link.Name)).Concat(new[] { alert.AdditionalInfoWidget });
            problems.AddRange(launched.Distinct().Where(u => !widgetNames.Contains(u)).Select(u => "the use case " + u + " is no widget"));

            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
            Assert.IsType<MethodWidgetDefinition>(configuration.GetWidgetDefinition("PerformAutoZeroCalibrationWidget"));
        }

        /// <summary>
        /// Each wizard's paths follow its pages' code (ScreenRules.WizardProblems): no page that writes its items in OnNext is
        /// marked last, no path ends on a page whose write calls back without adding a path, the default path holds no page
        /// of a path its earlier pages add, no page holds two controls of one name.
        /// </summary>
        [Fact]
        public void WizardPathsFollowThePagesCode()
        {
            DTMPackage package = Package();
            List<string> problems = LoadUIConfiguration(package).GetSection("widgetSection").Children.OfType<WidgetDefinition>().SelectMany(Scopes).OfType<MethodWidgetDefinition>()
                .SelectMany(w => ScreenRules.WizardProblems(w, ClassesOf(package))).ToList();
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
            DTMPackage package = Package();
            List<string> problems = ScreenRules.ControllerProblems(ScreenMetadata.Flow(package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll"),
                LoadUIConfiguration(package).GetSection("widgetSection"), ClassesOf(package)).ToList();
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// The names the screens' classes look up without writing them at the call (held in fields or arrays, returned, or
        /// given to a helper's argument) are where the literal ones are: each widget or wizard holds every control its
        /// mediators, operations and pages look up so (GetControl) and a control bound to every item they read so (GetItem).
        /// </summary>
        [Fact]
        public void EachScreenHoldsTheNamesItsCodePassesThroughFieldsArraysAndHelpers()
        {
            DTMPackage package = Package();
            NameFlow flow = ScreenMetadata.Flow(package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll");
            List<string> problems = new List<string>();
            int found = 0;
            foreach (WidgetDefinition widget in LoadUIConfiguration(package).GetSection("widgetSection").Children.OfType<WidgetDefinition>().SelectMany(Scopes))
            {
                List<ControlDefinition> controls = Own(widget).OfType<ControlDefinition>().ToList();
                foreach (string type in Own(widget).Where(e => !string.IsNullOrEmpty(e.Type)).Select(e => ClassOf(package, e.Type)[1]).Distinct())
                {
                    found += flow.Uses.Count(u => u.Owner == type && !u.Literal);
                    problems.AddRange(ScreenRules.Missing(flow, type, widget.Name, u => u.Call.Name == "GetControl", n => controls.Any(c => c.Name == n))
                        .Select(n => widget.Name + ": " + type + " looks up the control " + n));
                    problems.AddRange(ScreenRules.Missing(flow, type, widget.Name, u => u.Call.Name == "GetItem", n => controls.Any(c => c.DataItem == n))
                        .Select(n => widget.Name + ": " + type + " reads the item " + n + " no control binds"));
                }
            }
            Assert.True(found > 0, "no name passed through fields, arrays or helpers found");
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// Each control a class of a widget or wizard looks up and casts to a kind (as ButtonControl, a member of one) is of
        /// that kind (ScreenRules.KindProblems): the class its element type builds is that type or derives from it; an item
        /// whose Checked it reads is bound by a control that sets Checked.
        /// </summary>
        [Fact]
        public void EveryControlTheScreensCastIsOfThatKind()
        {
            DTMPackage package = Package();
            NameFlow flow = ScreenMetadata.Flow(package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll");
            Dictionary<string, Mono.Cecil.TypeDefinition> classes = ElementClasses();
            List<string> problems = new List<string>();
            int found = 0;
            foreach (WidgetDefinition widget in LoadUIConfiguration(package).GetSection("widgetSection").Children.OfType<WidgetDefinition>().SelectMany(Scopes))
            {
                List<ControlDefinition> controls = Own(widget).OfType<ControlDefinition>().ToList();
                foreach (string type in Own(widget).Where(e => !string.IsNullOrEmpty(e.Type)).Select(e => ClassOf(package, e.Type)[1]).Distinct())
                {
                    problems.AddRange(ScreenRules.KindProblems(flow, type, widget.Name, controls, classes).Select(p => widget.Name + ": " + p));
                    found += flow.Results.Count(r => r.Owner == type && r.Lookup == "GetControl" && r.Kind.StartsWith("SOLRELIO."));
                }
            }
            Assert.True(found > 0, "no control looked up and cast found");
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems.Distinct()));
        }

        /// <summary>
        /// The enumerations the screens name (GetEnumeration) are in the client configuration; the items they cast as
        /// EnumDataItem and those of the SelectControls are EnumVariables of its enumerations.
        /// </summary>
        [Fact]
        public void EveryEnumerationAndEnumeratedItemOfTheScreensIsInTheClientConfiguration()
        {
            DTMPackage package = Package();
            FDADeviceConfiguration client = new FDADeviceConfiguration(new TypeLoader(package, Logger), Logger);
            Assert.True(client.Load(package.GetFileAbsoultePath("FDADevice_V0.xml")));
            List<ControlDefinition> controls = LoadUIConfiguration(package).GetSection("widgetSection").Children.SelectMany(Descendants).OfType<ControlDefinition>().ToList();
            NameFlow flow = ScreenMetadata.Flow(package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll");
            Assert.Contains(flow.Uses, u => u.Call.Name == "GetEnumeration");
            Assert.Contains(flow.Results, r => r.Kind == typeof(SOLRELIO.Data.EnumDataItem).FullName);
            IEnumerable<string> problems = ScreenRules.EnumerationProblems(flow, Configured(), client, controls, ElementClasses());
            Assert.True(!problems.Any(), string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// Each control of the screens is given what its class needs to be shown, wired and typed into (ScreenRules.ControlProblems).
        /// </summary>
        [Fact]
        public void EachControlIsGivenWhatItsClassNeeds()
        {
            List<string> problems = ScreenRules.ControlProblems(PackageName + "/UI5700.xml", PackageName + "/FDADevice_V0.xml",
                ElementClasses()).ToList();
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// No item whose value the screens parse as a number from its text (ushort.TryParse, Convert.ToInt16 of a string) or
        /// compare as text with a number, and read as a Bool nowhere, is a Bool of the client configuration: a Bool reads
        /// "True" or "False".
        /// </summary>
        [Fact]
        public void NoItemTheScreensReadAsANumberIsBool()
        {
            DTMPackage package = Package();
            NameFlow flow = ScreenMetadata.Flow(package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll");
            Section variables = LoadClientConfiguration(package).GetSection("variableSection");
            HashSet<string> reached = flow.Reached(Configured());
            IEnumerable<string> problems = flow.ReadAsNumber.Where(r => reached.Contains(r[0]) && variables.GetElement(r[1]) is VariableDefinition v && v.DataType == "Bool"
                && !flow.ReadAsBool.Any(b => b[0] == r[0] && b[1] == r[1]))
                .Select(r => r[0] + " reads " + r[1] + " as a number; it is Bool").Distinct();
            Assert.True(!problems.Any(), string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// Every feature name the screens ask (IsFeatureEnabled) that a feature class of theirs answers (its IsFeatureEnabled
        /// compares the name with it: a case, ==, a key of its table) is defined in the client configuration's
        /// featureSection with that class, which the feature manager builds for the name.
        /// </summary>
        [Fact]
        public void EveryFeatureTheScreensAskIsDefinedWithTheClassThatAnswersIt()
        {
            DTMPackage package = Package();
            string screens = package.GetFileAbsoultePath("SOLRELIO.DTM5700BL") + ".dll";
            NameFlow flow = ScreenMetadata.Flow(screens);
            Section features = LoadClientConfiguration(package).GetSection("featureSection");
            List<string> problems = new List<string>();
            int found = 0;
            HashSet<string> reached = flow.Reached(Configured());
            foreach (Mono.Cecil.TypeDefinition feature in ScreenMetadata.Module(screens).Types.Where(t => ScreenMetadata.IsA(t, typeof(SOLRELIO.Feature.FeatureBase).FullName)))
            {
                Mono.Cecil.MethodDefinition answer = feature.Methods.FirstOrDefault(m => m.Name == "IsFeatureEnabled" && m.Parameters.Count == 1);
                HashSet<string> answered = new HashSet<string>(answer == null ? new string[0] : flow.ComparedWith(answer, 0).Select(c => c[1]));
                foreach (NameFlow.Use asked in flow.Uses.Where(u => u.Call.Name == "IsFeatureEnabled" && reached.Contains(u.Owner) && answered.Contains(u.Name)))
                {
                    found++;
                    FeatureDefinition definition = features.GetElement(asked.Name) as FeatureDefinition;
                    if (definition == null || ClassOf(package, definition.Type)[1] != feature.FullName)
                        problems.Add(asked.Owner + " asks the feature " + asked.Name + ", answered by " + feature.FullName + " but defined " + (definition == null ? "nowhere" : "with " + definition.Type));
                }
            }
            Assert.True(found > 0, "no feature asked and answered found");
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems.Distinct()));
        }

        /// <summary>
        /// Every element type the widgets of the shipped UI configurations (5700 and Orion) use is built by the control
        /// factory (DtmDeviceControlFactory): from the class its type section entry names (objectType, a class of its
        /// assembly), else from a template of SOLRELIO.Controls' ControlTemplates.xaml or the host's "Widget"; or it only
        /// describes its widget (view, mediators, operations, method paths).
        /// </summary>
        [Fact]
        public void EveryElementTypeOfTheShippedScreensHasATemplate()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            HashSet<string> templates = new HashSet<string>(XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ControlTemplates.xaml"))
                .Root.Elements().Select(t => (string)t.Attribute(x + "Key"))) { "Widget", "View", "Mediators", "Mediator", "Operations", "Operation", "methodPaths", "MethodPath", "Page" };
            List<string> problems = new List<string>();
            foreach (string file in new[] { PackageName + "/UI5700.xml", "SOLRELIO.OrionGDMPackage/UIConfiguration.xml", "SOLRELIO.OrionELVABEXPackage/UIConfiguration.xml", "SOLRELIO.OrionHFVMPackage/UIConfiguration.xml" })
            {
                XElement root = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)).Root;
                Dictionary<string, string> objectTypes = root.Element("configurationElementTypeSection").Elements("add").ToDictionary(a => (string)a.Attribute("name"), a => (string)a.Attribute("objectType"));
                foreach (string type in root.Element("widgetSection").Descendants().Select(e => e.Name.LocalName).Distinct())
                {
                    string objectType = objectTypes.ContainsKey(type) ? objectTypes[type] : null;
                    string[] objectClass = objectType == null ? null : ClassOf(Package(), objectType);
                    if (objectType != null ? ScreenMetadata.BasesOf(objectClass[0], objectClass[1]) == null : !templates.Contains(type))
                        problems.Add(file + ": no template for " + type);
                }
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// Every item a control of the screens binds (and every alert) is a variable of the client configuration with a data
        /// type; each one the device holds has a read command and, unless it is read only, a write command in both HART
        /// command configurations, whose numbers are unique; the licence codes are read only and no command writes them.
        /// </summary>
        [Fact]
        public void EveryScreenItemIsAClientVariableWithItsHartCommands()
        {
            DTMPackage package = Package();
            DeviceConfiguration ui = LoadUIConfiguration(package);
            Section variables = LoadClientConfiguration(package).GetSection("variableSection");
            IEnumerable<string> bound = ui.GetSection("widgetSection").Children.SelectMany(Descendants).OfType<ControlDefinition>()
                .Select(c => c.DataItem).Where(i => i != null)
                .Concat(ui.GetSection("dtmAlertSection").Children.SelectMany(Descendants).OfType<DTMAlertDefinition>().Select(a => a.Name));
            List<string> problems = new List<string>();
            foreach (string file in new[] { "HART5700_V0.xml", "HART5700_V1.xml" })
            {
                List<XElement> commands = XDocument.Load(package.GetFileAbsoultePath(file)).Descendants("commandSection").Elements()
                    .Where(c => (string)c.Attribute("typeof") == "HartCommand").ToList();
                problems.AddRange(commands.Where(c => c.Attribute("number") != null).GroupBy(c => (string)c.Attribute("number"))
                    .Where(g => g.Count() > 1).Select(g => file + ": command number " + g.Key + " is used twice"));
                Func<string, string, bool> has = (item, access) => commands.Any(c => (string)c.Attribute("access") == access
                    && c.Elements(access == "Read" ? "Reply" : "Request").Concat(c.Elements(access == "Read" ? "ExtensionReply" : "ExtensionRequest")).Elements().Any(p => (string)p.Attribute("name") == item));
                foreach (string item in bound.Distinct())
                {
                    VariableDefinition variable = variables.GetElement(item) as VariableDefinition;
                    if (variable == null || string.IsNullOrEmpty(variable.DataType))
                    {
                        problems.Add(item + " is no client variable with a data type");
                        continue;
                    }
                    if (variable.Source == "Screen")
                        continue;
                    if (!has(item, "Read"))
                        problems.Add(file + ": no command reads " + item);
                    if (variable.Access != "Read" && !has(item, "ReadWrite"))
                        problems.Add(file + ": no command writes " + item);
                }
                foreach (string licence in new[] { "FeatureKeyCodeLicense", "FeatureKeyCodePermanentLicense" })
                {
                    if (((VariableDefinition)variables.GetElement(licence)).Access != "Read" || has(licence, "ReadWrite"))
                        problems.Add(file + ": the licence code " + licence + " can be written");
                }
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// A control binds its item through the client device (CreateBindableDataItem): the item's element type gives its
        /// class, so an output's variable code is an enumerated item whose value selects its code (DampingMediator and the
        /// other output mediators read CurrentEnumDataValue) and a damping value a plain item.
        /// </summary>
        [Fact]
        public void TheClientDeviceCreatesTheItemsTheControlsBind()
        {
            DTMContainer container = new DTMContainer();
            container.RegisterInstance<IDPIPackage>(Package());
            ClientFDADevice device = new ClientFDADevice(container, null, Logger) { ResourceProvider = new ResourceProvider(Logger) };
            device.FDADeviceConfigurationPath = PackageName + "/FDADevice_V0.xml";
            device.InitializeDeviceConfiguration();

            EnumDataItem code = device.CreateBindableDataItem("PrimaryMAOVariableCode") as EnumDataItem;
            Assert.NotNull(code);
            code.SetValue((byte)1);
            Assert.Equal("1", code.CurrentEnumDataValue.Value.ToString());
            DataItem damping = device.CreateBindableDataItem("AddedDampingOnPrimaryMaOutput");
            Assert.NotNull(damping);
            Assert.IsNotType<EnumDataItem>(damping);
        }

        /// <summary>
        /// A feature of the screens, built as the feature manager builds it over a device that answers its read (a
        /// licence for single-liquid APM, API, concentration measurement and fuel consumption, output type 1, preset 2
        /// on, burst message 1 on command 48, specific gravity, frequency output on channel B, a straight tube sensor, the
        /// API, concentration measurement, gas standard volume and fuel consumption switches on, a CP core attached, two
        /// batch stages, mass as batch source), tells its listeners it is initialized (FeatureChanged, on which the
        /// feature manager refreshes the controls) once it answers from the value read.
        /// </summary>
        [Fact]
        public void AFeatureAnswersFromTheReadValueWhenItTellsItIsInitialized()
        {
            RecordingDevice dataSource = new RecordingDevice(typeof(SOLRELIO.Network.IDataSource))
            {
                Values =
                {
                    { "FeatureKeyCodePermanentLicense", 0x8118u }, { "OutputType", (byte)1 },
                    { "Preset2", true }, { "Preset3", false }, { "Preset4", false }, { "Preset5", false }, { "Preset6", false },
                    { "BurstCommandIndex0", (short)48 }, { "BurstCommandIndex1", (short)3 }, { "BurstCommandIndex2", (short)9 },
                    { "EnhancedDensityMode", (byte)2 }, { "SensorTypeCode", (byte)1 },
                    { "OutputChannelATypeAssignment", (byte)0 }, { "OutputChannelBTypeAssignment", (byte)10 }, { "OutputChannelCTypeAssignment", (byte)0 }, { "OutputChannelDTypeAssignment", (byte)0 },
                    { "enable_api", (byte)1 }, { "CM_enable", (byte)1 }, { "EnableGasStdVolCalcs", true }, { "EnableFuelConsumption", (byte)1 },
                    { "DeviceTypeCodeForAttachedCore", (byte)40 }, { "NoOfBatchStages", (byte)2 }, { "BatcherFlowSource", (byte)0 }
                }
            };
            ClientFDADevice device = ClientDevice((SOLRELIO.Network.IDataSource)dataSource.GetTransparentProxy());
            device.InitializeFeatures();
            foreach (string name in new[] { "IsAPMSingleLiquidEnabled", "IsPreset2Enabled", "IsBurstMessageOneDeviceStatus", "IsCMValSpecificGravity", "IsChannelBFrequencyOutput", "IsStraightTubeSensor",
                "IsAPICoilEnabled", "IsConcentrationMeasurementCoilEnabled", "IsGSVCoilEnabled", "IsFuelConsumptionEnabled", "IsCoreProcessorConnected", "IsNoOfBatchStagesTwo", "IsBatchSourceMassEnabled" })
            {
                Assert.True(EnabledWhenInitialized(device, name) == true, name);
            }
        }

        /// <summary>
        /// As above for the frequency outputs feature, whose read value turns the single-mode check off: with frequency
        /// output on channels B and C and frequency output mode 1 read, it tells its listeners it is initialized once the
        /// single-mode check no longer passes.
        /// </summary>
        [Fact]
        public void TheFrequencyOutputsFeatureAnswersFromTheReadModeWhenItTellsItIsInitialized()
        {
            RecordingDevice dataSource = new RecordingDevice(typeof(SOLRELIO.Network.IDataSource))
            {
                Values =
                {
                    { "OutputChannelATypeAssignment", (byte)0 }, { "OutputChannelBTypeAssignment", (byte)10 }, { "OutputChannelCTypeAssignment", (byte)1 },
                    { "OutputChannelDTypeAssignment", (byte)0 }, { "FrequencyOutputMode", (ushort)1 }
                }
            };
            ClientFDADevice device = ClientDevice((SOLRELIO.Network.IDataSource)dataSource.GetTransparentProxy());
            device.InitializeFeatures();
            bool? enabledWhenTold = EnabledWhenInitialized(device, "IsFrequencyOutputSingleModeAssigned");
            Assert.True(device.IsFeatureSetMatch("IsChannelBFrequencyOutput And IsChannelCFrequencyOutput"));
            Assert.True(enabledWhenTold == false);
        }

        /// <summary>
        /// Builds the named feature of the device's configuration as the feature manager builds it, initializes it, and
        /// gives what it answered for its name when it told its listeners it was initialized (null if it did not tell).
        /// </summary>
        private static bool? EnabledWhenInitialized(ClientFDADevice device, string name)
        {
            Type type = device.TypeLoader.LoadType(((FeatureDefinition)device.FDADeviceConfiguration.GetSection("featureSection").GetElement(name)).Type);
            SOLRELIO.Feature.IFeature feature = (SOLRELIO.Feature.IFeature)Activator.CreateInstance(type, name, string.Empty, device, Logger);
            bool? enabledWhenTold = null;
            feature.FeatureChanged += (sender, args) => enabledWhenTold = feature.IsFeatureEnabled(name);
            feature.InitializeFeature();
            return enabledWhenTold;
        }

        /// <summary>
        /// The DTM's client configuration with the screens' items: each feature and formatter class it names is a
        /// class of its assembly of the right kind.
        /// </summary>
        [Fact]
        public void EveryFeatureAndFormatterOfTheClientConfigurationResolves()
        {
            DTMPackage package = Package();
            Configuration configuration = LoadClientConfiguration(package);
            List<string> problems = new List<string>();
            foreach (FeatureDefinition feature in configuration.GetSection("featureSection").Children.OfType<FeatureDefinition>())
            {
                string[] type = ClassOf(package, feature.Type);
                IList<string> bases = ScreenMetadata.BasesOf(type[0], type[1]);
                if (bases == null || bases.FirstOrDefault() != "FeatureBase")
                    problems.Add(feature.Name + ": " + feature.Type);
            }
            Assert.Empty(problems);
        }

        /// <summary>
        /// A formatter of the screens built as the client device builds the formatters of its configuration (the type
        /// loaded by name, created with the logger, given its definition): the hysteresis fraction is shown as percent.
        /// </summary>
        [Fact]
        public void TheHysteresisFormatterOfTheClientConfigurationShowsPercent()
        {
            DTMPackage package = Package();
            TypeLoader typeLoader = new TypeLoader(package, Logger);
            Configuration configuration = new Configuration(typeLoader, Logger);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("FDADevice_V0.xml")));

            FormatterDefinition definition = configuration.GetSection("formatterSection").GetElement("FlowRateSwitchHysteresisFormatter") as FormatterDefinition;
            IValueFormatter formatter = Activator.CreateInstance(typeLoader.LoadType(definition.Type), Logger) as IValueFormatter;
            formatter.Definition = definition;
            formatter.Initialize();

            Assert.Equal(string.Format("{0:0.00000}", 5.0f), formatter.Format(0.05f, null));
            Assert.Equal("", formatter.Format(null, null));
        }

        /// <summary>
        /// The classes the UI and client configurations name (the screens' code runs from these).
        /// </summary>
        private static Dictionary<string, Mono.Cecil.TypeDefinition> ElementClasses()
        {
            return ScreenRules.ElementClasses(PackageName + "/UI5700.xml", "ControlTemplates.xaml", "SOLRELIO.Controls.dll");
        }

        private static List<string> Configured()
        {
            return ScreenRules.Configured(PackageName + "/UI5700.xml", PackageName + "/FDADevice_V0.xml").ToList();
        }

        /// <summary>
        /// The widget and every widget nested in its layouts (each has its own controller).
        /// </summary>
        private static IEnumerable<WidgetDefinition> Scopes(WidgetDefinition widget)
        {
            yield return widget;
            foreach (WidgetDefinition nested in Descendants(widget).OfType<WidgetDefinition>())
                yield return nested;
        }

        /// <summary>
        /// The elements of a widget that are not inside a widget nested in it.
        /// </summary>
        private static IEnumerable<ElementDefinition> Own(IConfigurationElement element)
        {
            foreach (IConfigurationElement child in element.Children)
            {
                if (child is ElementDefinition)
                    yield return (ElementDefinition)child;
                if (!(child is WidgetDefinition))
                {
                    foreach (ElementDefinition grandChild in Own(child))
                        yield return grandChild;
                }
            }
        }

        private static IEnumerable<IConfigurationElement> Descendants(IConfigurationElement element)
        {
            foreach (IConfigurationElement child in element.Children)
            {
                yield return child;
                foreach (IConfigurationElement descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// A widget or page is empty without a layout holding controls as its view's first child.
        /// </summary>
        private static bool IsEmpty(ElementDefinition widgetOrPage)
        {
            ElementDefinition view = widgetOrPage.ContainsElement("View") ? widgetOrPage.GetElement("View") as ElementDefinition : null;
            LayoutDefinition layout = view == null ? null : view.Children.FirstOrDefault() as LayoutDefinition;
            return layout == null || layout.Children.Count == 0;
        }

        private static IEnumerable<string> Bound(MethodPageDefinition page)
        {
            return Descendants(page).OfType<ControlDefinition>().Select(c => c.DataItem).Where(i => i != null);
        }
    }
}
