/*
 * Wizard page shown for an aborted process. On entry it puts the wizard buttons into the Cancel
 * state. On Cancel it clears the abort flag, replaces the current method path with CancelFlow and
 * then invokes the callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class ProcessAbortPage : MethodPage
    {
        public ProcessAbortPage(ILogger logger)
            : base(logger)
        {}

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Cancel);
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
