/*
 * A wizard page that enables Next when it is entered. On Cancel it clears IsMethodAborted and
 * replaces the current method path with CancelFlow.
 */
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class MVConfigurationCancelling : MethodPage
    {
        public MVConfigurationCancelling(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            // With no Wizard attached, both base.Enter and the button update are skipped.
            if (Wizard == null) return;

            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.EnableNext);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
