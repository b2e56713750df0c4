using System;
using System.Collections.Generic;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace Controls.Tests
{
    /// <summary>
    /// The wizard's part that runs without WPF: the method widget definition read from the UI
    /// configuration, and its pages built by type name the way MethodWidget builds them, whatever
    /// logger their part's constructor takes.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void PagesOfTheDefaultPathAreBuiltByTypeNameWithTheLoggerTheirConstructorTakes()
        {
            ILogger logger = new Logger(NLog.LogManager.GetLogger("Controls.Tests"));
            DeviceConfiguration configuration = new DeviceConfiguration(new TypeLoader(new TestPackage(), logger), logger);
            Assert.True(configuration.Load("WizardConfiguration.xml"));

            MethodWidgetDefinition widget = configuration.GetWidgetDefinition("ZeroMethod") as MethodWidgetDefinition;
            MethodPathCollectionDefinition paths = widget.GetElement("methodPaths") as MethodPathCollectionDefinition;
            MethodPathDefinition path = paths.GetElement(widget.DefaultMethodPath) as MethodPathDefinition;

            // MethodWidget.AddMethodPath and Load: each page name of the path, its definition in the
            // View, its Type loaded and built.
            List<IMethodPage> pages = new List<IMethodPage>();
            foreach (MethodPageNameDefinition pageName in path.Children)
            {
                MethodPageDefinition pageDefinition = widget.View.GetElement(pageName.Name) as MethodPageDefinition;
                Type type = configuration.TypeLoader.LoadType(pageDefinition.Type);
                pages.Add(LoggedInstance.Create(type, logger) as IMethodPage);
            }

            Assert.IsType<NLog.Logger>(Assert.IsType<NLogFamilyPage>(pages[0]).Logger);
            Assert.Same(logger, Assert.IsType<LoggerFamilyPage>(pages[1]).Logger);
            Assert.True((widget.View.GetElement("ZeroResultPage") as MethodPageDefinition).IsLast);

            // What MethodPage.Enter builds for the first page.
            MethodPageDefinition first = widget.View.GetElement("StartZeroPage") as MethodPageDefinition;
            Assert.IsType<WidgetMediatorDefinition>((first.GetElement("Mediators") as WidgetMediatorsDefinition).GetElement("ZeroMediator"));
            SubscriptionDefinition subscription = (first.GetElement("subscriptions") as SubscriptionCollctionDefinition).GetElement("ZeroInProgress") as SubscriptionDefinition;
            Assert.Equal(2, subscription.UpdateRate);
            Assert.Equal("ZeroInProgress", subscription.Children[0].Name);
        }
    }

    /// <summary>
    /// A page of the NLog family (as the pages of 005).
    /// </summary>
    public class NLogFamilyPage : MethodPage
    {
        public NLogFamilyPage(NLog.Logger logger)
            : base(logger)
        {
        }

        public object Logger
        {
            get { return _Log; }
        }
    }

    /// <summary>
    /// A page of the ILogger family (as the pages of 006, 007, 012 and 014).
    /// </summary>
    public class LoggerFamilyPage : MethodPage
    {
        public LoggerFamilyPage(ILogger logger)
            : base(logger)
        {
        }

        public object Logger
        {
            get { return _Log; }
        }
    }

    /// <summary>
    /// The installed package, here the test's output folder.
    /// </summary>
    internal class TestPackage : IDPIPackage
    {
        public string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public Stream GetFileStream(string fileName)
        {
            return File.OpenRead(GetFileAbsoultePath(fileName));
        }

        public string GetFileAbsoultePath(string fileName)
        {
            return Path.Combine(ApplicationPath, fileName);
        }

        public string GetAssemblyFullName(string assemblyName)
        {
            return assemblyName;
        }
    }
}
