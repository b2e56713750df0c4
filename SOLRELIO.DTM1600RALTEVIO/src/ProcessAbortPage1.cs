/*
 * Abort page that offers only Finish once entered, skipping that step when no wizard is attached.
 * Its cancel handler clears the aborted flag and replaces the current method path with the cancel
 * flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ProcessAbortPage1 : MethodPage
    {
        public ProcessAbortPage1(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
            if (Wizard != null)
            {
                Wizard.SetButtonState(MethodPageButtonState.FinishOnly);
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
