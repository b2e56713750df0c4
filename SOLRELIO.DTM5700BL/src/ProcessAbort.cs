/*
 * A terminal wizard page. Entering it sets the button state to Finish. Cancel sets
 * IsCustomMethodAbort, drops all queued pages and queues CancelFlow.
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
    class ProcessAbort : MethodPage
    {
        public ProcessAbort(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Finish);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }

}
