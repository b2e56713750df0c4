using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using Xunit;

namespace OrionScreens.Tests
{
    /// <summary>
    /// Cancel on a wizard page (MethodWidget.OnMethodCancel calls the page's OnCancel with the wizard's go-on): a page
    /// that sets its own cancel path (the GDM's VariableMapping page, built by its type name as MethodWidget builds it)
    /// goes on once, after setting it; a page without its own cancel goes on at once.
    /// </summary>
    public class WizardCancelTests
    {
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
