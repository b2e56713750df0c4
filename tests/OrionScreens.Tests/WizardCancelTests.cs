using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

        [Fact]
        public void CancelGoesOnOnceAfterThePageSetsItsCancelPath()
        {
            IMethodPage page = UIConfigurationTests.Page("SOLRELIO.OrionGDMPackage", "VariableMapping", "VariableMapping");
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
            IMethodPage page = UIConfigurationTests.Page(package, "ViscosityCalibrationMethod", "StartViscosityCalibrationPage");
            WizardSteps steps = new WizardSteps();
            List<DeviceReadCallback> reads = new List<DeviceReadCallback>();
            page.Wizard = steps;
            page.Controller = (IWidgetController)new LateRead(typeof(IWidgetController), reads).GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            // What the good answer of the start write runs (the answer itself shows its text on a WPF control).
            page.GetType().GetMethod("MonitorCalibrationInProgress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            DeviceDataIntervalSubscription polling = (DeviceDataIntervalSubscription)page.GetType().GetField("_CalInProgressSubscription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            Func<bool, ReadResponse> inProgress = flag => new ReadResponse(StatusCode.Good,
                new ItemValueResultCollection { new ItemValueResult("14_CalibrationInProgress") { Value = flag } }, new DiagnosticInfoCollection());
            polling.Execute();
            reads.Last()(inProgress(true));
            Assert.Empty(steps);
            polling.Execute();
            reads.Last()(inProgress(false));
            polling.Execute();
            reads.Last()(inProgress(false));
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
