using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// Cancel on a wizard page (MethodWidget.OnMethodCancel calls the page's OnCancel with the wizard's go-on): a page
    /// that sets its own cancel path (the GDM's VariableMapping page, built by its type name as MethodWidget builds it)
    /// goes on once, after setting it; a page without its own cancel goes on at once. A page that waits on the device
    /// before it goes on waits until the device is done.
    /// </summary>
    public class WizardCancelTests
    {
        static WizardCancelTests()
        {
            Shared.WpfStandIns.Install();
        }

        /// <summary>
        /// A calibration page's controller, its device and IO: a write does not answer; the device keeps the subscription
        /// the page adds and answers its reads with the calibration-in-progress flag.
        /// </summary>
        private class Calibrating : RealProxy
        {
            public bool InProgress = true;
            public DeviceDataIntervalSubscription Polling;
            private readonly Calibrating _Root;

            public Calibrating(Type proxied, Calibrating root = null) : base(proxied)
            {
                _Root = root ?? this;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                MethodInfo method = (MethodInfo)call.MethodBase;
                object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                switch (method.Name)
                {
                    case "get_Device":
                    case "get_AsyncIO":
                        result = new Calibrating(method.ReturnType, _Root).GetTransparentProxy();
                        break;
                    case "AddSubscription":
                        _Root.Polling = (DeviceDataIntervalSubscription)call.Args[0];
                        break;
                    case "ReadAsync":
                        ItemValueResultCollection results = new ItemValueResultCollection();
                        results.Add(new ItemValueResult("14_CalibrationInProgress") { Value = _Root.InProgress });
                        ((DeviceReadCallback)call.Args[2])(new ReadResponse(StatusCode.Good, results, new DiagnosticInfoCollection()));
                        result = Task.FromResult(0);
                        break;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void CancelGoesOnOnceAfterThePageSetsItsCancelPath()
        {
            MethodWidgetDefinition wizard = (MethodWidgetDefinition)UIConfigurationTests.Load("SOLRELIO.OrionGDMPackage", "UIConfiguration.xml").GetWidgetDefinition("VariableMapping");
            Type type = Type.GetType(((MethodPageDefinition)wizard.View.GetElement("VariableMapping")).Type);
            IMethodPage page = (IMethodPage)Activator.CreateInstance(type, UIConfigurationTests.Log);
            WizardSteps steps = new WizardSteps();
            page.Wizard = steps;
            page.OnCancel(() => steps.Add("go on"));
            new MethodPage { Wizard = steps }.OnCancel(() => steps.Add("go on"));
            Assert.Equal(new[] { "CancelFlow", "go on", "go on" }, steps.ToArray());
        }

        /// <summary>
        /// Next on the viscosity calibration start page (the ELVABEX's own and the HFVM's, of SOLRELIO.DTMOrion) starts the
        /// calibration and goes on once, when its polling reads the calibration no longer in progress.
        /// </summary>
        [Theory]
        [InlineData("SOLRELIO.OrionELVABEXPackage")]
        [InlineData("SOLRELIO.OrionHFVMPackage")]
        public void ViscosityCalibrationGoesOnOnceItIsNoLongerInProgress(string package)
        {
            MethodWidgetDefinition wizard = (MethodWidgetDefinition)UIConfigurationTests.Load(package, "UIConfiguration.xml").GetWidgetDefinition("ViscosityCalibrationMethod");
            Type type = Type.GetType(((MethodPageDefinition)wizard.View.GetElement("StartViscosityCalibrationPage")).Type);
            IMethodPage page = (IMethodPage)Activator.CreateInstance(type, UIConfigurationTests.Log);
            WizardSteps steps = new WizardSteps();
            Calibrating device = new Calibrating(typeof(IWidgetController));
            page.Wizard = steps;
            page.Controller = (IWidgetController)device.GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            // What the good answer of the start write runs (the answer itself shows its text on a WPF control).
            type.GetMethod("MonitorCalibrationInProgress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            device.Polling.Execute();
            Assert.Empty(steps);
            device.InProgress = false;
            device.Polling.Execute();
            device.Polling.Execute();
            Assert.Equal(new[] { "go on" }, steps.ToArray());
        }

        /// <summary>
        /// The wizard engine (MethodWidget.buttonstate) switches buttons for its six layouts only: no other state a page
        /// names, or combines with | and &amp; ~, holds a layout's bit, so none switches Next, Back, Cancel or Finish off.
        /// </summary>
        [Fact]
        public void NoPageStateEqualsALayoutOfTheWizard()
        {
            string[] layouts = { "ShowNext", "ShowNextNoFinish", "ShowBack", "ShowBackNoNext", "ShowFinish", "ShowNothing" };
            foreach (string layout in layouts)
            {
                MethodPageButtonState bit = (MethodPageButtonState)Enum.Parse(typeof(MethodPageButtonState), layout);
                Assert.NotEqual(MethodPageButtonState.None, bit);
                Assert.Empty(Enum.GetNames(typeof(MethodPageButtonState)).Where(n => n != layout && (((MethodPageButtonState)Enum.Parse(typeof(MethodPageButtonState), n)) & bit) != 0));
            }
        }
    }
}
