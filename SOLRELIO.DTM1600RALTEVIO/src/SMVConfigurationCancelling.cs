using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Cancel page that clears all queued pages before going to CancelFlow.
    /// </summary>
    class SMVConfigurationCancelling : MethodPage
    {
        /// <summary>
        /// This is used for DTM Configuration Cancel Wizard
        /// </summary>
        /// <param name="logger"></param>
        public SMVConfigurationCancelling(Logger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            // Does not call base.Enter and does not check Wizard, unlike
            // MVConfigurationCancelling.
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
            {
                _Log.Error("SMVConfigurationCancelling :: OnCancel : Wizard is Null.");
                return;
            }
            // The abort flag is cleared before the path is rebuilt.
            Wizard.IsMethodAborted = false;

            // Remove any paths which are present and move to final cancel path
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
