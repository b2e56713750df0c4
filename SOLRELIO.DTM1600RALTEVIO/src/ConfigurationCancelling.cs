/*
 * The only behavior here is on cancel: the page clears the aborted flag, replaces the current
 * method path with the cancel flow and lets the wizard continue. Enter and Next keep the base page
 * behavior.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ConfigurationCancelling : MethodPage
    {
        /// <summary>
        /// This is used for DTM Configuration Cancel Wizard
        /// </summary>
        /// <param name="logger"></param>
        public ConfigurationCancelling(Logger logger)
            : base(logger)
        {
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
