/*
 * Wizard page that only enables Next on entry. On cancel it runs the base cancel handling, clears
 * the aborted flag, swaps the current method path for CancelFlow and then invokes the callback.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.OrionSGMBL
{
    internal class ApplicationEnabledDisabledPage : MethodPage
    {
        public ApplicationEnabledDisabledPage(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
