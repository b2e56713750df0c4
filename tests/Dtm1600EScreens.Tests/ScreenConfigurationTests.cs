using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Shared;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DTM1600RALTEVIO;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Dtm1600EScreens.Tests
{
    /// <summary>
    /// The 1600E UI configuration and the client configuration with the screens' items, read from the 1600E package as
    /// the UI device reads them (DTMPackage, TypeLoader, DeviceConfiguration), against what the screens' assembly
    /// declares, launches and looks up by name.
    /// </summary>
    public class ScreenConfigurationTests
    {
        private const string ScreensAssembly = "SOLRELIO.DTM1600RALTEVIO";

        /// <summary>
        /// The methods whose literal argument names a control, and those whose literal argument names an item.
        /// </summary>
        private static readonly string[] ControlLookups = { "GetControl", "ShowLayout", "HideLayout", "ShowGroup", "HideGroup" };
        private static readonly string[] ItemUses = { "GetItem", "get_Item", "Contains", "ReadValue", "Write", "GetOrCreateVariable", ".ctor", "set_Name" };
        private static readonly string[] NamedItems = { "GetItem", "ReadValue", "Write", "GetOrCreateVariable", "set_Name", ".ctor" };

        static ScreenConfigurationTests()
        {
            WpfStandIns.Install();
        }

        private static string ScreensFile()
        {
            return Path.Combine(ScreenDevice.BinFolder, ScreensAssembly + ".dll");
        }

        private static DeviceConfiguration LoadUIConfiguration(out IDPIPackage package)
        {
            package = ScreenDevice.NewPackage();
            DeviceConfiguration configuration = new DeviceConfiguration(new TypeLoader(package, ScreenDevice.Log), ScreenDevice.Log);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("DTM1600EUI.xml")));
            return configuration;
        }

        /// <summary>
        /// The base class names of "Namespace.Class, Assembly" in the package's assembly of that name, or null.
        /// </summary>
        private static IList<string> BasesOf(IDPIPackage package, string typeName)
        {
            string[] parts = typeName.Split(',');
            return parts.Length < 2 ? null : ScreenMetadata.BasesOf(package.GetFileAbsoultePath(parts[1].Trim()) + ".dll", parts[0].Trim());
        }

        private static IEnumerable<string> Strings(string typeName, IEnumerable<string> methods, string skip = null)
        {
            return methods.SelectMany(method => ScreenMetadata.Strings(ScreensFile(), typeName.Split(',')[0].Trim(), method, skip)).Distinct();
        }

        /// <summary>
        /// Every use case the screens launch by name is a widget of the configuration, as are the alerts' links and the
        /// use cases operations launch by their value, and the alert groups the function check details look up by name
        /// are there; every class named by type (pages, operations, mediators) is a class of its assembly with the base
        /// class its place needs.
        /// </summary>
        [Fact]
        public void EveryUseCaseTheScreensLaunchIsAWidgetAndEveryTypeResolves()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            List<string> problems = new List<string>();

            List<string> launched = ScreenMetadata.Strings(ScreensFile(), "LaunchUseCase").ToList();
            Assert.Contains("InputsOutputsMethod", launched);
            problems.AddRange(launched.Where(name => configuration.GetWidgetDefinition(name) == null).Select(name => "use case " + name));

            Section alerts = configuration.GetSection("dtmAlertSection");
            foreach (DTMAlertDefinition alert in alerts.Children.SelectMany(group => group.Children).OfType<DTMAlertDefinition>())
            {
                problems.AddRange(alert.Children.Select(link => link.Name).Where(name => configuration.GetWidgetDefinition(name) == null)
                    .Select(name => "alert " + alert.Name + ": use case " + name));
            }
            problems.AddRange(new[] { "a", "b", "c", "d", "e", "f", "g", "z" }.Where(letter => !alerts.ContainsElement("FunctionCheckFailed" + letter))
                .Select(letter => "alert group FunctionCheckFailed" + letter));

            foreach (OperationDefinition operation in Descendants(configuration).OfType<OperationDefinition>().Where(o => o.Type.Contains("ViewAPMTrendsOperation")))
            {
                if (configuration.GetWidgetDefinition(operation.Value) == null)
                    problems.Add(operation.Name + ": use case " + operation.Value);
            }

            Dictionary<string, string> expectedBase = new Dictionary<string, string>
            {
                { typeof(MethodPageDefinition).Name, "MethodPage" }, { typeof(OperationDefinition).Name, "OperationBase" },
                { typeof(WidgetMediatorDefinition).Name, "WidgetMediatorBase" }
            };
            foreach (ElementDefinition typed in Descendants(configuration).OfType<ElementDefinition>().Where(e => !string.IsNullOrEmpty(e.Type)))
            {
                IList<string> bases = BasesOf(package, typed.Type);
                if (bases == null)
                    problems.Add(typed.Name + ": type " + typed.Type + " not found");
                else if (expectedBase.ContainsKey(typed.GetType().Name) && !bases.Contains(expectedBase[typed.GetType().Name]))
                    problems.Add(typed.Name + ": " + typed.Type + " derives from " + string.Join(", ", bases));
            }

            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        /// <summary>
        /// The names of the client configuration's variables, as the screens' device loads it.
        /// </summary>
        private static HashSet<string> VariableNames()
        {
            using (ScreenDevice device = new ScreenDevice())
            {
                return new HashSet<string>(device.ClientDevice.FDADeviceConfiguration.GetSection("variableSection").Children.Select(v => v.Name));
            }
        }

        /// <summary>
        /// Each widget and each wizard page shows a layout (the View's first child) with controls; each holds the
        /// controls its classes (mediators, operations, page) look up by name and a control bound to each item their
        /// code names (a page's lookups may be met by another page of its wizard, whose controller they share).
        /// </summary>
        [Fact]
        public void EveryWidgetAndPageHoldsTheControlsAndItemsItsCodeLooksUp()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            HashSet<string> variables = VariableNames();
            List<string> problems = new List<string>();

            foreach (View view in Views(configuration))
            {
                ElementDefinition layout = view.Definition.GetElement("View") == null ? null : view.Definition.GetElement("View").Children.FirstOrDefault() as LayoutDefinition;
                if ((layout == null || !layout.Children.Any()) && !(view.Definition is MethodWidgetDefinition))
                {
                    problems.Add(view.Where + ": no layout with controls");
                }
                foreach (string type in view.Types)
                {
                    problems.AddRange(Strings(type, ControlLookups).Where(name => view.Held.All(c => c.Name != name))
                        .Select(name => view.Where + ": control " + name + " of " + type));
                    problems.AddRange(Strings(type, ItemUses).Where(variables.Contains).Where(name => view.Held.All(c => c.DataItem != name))
                        .Select(name => view.Where + ": item " + name + " of " + type));
                }
            }

            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        /// <summary>
        /// The names the screens' classes look up without writing them at the call (held in fields or arrays, returned, or
        /// given to a helper's argument) are where the literal ones are: each widget and page holds the controls its
        /// classes look up so and a control bound to each item of the client configuration they name so; every item
        /// they read or write so is a variable.
        /// </summary>
        [Fact]
        public void EveryWidgetAndPageHoldsTheNamesItsCodePassesThroughFieldsArraysAndHelpers()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            HashSet<string> variables = VariableNames();
            NameFlow flow = ScreenMetadata.Flow(ScreensFile());
            Func<IEnumerable<string>, Func<NameFlow.Use, bool>> lookups = names => u => names.Contains(u.Call.Name) && !u.Created;
            List<string> problems = new List<string>();
            int found = 0;
            foreach (View view in Views(configuration))
            {
                foreach (string type in view.Types.Select(t => t.Split(',')[0].Trim()))
                {
                    found += flow.Uses.Count(u => u.Owner == type && !u.Literal);
                    problems.AddRange(ScreenRules.Missing(flow, type, view.Widget, lookups(ControlLookups), name => view.Held.Any(c => c.Name == name))
                        .Select(name => view.Where + ": control " + name + " of " + type));
                    problems.AddRange(ScreenRules.Missing(flow, type, view.Widget, lookups(ItemUses), name => !variables.Contains(name) || view.Held.Any(c => c.DataItem == name))
                        .Select(name => view.Where + ": item " + name + " of " + type));
                }
            }
            foreach (Mono.Cecil.TypeDefinition type in ScreenMetadata.Module(ScreensFile()).Types)
            {
                problems.AddRange(ScreenRules.Missing(flow, type.FullName, null, lookups(NamedItems), name => !Regex.IsMatch(name, @"^\w+$") || variables.Contains(name))
                    .Select(name => "item " + name + " of " + type.FullName + " is no variable"));
            }
            Assert.True(found > 0, "no name passed through fields, arrays or helpers found");
            Assert.True(problems.Count == 0, string.Join("\n", problems.Distinct()));
        }

        /// <summary>
        /// Each control a class of a widget or page looks up and casts to a kind (as IPTextNewBox, a member of one) is of
        /// that kind (the class its element type builds is that type or derives from it); an item whose Checked it reads is
        /// bound by a control that sets Checked.
        /// </summary>
        [Fact]
        public void EveryControlTheScreensCastIsOfThatKind()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            Dictionary<string, Mono.Cecil.TypeDefinition> classes = ElementClasses(package);
            List<string> problems = new List<string>();
            int found = 0;
            foreach (View view in Views(configuration))
            {
                problems.AddRange(view.Types.SelectMany(type => ScreenRules.KindProblems(ScreenMetadata.Flow(ScreensFile()), type.Split(',')[0].Trim(), view.Widget, view.Held, classes)).Select(p => view.Where + ": " + p));
                found += view.Types.Sum(type => ScreenMetadata.Flow(ScreensFile()).Results.Count(r => r.Owner == type.Split(',')[0].Trim() && r.Lookup == "GetControl" && r.Kind.StartsWith("SOLRELIO.")));
            }
            Assert.True(found > 0, "no control looked up and cast found");
            Assert.True(problems.Count == 0, string.Join("\n", problems.Distinct()));
        }

        /// <summary>
        /// Each control of the screens is given what its class needs to be shown, wired and typed into (ScreenRules.ControlProblems).
        /// </summary>
        [Fact]
        public void EachControlIsGivenWhatItsClassNeeds()
        {
            IDPIPackage package;
            LoadUIConfiguration(out package);
            List<string> problems = ScreenRules.ControlProblems(package.GetFileAbsoultePath("DTM1600EUI.xml"), ScreenDevice.PackageName + "/FDADevice_V0.xml", ElementClasses(package)).ToList();
            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        /// <summary>
        /// The enumerations the screens name (GetEnumeration) are in the client configuration; the items they cast as
        /// EnumDataItem and those of the SelectControls are EnumVariables of its enumerations.
        /// </summary>
        [Fact]
        public void EveryEnumerationAndEnumeratedItemOfTheScreensIsInTheClientConfiguration()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            using (ScreenDevice device = new ScreenDevice())
            {
                Assert.Contains(ScreenMetadata.Flow(ScreensFile()).Uses, u => u.Call.Name == "GetEnumeration");
                Assert.Contains(ScreenMetadata.Flow(ScreensFile()).Results, r => r.Kind == typeof(SOLRELIO.Data.EnumDataItem).FullName);
                IEnumerable<string> problems = ScreenRules.EnumerationProblems(ScreenMetadata.Flow(ScreensFile()),
                    ScreenRules.Configured(package.GetFileAbsoultePath("DTM1600EUI.xml"), ScreenDevice.PackageName + "/FDADevice_V0.xml").ToList(), device.ClientDevice.FDADeviceConfiguration,
                    Descendants(configuration.GetSection("widgetSection")).OfType<ControlDefinition>().ToList(), ElementClasses(package));
                Assert.True(!problems.Any(), string.Join("\n", problems));
            }
        }

        /// <summary>
        /// A wizard starts with a path it holds; every path holds pages of its View and ends at the page marked last, or
        /// at a page whose code (outside its cancel) goes on with another path of the wizard than the one every page takes
        /// when its write fails (Process_Abort_Flow); every path its pages add is there.
        /// </summary>
        [Fact]
        public void EveryWizardPathRunsThroughItsPagesToTheLastPage()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            List<string> problems = new List<string>();

            foreach (MethodWidgetDefinition wizard in configuration.GetSection("widgetSection").Children.OfType<MethodWidgetDefinition>())
            {
                ElementDefinition paths = wizard.GetElement("methodPaths") as ElementDefinition;
                if (!paths.ContainsElement(wizard.DefaultMethodPath))
                {
                    problems.Add(wizard.Name + ": first path " + wizard.DefaultMethodPath);
                }
                foreach (IConfigurationElement path in paths.Children)
                {
                    List<MethodPageDefinition> pages = path.Children.Select(page => wizard.View.GetElement(page.Name) as MethodPageDefinition).ToList();
                    if (pages.Count == 0 || pages.Contains(null))
                    {
                        problems.Add(wizard.Name + ": pages of path " + path.Name);
                        continue;
                    }
                    MethodPageDefinition last = pages.Last();
                    if (!last.IsLast && !Strings(last.Type, new[] { "AddMethodPath" }, "OnCancel").Any(p => p != "Process_Abort_Flow" && paths.ContainsElement(p)))
                    {
                        problems.Add(wizard.Name + ": path " + path.Name + " ends at " + last.Name);
                    }
                }
                foreach (MethodPageDefinition page in wizard.View.Children.OfType<MethodPageDefinition>())
                {
                    problems.AddRange(Strings(page.Type, new[] { "AddMethodPath" }).Where(name => !paths.ContainsElement(name))
                        .Select(name => wizard.Name + ": path " + name + " of page " + page.Name));
                }
            }

            Assert.True(problems.Count == 0, string.Join("\n", problems));
            Assert.True(((MethodPageDefinition)((MethodWidgetDefinition)configuration.GetWidgetDefinition("FactoryResetMethod")).View.GetElement("DonePage")).IsLast);
        }

        /// <summary>
        /// Each wizard's paths follow its pages' code (ScreenRules.WizardProblems): no page that writes its items in OnNext is
        /// marked last, no path ends on a page whose write calls back without adding a path, the default path holds no page
        /// of a path its earlier pages add, no page holds two controls of one name.
        /// </summary>
        [Fact]
        public void WizardPathsFollowThePagesCode()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            List<string> problems = Descendants(configuration.GetSection("widgetSection")).OfType<MethodWidgetDefinition>()
                .SelectMany(w => ScreenRules.WizardProblems(w, ClassesOf(package))).ToList();
            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        /// <summary>
        /// The classes of a widget or wizard share its controller (ScreenRules.ControllerProblems): a key a class reads with
        /// GetObject that another class sets is set by one on a widget or wizard the reader stands on; an operation that casts its widget
        /// to MethodWidget is listed on a wizard.
        /// </summary>
        [Fact]
        public void EachValueAClassReadsIsSetOnItsWidgetAndEachWizardsOperationIsOnAWizard()
        {
            IDPIPackage package;
            DeviceConfiguration configuration = LoadUIConfiguration(out package);
            List<string> problems = ScreenRules.ControllerProblems(ScreenMetadata.Flow(ScreensFile()), configuration.GetSection("widgetSection"),
                ClassesOf(package)).ToList();
            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        /// <summary>
        /// The client configuration with the screens' items: each feature class it names is a feature of the screens'
        /// assembly; every item the screens' code reads or writes by name, and every item a control binds, is a
        /// variable; a device variable is read (and, unless read only, written) through a command of the type its
        /// variable has; the licence codes are read only, with no write command; the download list holds written device
        /// parameters.
        /// </summary>
        [Fact]
        public void EveryItemOfTheScreensIsAVariableWithItsTypeAndCommands()
        {
            IDPIPackage package;
            DeviceConfiguration ui = LoadUIConfiguration(out package);
            using (ScreenDevice device = new ScreenDevice())
            {
                FDADeviceConfiguration configuration = device.ClientDevice.FDADeviceConfiguration;
                List<string> problems = new List<string>();
                foreach (FeatureDefinition feature in configuration.GetSection("featureSection").Children.OfType<FeatureDefinition>())
                {
                    IList<string> bases = BasesOf(device.Package, feature.Type);
                    if (bases == null || !bases.Contains("FeatureBase"))
                        problems.Add(feature.Name + ": " + feature.Type);
                }

                Dictionary<string, VariableDefinition> variables = configuration.GetSection("variableSection").Children.OfType<VariableDefinition>().ToDictionary(v => v.Name);
                Dictionary<string, XElement> commands = XDocument.Load(Path.Combine(ScreenDevice.BinFolder, ScreenDevice.PackageName, "EthernetIP1600E_V0.xml"))
                    .Descendants("commandSection").Elements().ToDictionary(command => (string)command.Attribute("name"));

                IEnumerable<string> named = ScreenMetadata.Module(ScreensFile()).Types.Select(t => t.FullName).SelectMany(t => Strings(t, NamedItems));
                IEnumerable<string> bound = Descendants(ui).OfType<ControlDefinition>().Select(c => c.DataItem).Where(i => !string.IsNullOrEmpty(i));
                problems.AddRange(named.Concat(bound).Where(name => Regex.IsMatch(name, @"^\w+$") && !variables.ContainsKey(name)).Distinct()
                    .Select(name => "item " + name + " is no variable"));

                Dictionary<string, string[]> commandType = new Dictionary<string, string[]> { { "String", new[] { "Packed", "String" } } };
                foreach (VariableDefinition variable in variables.Values.Where(v => v.Source != "Screen"))
                {
                    XElement command;
                    if (!commands.TryGetValue(variable.Name, out command))
                    {
                        problems.Add("item " + variable.Name + " has no command");
                        continue;
                    }
                    string[] types = commandType.ContainsKey(variable.DataType) ? commandType[variable.DataType] : new[] { variable.DataType };
                    int length = variable.DataType == "Float" || variable.DataType == "UInt32" ? 4 : 2, commandLength = (int)command.Attribute("length");
                    bool bytes = variable.DataType == "String" || variable.DataType == "Packed";
                    if (!types.Contains((string)command.Attribute("dataType")) || (bytes ? commandLength < 4 || commandLength % 2 != 0 : commandLength != length))
                        problems.Add("item " + variable.Name + " (" + variable.DataType + ") has a command of " + (string)command.Attribute("dataType"));
                    bool written = (string)command.Attribute("writeCommand") != string.Empty;
                    if (written ? variable.Name.StartsWith("FeatureKeyCode") : variable.Access != "Read")
                        problems.Add("item " + variable.Name + (written ? " is a licence code written" : " has no write command"));
                }

                IEnumerable<string> download = configuration.GetSection("downloadSection").Children.SelectMany(group => group.Children).Select(item => item.Name);
                problems.AddRange(download.Where(name => !variables.ContainsKey(name) || variables[name].Access != "ReadWrite" || variables[name].Value == null
                    || (string)commands[name].Attribute("writeCommand") == string.Empty).Select(name => "download item " + name));

                Assert.True(problems.Count == 0, string.Join("\n", problems));
                Assert.Equal("Float", variables["AddedDampingOnPrimaryMaOutput"].DataType);
                Assert.Contains("AddedDampingOnPrimaryMaOutput", download);
            }
        }

        /// <summary>
        /// Every item whose value a class of the screens that parses Bools (bool.Parse, bool.TryParse, a compare with "True"
        /// or "False") reads as a Bool, and as a number nowhere, is a Bool of the client configuration: a UInt16 never reads
        /// "True". (Convert.ToBoolean of a number's value alone is left: it reads any number; so are the codes of an
        /// EnumVariable.)
        /// </summary>
        [Fact]
        public void EveryItemTheScreensReadAsABoolIsBool()
        {
            IDPIPackage package;
            LoadUIConfiguration(out package);
            NameFlow flow = ScreenMetadata.Flow(ScreensFile());
            HashSet<string> reached = flow.Reached(ScreenRules.Configured(package.GetFileAbsoultePath("DTM1600EUI.xml"), ScreenDevice.PackageName + "/FDADevice_V0.xml"));
            using (ScreenDevice device = new ScreenDevice())
            {
                Section variables = device.ClientDevice.FDADeviceConfiguration.GetSection("variableSection");
                Func<string, bool> parsesBools = owner => new[] { ScreenMetadata.Definition(ScreensFile(), owner) }.SelectMany(t => t.NestedTypes.Concat(new[] { t }))
                    .SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Any(i => i.Operand is string && new[] { "True", "False" }.Contains((string)i.Operand)
                    || i.Operand is Mono.Cecil.MethodReference && ((Mono.Cecil.MethodReference)i.Operand).DeclaringType.FullName == "System.Boolean" && ((Mono.Cecil.MethodReference)i.Operand).Name.EndsWith("Parse"));
                List<string> problems = flow.ReadAsBool.Where(b => reached.Contains(b[0]) && parsesBools(b[0]) && variables.GetElement(b[1]) is VariableDefinition v && v.TypeOf == "Variable" && v.DataType != "Bool"
                    && !flow.ReadAsNumber.Any(r => r[0] == b[0] && r[1] == b[1])).Select(b => b[0] + " reads " + b[1] + " as a Bool").Distinct().ToList();
                Assert.Contains(flow.ReadAsBool, b => b[1] == "WebServerAccess");
                Assert.True(problems.Count == 0, string.Join("\n", problems));
            }
        }

        /// <summary>
        /// Temperature conversion of the APM gas screens: Rankine is Fahrenheit moved by 459.69 degrees, so 500 degR is
        /// about 40 degF and back.
        /// </summary>
        [Fact]
        public void RankineTemperaturesConvertToAndFromFahrenheit()
        {
            Assert.Equal(40.31, MmiUtility.ConvertTemp2Fahrenheit(500, (int)Unit_Code.TU_RANKINE), 2);
            Assert.Equal(500, MmiUtility.ConvertFahrenheit2Temp(40.31, (int)Unit_Code.TU_RANKINE), 2);
        }

        /// <summary>
        /// API gravity density of the APM gas screens: 10 degAPI is water (SG 1 = 141.5 / (API + 131.5)), about 62.37
        /// lb/ft3, and that density is 10 degAPI back.
        /// </summary>
        [Fact]
        public void ApiGravityDensitiesConvertToAndFromLbPerCuFt()
        {
            double lbPerCuFt;
            Assert.True(MmiUtility.ConvertDensity2LbPerCuFt(10, (int)Unit_Code.DU_DEGRESS_API, out lbPerCuFt));
            Assert.Equal(62.37, lbPerCuFt, 2);
            Assert.Equal(10, MmiUtility.ConvertLbPerCuFt2Density(lbPerCuFt, (int)Unit_Code.DU_DEGRESS_API), 3);
        }

        /// <summary>
        /// One of the given unit converted by the MMI utility, against its true value from the unit definitions
        /// (1 inH2O at 60 F = 0.036092 psi, 1 US gal = 3.785411784 L, 1 day = 86400 s): the expected value is what
        /// 1 of the source unit comes out as.
        /// </summary>
        [Theory]
        [InlineData("Pressure2Psi", Unit_Code.PU_IN_H20_60_DEG_F, 0.036092)]
        [InlineData("Psi2Pressure", Unit_Code.PU_IN_H20_60_DEG_F, 1 / 0.036092)]
        [InlineData("Volume2LiterPerSec", Unit_Code.VU_MilL_PER_Day, 1e6 / 86400)]
        [InlineData("Mass2KGPerSec", Unit_Code.MU_GM_PER_HR, 1e-3 / 3600)]
        [InlineData("Mass2KGPerSec", Unit_Code.MU_GM_PER_MIN, 1e-3 / 60)]
        [InlineData("Mass2KGPerSec", Unit_Code.MU_KG_PER_DAY, 1.0 / 86400)]
        [InlineData("MassFlowConversion", Unit_Code.MU_GM_PER_DAY, 1e3 * 86400)]
        [InlineData("Volume2LiterPerSec", Unit_Code.VU_USGal_PER_DAY, 3.785411784 / 86400)]
        [InlineData("Pressure2Psi", Unit_Code.PU_PA, 1 / 6894.757)]
        [InlineData("Volume2LiterPerSec", Unit_Code.VU_IMPGAL_PER_DAY, 4.54609 / 86400)]
        [InlineData("Mass2KGPerSec", Unit_Code.MU_LB_PER_HR, 0.45359237 / 3600)]
        public void UnitConversionsGiveTheTrueValue(string conversion, Unit_Code unit, double expected)
        {
            double value = 1;
            switch (conversion)
            {
                case "Pressure2Psi":
                    value = MmiUtility.ConvertPressure2Psi(value, (int)unit);
                    break;
                case "Psi2Pressure":
                    Assert.True(MmiUtility.ConvertPsi2Pressure(ref value, (int)unit));
                    break;
                case "Volume2LiterPerSec":
                    value = MmiUtility.ConvertVolume2LiterPerSec(value, (int)unit);
                    break;
                case "Mass2KGPerSec":
                    value = MmiUtility.ConvertMass2KGPerSec(value, (int)unit);
                    break;
                case "MassFlowConversion":
                    value = MmiUtility.ConvertToCommon(UnitConversionType.User, (int)unit, value, conversion);
                    break;
            }
            Assert.Equal(1, value / expected, 4);
        }

        /// <summary>
        /// Added damping of the mA outputs (the main widget's DampingMediator, on its controller): a variable that offers
        /// damping (0, mass flow rate) shows the output's damping control, one that does not (2, mass total) hides it.
        /// </summary>
        [Fact]
        public void TheDampingControlIsHiddenForAVariableWithoutDamping()
        {
            IDPIPackage package;
            WidgetDefinition widget = LoadUIConfiguration(out package).GetWidgetDefinition("DTM1600EMain");
            PlainControl damping = new PlainControl { Definition = Descendants(widget).OfType<ControlDefinition>().First(c => c.Name == "AddedDampingOnPrimaryMaOutput") };
            using (ScreenDevice device = new ScreenDevice())
            using (WidgetController controller = new WidgetController(device.ClientDevice) { Definition = widget })
            {
                controller.AddControl(damping);
                controller.GetOrCreateBindableDataItem("PrimaryMAOVariableCode");
                Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement("DampingMediator") as WidgetMediatorDefinition));

                controller.SetUserValue("PrimaryMAOVariableCode", 0);
                Assert.True(damping.Visible);
                controller.SetUserValue("PrimaryMAOVariableCode", 2);
                Assert.False(damping.Visible);
            }
        }

        /// <summary>
        /// Direction of the mA outputs (the main widget's MAODirectionMediator and MAODirectionMediatorV2, both registered
        /// there, on its controller, its controls shown): a variable without a direction on the primary output (3, density)
        /// hides the primary direction only, the secondary output's (0, mass flow rate) and the shared direction group stay
        /// shown; one with a direction (0) shows it again.
        /// </summary>
        [Fact]
        public void APrimaryVariableWithoutDirectionLeavesTheSecondaryDirectionShown()
        {
            IDPIPackage package;
            WidgetDefinition widget = LoadUIConfiguration(out package).GetWidgetDefinition("DTM1600EMain");
            Func<string, PlainControl> control = name => new PlainControl { Definition = Descendants(widget).OfType<ControlDefinition>().First(c => c.Name == name), Visible = true };
            PlainControl group = control("MAODirectionGroup"), primary = control("PrimaryMAODirection"), secondary = control("SecondaryMAODirection");
            using (ScreenDevice device = new ScreenDevice())
            using (WidgetController controller = new WidgetController(device.ClientDevice) { Definition = widget })
            {
                foreach (PlainControl each in new[] { group, primary, secondary })
                    controller.AddControl(each);
                controller.GetOrCreateBindableDataItem("PrimaryMAOVariableCode");
                controller.GetOrCreateBindableDataItem("SecondaryVariableCodeHART");
                foreach (string mediator in new[] { "MAODirectionMediator", "MAODirectionMediatorV2" })
                    Assert.NotNull(controller.RegisterMediator(widget.GetElement("Mediators").GetElement(mediator) as WidgetMediatorDefinition));

                controller.SetUserValue("SecondaryVariableCodeHART", 0);
                controller.SetUserValue("PrimaryMAOVariableCode", 3);
                Assert.True(group.Visible);
                Assert.True(secondary.Visible);
                Assert.False(primary.Visible);
                controller.SetUserValue("PrimaryMAOVariableCode", 0);
                Assert.True(primary.Visible);
            }
        }

        /// <summary>
        /// A widget, a page of a wizard or the wizard itself, with the classes it names (its page class, mediators,
        /// operations) and the controls they find (a wizard's and a page's: those of every page of the wizard, whose
        /// controller they share).
        /// </summary>
        private sealed class View
        {
            public string Where, Widget;
            public ControlDefinition Definition;
            public List<string> Types;
            public List<ControlDefinition> Held;
        }

        private static IEnumerable<View> Views(DeviceConfiguration configuration)
        {
            foreach (ControlDefinition widget in Descendants(configuration.GetSection("widgetSection")).OfType<WidgetDefinition>().Where(w => w.TypeOf != "AlertsConditionWidget"))
            {
                MethodWidgetDefinition wizard = widget as MethodWidgetDefinition;
                List<ControlDefinition> views = wizard == null ? new List<ControlDefinition> { widget } : wizard.View.Children.OfType<ControlDefinition>().ToList();
                List<ControlDefinition> controls = views.SelectMany(Controls).ToList();
                if (wizard != null)
                    views.Add(wizard);
                foreach (ControlDefinition view in views)
                {
                    List<string> types = new[] { view.Type }.Concat(new[] { "Mediators", "Operations" }.Where(view.ContainsElement)
                        .SelectMany(e => view.GetElement(e).Children.Cast<ElementDefinition>().Select(c => c.Type))).Where(t => !string.IsNullOrEmpty(t)).ToList();
                    yield return new View { Where = widget.Name + "/" + view.Name, Widget = widget.Name, Definition = view, Types = types, Held = wizard == null ? Controls(view).ToList() : controls };
                }
            }
        }

        /// <summary>
        /// The class each type name of the configuration names, from its assembly's metadata.
        /// </summary>
        private static Func<string, Mono.Cecil.TypeDefinition> ClassesOf(IDPIPackage package)
        {
            return typeName => ScreenMetadata.Definition(package.GetFileAbsoultePath(typeName.Split(',')[1].Trim()) + ".dll", typeName.Split(',')[0].Trim());
        }

        private static Dictionary<string, Mono.Cecil.TypeDefinition> ElementClasses(IDPIPackage package)
        {
            return ScreenRules.ElementClasses(package.GetFileAbsoultePath("DTM1600EUI.xml"), "ControlTemplates.xaml", "SOLRELIO.Controls.dll",
                "DTM1600EControlTemplates.xaml", ScreensAssembly + ".dll");
        }

        /// <summary>
        /// The controls of a widget or page: its View's descendants, without those of the widgets it holds.
        /// </summary>
        private static IEnumerable<ControlDefinition> Controls(ControlDefinition view)
        {
            IConfigurationElement root = view.GetElement("View");
            return root == null ? Enumerable.Empty<ControlDefinition>() : Descendants(root, e => !(e is WidgetDefinition)).OfType<ControlDefinition>();
        }

        private static IEnumerable<IConfigurationElement> Descendants(IConfigurationElement element)
        {
            return Descendants(element, e => true);
        }

        private static IEnumerable<IConfigurationElement> Descendants(IConfigurationElement element, System.Func<IConfigurationElement, bool> into)
        {
            foreach (IConfigurationElement child in element.Children)
            {
                yield return child;
                if (into(child))
                {
                    foreach (IConfigurationElement descendant in Descendants(child, into))
                        yield return descendant;
                }
            }
        }
    }
}
