using System;
using System.Linq;
using System.Reflection;
using Shared;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// From the main view to a wizard's first page: an operation of a DTM's main view, built by its type name with
    /// its (controller, logger) constructor and given the device, its definition and name as WidgetController.
    /// ExecuteOperation gives them, launches its use case on the device; the use case is a wizard of the same
    /// configuration that starts on the page of the job.
    /// </summary>
    public class LaunchTests
    {
        [Fact]
        public void TheKdvOperationOfTheGdmMainViewLaunchesTheHealthCheckWizardOfTheSharedOrionPages()
        {
            DeviceConfiguration configuration = UIConfigurationTests.Load("SOLRELIO.OrionGDMPackage", "UIConfiguration.xml");
            WidgetDefinition main = configuration.GetWidgetDefinition("GDMMainWidgetSet");
            OperationDefinition definition = (OperationDefinition)((ElementDefinition)main.GetElement("Operations")).GetElement("KDVOperation");
            Type type = configuration.TypeLoader.LoadType(definition.Type);

            RecordingDevice device = new RecordingDevice();
            OperationBase operation = (OperationBase)Activator.CreateInstance(type, null, UIConfigurationTests.Log);
            operation.Device = device.Device;
            operation.Name = definition.Name;
            operation.OperationDefinition = definition;
            type.GetMethod("Execute", Type.EmptyTypes).Invoke(operation, null);

            Assert.Equal(new[] { "KDVMethod" }, device.Launched.ToArray());
            MethodWidgetDefinition wizard = Assert.IsType<MethodWidgetDefinition>(configuration.GetWidgetDefinition("KDVMethod"));
            Assert.Equal(UseCaseLaunchKind.Method, UseCaseLaunch.GetLaunchKind(wizard, PopupType.Dialog, true));
            ElementDefinition start = (ElementDefinition)((ElementDefinition)wizard.GetElement("methodPaths")).GetElement(wizard.DefaultMethodPath);
            string firstPage = start.Children.OfType<ElementDefinition>().First().Name;
            Type page = configuration.TypeLoader.LoadType(((ElementDefinition)wizard.View.GetElement(firstPage)).Type);
            Assert.Equal("SOLRELIO.DTMOrion.Takes20SecPage", page.FullName);
        }
    }
}
