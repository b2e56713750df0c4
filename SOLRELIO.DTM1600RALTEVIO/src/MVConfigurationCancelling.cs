/*
 * On entry, after the base entry logic runs, the page enables all buttons. On cancel, it clears
 * the aborted flag and swaps the current method path for the cancel flow. Entry does nothing, not
 * even the base logic, when no wizard is attached.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class MVConfigurationCancelling : MethodPage
    {
        /// <summary>
        /// This is used for DTM Configuration Cancel Wizard
        /// </summary>
        /// <param name="logger"></param>
        public MVConfigurationCancelling(Logger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            if (Wizard == null)
            {
                return;
            }
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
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
