/*
 * Drives the first page of the field reference point wizard. On entry it picks the instruction
 * text and the wizard buttons from whether the device reports the FRP set as launched, then swaps
 * in reset wording and shows a disclaimer when the IsFRPSuccess feature is on. ReEnter refreshes
 * only the buttons from the same flag and leaves the texts as Enter set them. Cancelling asks for
 * confirmation and brings the window back to the front; on Yes it shows one of two exit notices
 * and then closes the parent window.
 */
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FRPFirstPage : MethodPage
    {
        public FRPFirstPage(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // Every later step dereferences Controller.Device, so when it or Controller is missing
            // the page logs and leaves its controls and buttons untouched.
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("FRPFirstPage :: Enter(): Controller or Device is null");
                return;
            }

            // STS 652375
            StaticTextBlock aboutTitleTextBlock = this.Controller.GetControl("AboutFRP") as StaticTextBlock;
            // Any of these lookups may yield null, either because the control is missing or, for
            // the two text blocks, because it is of another type; each block below checks only the
            // ones it uses.
            StaticTextBlock instructionsTextBlock = this.Controller.GetControl("InstructionsFRP") as StaticTextBlock;
            IControl disclaimerLayoutControl = this.Controller.GetControl("DisclaimerLayout");

            /*
             * Check if device has accepted FRP request by checking if flag is set.
             * If so, skip to next step -> open FRP Launcher.
             * Else, display instructions to open FRP launcher.
             */
            if (this.Wizard != null && instructionsTextBlock != null)
            {
                // When FRPSetLaunched is true, Next is offered and the general instructions are
                // shown. When it is false, only Cancel is enabled, so the page cannot be left
                // forward until the flag is set and the page is re-entered.
                if (this.Controller.Device.FRPSetLaunched)
                {
                    this.Wizard.SetButtonState(MethodPageButtonState.Enable_Cancel_ExitApp_Next);
                    instructionsTextBlock.SetLabelText(this.Controller.ResourceProvider.GetString("InstructionsFRP"));
                }
                else
                {
                    instructionsTextBlock.SetLabelText(this.Controller.ResourceProvider.GetString("InstructionsFRPLauncher"));
                    this.Wizard.SetButtonState(MethodPageButtonState.Enable_Cancel);
                }
            }

            /*
            * If the device is entered into sleep mode in the middle of the FRP
            * process, display below messages when user returns to the window.
            */
            if (this.Controller.Device.IsFeatureEnabled("IsFRPSuccess") &&
                aboutTitleTextBlock != null &&
                instructionsTextBlock != null &&
                disclaimerLayoutControl != null)
            {
                // Runs after the block above, so when IsFRPSuccess is on, its reset instructions
                // replace whatever text that block set. It needs all three controls and otherwise
                // changes nothing.
                aboutTitleTextBlock.SetLabelText(this.Controller.ResourceProvider.GetString("Reset1600EAboutSmartMeterVerificationFieldReferencePoint"));
                instructionsTextBlock.SetLabelText(this.Controller.ResourceProvider.GetString("Reset1600EInstructions"));
                disclaimerLayoutControl.Visible = true;
            }
        }

        public override void ReEnter()
        {
            base.ReEnter();

            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("FRPFirstPage :: Enter(): Controller or Device is null");
                return;
            }

            // Only the button state is recomputed from FRPSetLaunched; the label texts set in
            // Enter stay as they were.
            if (this.Wizard != null)
            {
                if (this.Controller.Device.FRPSetLaunched)
                {
                    this.Wizard.SetButtonState(MethodPageButtonState.Enable_Cancel_ExitApp_Next);
                }
                else
                {
                    this.Wizard.SetButtonState(MethodPageButtonState.Enable_Cancel);
                }
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base handling runs first. The confirmation dialog below defaults to its second
            // button, so its default answer is No.
            base.OnCancel(callback);

            // Display message : Are you sure you want to exit Field Reference Point Adjustment?

            var result = this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("ExitWarningMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2);
            
            //Bug : 510690
            CompareAndDisplayMessage();

            /*
               * If user clicks Yes, display the exit message then close the window.
               */
            if (result == SOLRELIOMessageBoxResults.Yes)
            {
                // STS 652375
                if (this.Controller.Device.IsFeatureEnabled("IsFRPSuccess"))
                {
                    // IsFRPSuccess selects the reset-specific exit notice; otherwise the first-run
                    // notice is shown.
                    this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("ResetFirstExitWarnMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                }
                else
                {
                    this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("FirstExitWarnMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                }
                // Answering No skips this whole block, leaving the user on the page. Yes closes
                // the parent window once the notice call returns.
                this.Controller.ParentWindow.Close();
            }
        }

        /// <summary>
        /// Brings the parent window to the foreground after a dialog, and does nothing when there
        /// is no parent window.
        /// </summary>
        private void CompareAndDisplayMessage()
        {
            if (this.Controller.ParentWindow != null)
            {
                var Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(Handle);
            }
        }
    }
}
