/*
 * Shows the transmitter's enable and disable choices with Cancel enabled on entry, and on cancel
 * swaps the current method path for CancelFlow.
 */
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTMOrion
{
    //Method Page the present Enable Disable Transmitter options to User.
    internal class ApplicationEnabledDisabledPage : MethodPage
    {
        #region Constructor
        public ApplicationEnabledDisabledPage(ILogger logger):base(logger)
        {
        }
        #endregion

        #region MethodPage overrides

        public override void Enter()
        {
            base.Enter();

            //Enable Cancel button
            Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);           
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The aborted flag is cleared after the base handler runs and before the current path
            // is replaced with CancelFlow.
            Wizard.IsMethodAborted = false;

            // remove the current path
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
