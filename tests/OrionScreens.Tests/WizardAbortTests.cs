using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// Next on an Orion wizard page (built by its type name as MethodWidget builds it) whose write of the edited values
    /// fails: the page sets the abort path and goes on to it (the wizard moves on only through the
    /// page's go-on; MethodWidget.btnNext_Click turns Next off until then).
    /// </summary>
    public class WizardAbortTests
    {
        public WizardAbortTests()
        {
            Shared.WpfStandIns.Install();
        }

        /// <summary>
        /// The page's controller and its IO: edited values, none invalid, whose write answers Bad.
        /// </summary>
        private class FailingWrite : RealProxy
        {
            private readonly IDevice _Device = new RecordingDevice().Device;

            public FailingWrite(Type proxied) : base(proxied)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                MethodInfo method = (MethodInfo)call.MethodBase;
                object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                switch (method.Name)
                {
                    case "get_Device":
                        result = _Device;
                        break;
                    case "get_IsDirty":
                        result = true;
                        break;
                    case "get_AsyncIO":
                        result = new FailingWrite(typeof(IAsyncIO)).GetTransparentProxy();
                        break;
                    case "WriteHotItemsAsync":
                        ((DeviceWriteCallback)call.Args[1])(new WriteResponse(StatusCode.Bad, new ItemResultCollection(), new DiagnosticInfoCollection()));
                        break;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Next on the locate page (the HFVM's, of SOLRELIO.DTMOrion, and the ELVABEX's own) goes on only once its read
        /// answers, and a failed read goes on to the abort path.
        /// </summary>
        [Theory]
        [InlineData("SOLRELIO.OrionHFVMPackage")]
        [InlineData("SOLRELIO.OrionELVABEXPackage")]
        public void AFailedLocateReadGoesOnToTheAbortPathOnceItAnswers(string package)
        {
            IMethodPage page = UIConfigurationTests.Page(package, "LocateDeviceMethod", "LocateDevice");
            WizardSteps steps = new WizardSteps();
            List<DeviceReadCallback> reads = new List<DeviceReadCallback>();
            page.Wizard = steps;
            page.Controller = (IWidgetController)new LateRead(typeof(IWidgetController), reads).GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            Assert.Empty(steps);
            reads.Single()(new ReadResponse(StatusCode.Bad, new ItemValueResultCollection(), new DiagnosticInfoCollection()));
            Assert.Equal(new[] { "Process_Abort_Flow", "go on" }, steps.ToArray());
        }

        /// <summary>
        /// Next on a page whose write of the edited values fails (the HFVM's general-purpose equation, the ELVABEX gas
        /// calibration's device, calibration type and calibration number) sets the abort path and goes on to it.
        /// </summary>
        [Theory]
        [InlineData("SOLRELIO.OrionHFVMPackage", "UDCalculationMethod", "GeneralPurposeEquationPage")]
        [InlineData("SOLRELIO.OrionELVABEXPackage", "GasCalibrationMethod", "SelectCalibrationNumberPage")]
        [InlineData("SOLRELIO.OrionELVABEXPackage", "GasCalibrationMethod", "SelectDeviceMeasurementPage")]
        [InlineData("SOLRELIO.OrionELVABEXPackage", "GasCalibrationMethod", "SelectCalibrationTypePage")]
        public void AFailedWriteGoesOnToTheAbortPath(string package, string wizard, string name)
        {
            IMethodPage page = UIConfigurationTests.Page(package, wizard, name);
            WizardSteps steps = new WizardSteps();
            page.Wizard = steps;
            page.Controller = (IWidgetController)new FailingWrite(typeof(IWidgetController)).GetTransparentProxy();
            page.WizardContainer = (IWizardContainer)new FailingWrite(typeof(IWizardContainer)).GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            Assert.Equal(new[] { "Process_Abort_Flow", "go on" }, steps.ToArray());
        }
    }
}
