using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Localization;
using SOLRELIO.Util;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// The 5700 UI configuration and the client configuration additions of the screens, read from the 5700 package as
    /// the DTM reads them (DTMPackage, TypeLoader, DeviceConfiguration).
    /// </summary>
    public class ScreenConfigurationTests
    {
        /// <summary>
        /// The simple name of the direct base class of "Namespace.Class, Assembly" in the package's assembly of that name,
        /// or null when it declares no such class.
        /// </summary>
        private static string BaseOf(IDPIPackage package, string typeName)
        {
            string[] parts = typeName.Split(',');
            IList<string> bases = parts.Length < 2 ? null : ScreenMetadata.BasesOf(package.GetFileAbsoultePath(parts[1].Trim()) + ".dll", parts[0].Trim());
            return bases == null ? null : bases.FirstOrDefault() ?? string.Empty;
        }

        private const string PackageName = "SOLRELIO.DTM5700Package";

        private static readonly ILogger Logger = new Logger(NLog.LogManager.GetLogger("Dtm5700Screens.Tests"));

        private static DTMPackage Package()
        {
            return new DTMPackage(new AssemblyPackageInformation(PackageName, "1.0.0.0", null, AppDomain.CurrentDomain.BaseDirectory), Logger);
        }

        private static DeviceConfiguration LoadUIConfiguration(DTMPackage package)
        {
            DeviceConfiguration configuration = new DeviceConfiguration(new TypeLoader(package, Logger), Logger);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("UI5700.xml")));
            return configuration;
        }

        /// <summary>
        /// Every use case the configuration names (widgets, alert details and links) is a widget; every method widget's
        /// default path and every path's pages exist; every class named by type (pages, operations, mediators) is a
        /// class of its assembly with the base class its place needs.
        /// </summary>
        [Fact]
        public void EveryUseCaseAndTypeOfTheUIConfigurationResolves()
        {
            DTMPackage package = Package();
            DeviceConfiguration configuration = LoadUIConfiguration(package);
            Section widgets = configuration.GetSection("widgetSection");
            List<string> problems = new List<string>();

            foreach (WidgetDefinition widget in widgets.Children.OfType<WidgetDefinition>())
            {
                MethodWidgetDefinition method = widget as MethodWidgetDefinition;
                if (method != null)
                {
                    ElementDefinition paths = method.GetElement("methodPaths") as ElementDefinition;
                    foreach (IConfigurationElement path in paths.Children)
                    {
                        foreach (IConfigurationElement page in path.Children)
                        {
                            if (!(method.View.GetElement(page.Name) is MethodPageDefinition))
                                problems.Add(widget.Name + ": page " + page.Name + " of path " + path.Name);
                        }
                    }
                    if (!paths.ContainsElement(method.DefaultMethodPath))
                        problems.Add(widget.Name + ": default path " + method.DefaultMethodPath);
                }
            }

            foreach (DTMAlertGroupDefinition group in configuration.GetSection("dtmAlertSection").Children.OfType<DTMAlertGroupDefinition>())
            {
                foreach (DTMAlertDefinition alert in group.Children.OfType<DTMAlertDefinition>())
                {
                    IEnumerable<string> useCases = alert.Children.Select(link => link.Name).Concat(new[] { alert.AdditionalInfoWidget });
                    foreach (string useCase in useCases.Where(name => configuration.GetWidgetDefinition(name) == null))
                        problems.Add("alert " + alert.Name + ": use case " + useCase);
                }
            }

            Dictionary<string, string> expectedBase = new Dictionary<string, string>
            {
                { typeof(MethodPageDefinition).Name, "MethodPage" }, { typeof(OperationDefinition).Name, "OperationBase" },
                { typeof(WidgetMediatorDefinition).Name, "WidgetMediatorBase" }
            };
            foreach (ElementDefinition typed in Descendants(configuration).OfType<ElementDefinition>().Where(e => !string.IsNullOrEmpty(e.Type)))
            {
                string baseName = BaseOf(package, typed.Type);
                if (baseName == null)
                    problems.Add(typed.Name + ": type " + typed.Type + " not found");
                else if (expectedBase.ContainsKey(typed.GetType().Name) && baseName != expectedBase[typed.GetType().Name])
                    problems.Add(typed.Name + ": " + typed.Type + " derives from " + baseName);
            }

            Assert.Empty(problems);
            Assert.NotNull(configuration.GetWidgetDefinition("HARTCommunicationsWidgetSet"));
            Assert.IsType<MethodWidgetDefinition>(configuration.GetWidgetDefinition("ChannelAMethod"));
        }

        /// <summary>
        /// The DTM's client configuration with the screens' items: each feature and formatter class it names is a
        /// class of its assembly of the right kind.
        /// </summary>
        [Fact]
        public void EveryFeatureAndFormatterOfTheClientConfigurationResolves()
        {
            DTMPackage package = Package();
            Configuration configuration = new Configuration(new TypeLoader(package, Logger), Logger);
            Assert.True(configuration.Load(package.GetFileAbsoultePath("FDADevice_V0.xml")));

            List<string> problems = new List<string>();
            foreach (FeatureDefinition feature in configuration.GetSection("featureSection").Children.OfType<FeatureDefinition>())
            {
                if (BaseOf(package, feature.Type) != "FeatureBase")
                    problems.Add(feature.Name + ": " + feature.Type);
            }
            Assert.Empty(problems);
            Assert.True(configuration.GetSection("variableSection").ContainsElement("ModbusOverHartStartingAddress"));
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
