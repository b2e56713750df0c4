using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Shared;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Util;
using Xunit;

namespace Dtm1600EScreens.Tests
{
    /// <summary>
    /// The 1600E UI configuration and the client configuration with the screens' items, read from the 1600E package as
    /// the UI device reads them (DTMPackage, TypeLoader, DeviceConfiguration), against what the screens' assembly
    /// declares and launches.
    /// </summary>
    public class ScreenConfigurationTests
    {
        private const string ScreensAssembly = "SOLRELIO.DTM1600RALTEVIO";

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

        /// <summary>
        /// Every use case the screens launch by name is a widget of the configuration, as are the alerts' details and
        /// links and the use cases operations launch by their value; every method widget's first path and every path's
        /// pages exist; every class named by type (pages, operations, mediators) is a class of its assembly with the base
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

            Section widgets = configuration.GetSection("widgetSection");
            foreach (MethodWidgetDefinition method in widgets.Children.OfType<MethodWidgetDefinition>())
            {
                ElementDefinition paths = method.GetElement("methodPaths") as ElementDefinition;
                foreach (IConfigurationElement path in paths.Children)
                {
                    problems.AddRange(path.Children.Where(page => !(method.View.GetElement(page.Name) is MethodPageDefinition))
                        .Select(page => method.Name + ": page " + page.Name + " of path " + path.Name));
                }
                if (!paths.ContainsElement(method.DefaultMethodPath))
                {
                    problems.Add(method.Name + ": first path " + method.DefaultMethodPath);
                }
            }

            foreach (DTMAlertDefinition alert in configuration.GetSection("dtmAlertSection").Children.SelectMany(group => group.Children).OfType<DTMAlertDefinition>())
            {
                IEnumerable<string> useCases = alert.Children.Select(link => link.Name).Concat(new[] { alert.AdditionalInfoWidget });
                problems.AddRange(useCases.Where(name => configuration.GetWidgetDefinition(name) == null).Select(name => "alert " + alert.Name + ": use case " + name));
            }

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

            Assert.Empty(problems);
            Assert.IsType<MethodWidgetDefinition>(configuration.GetWidgetDefinition("TrimmA3OutputMethod"));
        }

        /// <summary>
        /// The DTM's client configuration with the screens' items: each feature class it names is a feature of the
        /// screens' assembly, and every item it defines reaches the device through a command of the DTM's EtherNet/IP
        /// command configuration.
        /// </summary>
        [Fact]
        public void EveryFeatureOfTheClientConfigurationIsAFeatureClassAndEveryItemHasACommand()
        {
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

                HashSet<string> commands = new HashSet<string>(XDocument.Load(Path.Combine(ScreenDevice.BinFolder, ScreenDevice.PackageName, "EthernetIP1600E_V0.xml"))
                    .Descendants("commandSection").Elements().Select(command => (string)command.Attribute("name")));
                problems.AddRange(configuration.GetSection("variableSection").Children.Select(variable => variable.Name)
                    .Where(name => !commands.Contains(name)).Select(name => "item " + name + " has no command"));

                Assert.Empty(problems);
                Assert.Equal("IsChannelBLicensed", configuration.GetSection("featureSection").GetElement("IsChannelBLicensed").Name);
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
    }
}
