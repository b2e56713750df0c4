using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace DtmUI.Tests
{
    /// <summary>
    /// The launch path as far as it runs without WPF: a use case is the widget of that name in the UI
    /// configuration, shown where UseCaseLaunch puts it; the widget's operations are loaded by type name
    /// and built with their (controller, logger) constructor, as WidgetController.ExecuteOperation
    /// does (the controller, an IWidgetController with a WPF ParentWindow, can't be loaded under Mono,
    /// so the operation is not executed here).
    /// </summary>
    public class UseCaseTests
    {
        private static readonly ILogger Log = new Logger(NLog.LogManager.GetLogger("DtmUI.Tests"));

        private static DeviceConfiguration LoadUIConfiguration()
        {
            DTMPackage package = new DTMPackage(new AssemblyPackageInformation(TestUIApplication.PackageName, "1.0.0.0", string.Empty, AppDomain.CurrentDomain.BaseDirectory), Log);
            DeviceConfiguration configuration = new DeviceConfiguration(new TypeLoader(package, Log), Log);
            Assert.True(configuration.Load("DtmUI.TestPackage/UIConfiguration.xml"));
            return configuration;
        }

        [Fact]
        public void AUseCaseResolvesToItsWidgetWhoseOperationIsBuiltByTypeName()
        {
            DeviceConfiguration configuration = LoadUIConfiguration();
            WidgetDefinition widget = configuration.GetWidgetDefinition("ViewDampingWidgetSet");
            Assert.Equal(UseCaseLaunchKind.Dialog, UseCaseLaunch.GetLaunchKind(widget, PopupType.Modal, true));

            OperationDefinition definition = widget.GetElement("Operations").GetElement("SetDampingOperation") as OperationDefinition;
            Type type = configuration.TypeLoader.LoadType(definition.Type);
            IOperation operation = Activator.CreateInstance(type, null, Log) as IOperation;
            Assert.IsType<SetDampingOperation>(operation);
            Assert.Same(Log, ((OperationBase)operation).Logger);
        }

        [Fact]
        public void AMethodRunsAsAMethodAndWithoutPrivateDialogsEveryUseCaseIsShownInTheView()
        {
            DeviceConfiguration configuration = LoadUIConfiguration();
            WidgetDefinition method = configuration.GetWidgetDefinition("ZeroCalibrationMethod");
            WidgetDefinition widget = configuration.GetWidgetDefinition("ViewDampingWidgetSet");

            Assert.Equal(UseCaseLaunchKind.Method, UseCaseLaunch.GetLaunchKind(method, PopupType.Popup, true));
            Assert.Equal(UseCaseLaunchKind.View, UseCaseLaunch.GetLaunchKind(method, PopupType.None, true));
            Assert.Equal(UseCaseLaunchKind.Dialog, UseCaseLaunch.GetLaunchKind(widget, PopupType.Method, true));
            Assert.Equal(UseCaseLaunchKind.Window, UseCaseLaunch.GetLaunchKind(widget, PopupType.Modeless, true));
            Assert.Equal(UseCaseLaunchKind.View, UseCaseLaunch.GetLaunchKind(method, PopupType.Method, false));
        }
    }
}
