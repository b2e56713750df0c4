using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using Xunit;

namespace Dtm5700Screens.Tests
{
    /// <summary>
    /// Next on a 5700 wizard page, built by its type name as MethodWidget builds it, with a proxy of IWidgetController:
    /// the wizard moves on only through the page's go-on (MethodWidget.btnNext_Click turns Next off until then).
    /// </summary>
    public class WizardTests
    {
        static WizardTests()
        {
            WpfStandIns.Install();
        }

        /// <summary>
        /// The locate page goes on only once its read answers, and a failed read goes on to the abort path.
        /// </summary>
        [Fact]
        public void AFailedLocateReadGoesOnToTheAbortPathOnceItAnswers()
        {
            Type type = Type.GetType("SOLRELIO.DTM5700BL.LocateDevice, SOLRELIO.DTM5700BL", true);
            IMethodPage page = (IMethodPage)Activator.CreateInstance(type, ScreenConfigurationTests.Logger);
            WizardSteps steps = new WizardSteps();
            List<DeviceReadCallback> reads = new List<DeviceReadCallback>();
            page.Wizard = steps;
            page.Controller = (IWidgetController)new LateRead(typeof(IWidgetController), reads).GetTransparentProxy();
            page.OnNext(() => steps.Add("go on"));
            Assert.Empty(steps);
            reads.Single()(new ReadResponse(StatusCode.Bad, new ItemValueResultCollection(), new DiagnosticInfoCollection()));
            Assert.Equal(new[] { "Process_Abort_Flow", "go on" }, steps.ToArray());
        }
    }
}
