using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Second page of the field reference point check; records the as-found meter factors and
    /// restores them if the user exits after the check has started.
    /// </summary>
    internal class FRPSecondPage : MethodPage
    {
        /// <summary>
        /// Factors read on Enter, written back to the device on an aborted exit; they stay zero if
        /// the as-found items were missing.
        /// </summary>
        float _LPOMeterFactor;
        float _RPOMeterFactor;

        public FRPSecondPage(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Controller == null || this.Controller.Device == null || this.Controller.ResourceProvider == null)
            {
                this._Log.Error("FRPSecondPage :: Enter(): Controller or Device is null");
                return;
            }

            // disable the next button for further modification
            if (this.Wizard != null)
            { 
                // Leaves only the Next state so the user cannot go on while values are being
                // shown.
                this.Wizard.SetButtonState(MethodPageButtonState.Next);
            }

            // Set AsFound Meter Factor values
            DataItem asFoundLPOMeterFactor = this.Controller.GetItem("AsFoundSMVLPOMeterFactor");
            DataItem asFoundRPOMeterFactor = this.Controller.GetItem("AsFoundSMVRPOMeterFactor");

            if (asFoundLPOMeterFactor != null && asFoundRPOMeterFactor != null)
            {
                // Read only when both as-found items exist, so the restore in OnCancel uses values
                // that were also displayed.
                this._LPOMeterFactor = this.Controller.Device.ReadValue<float>("SMVLPOMeterFactor");
                this._RPOMeterFactor = this.Controller.Device.ReadValue<float>("SMVRPOMeterFactor");
                asFoundLPOMeterFactor.SetValue(this._LPOMeterFactor);
                asFoundRPOMeterFactor.SetValue(this._RPOMeterFactor);
            }

            StaticTextBlock textBlockSinglePhase = this.Controller.GetControl("SinglePhaseProcessFluid") as StaticTextBlock;
            if (this.Controller.Device.IsFeatureEnabled("IsFRPSuccess") && textBlockSinglePhase != null)
            {
                textBlockSinglePhase.SetLabelText(this.Controller.ResourceProvider.GetString("Reset1600ESinglePhaseProcessFluid"));
            }
        }

        public override void ReEnter()
        {
            base.ReEnter();

            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("FRPSecondPage :: Enter(): Controller or Device is null");
                return;
            }

            //STS 600109, 600889 : Buttonstate change

            if (this.Wizard != null)
            {
                this.Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            object FRPCompleted = this.Controller.GetObject("FRPCompleted");
            object IsFRPSuccess = this.Controller.GetObject("IsFRPSuccess");
            object FRPPass = this.Controller.GetObject("FRPPass");

            bool isCompleted = false;

            bool isSignalCheck = false;
            // A missing or non-boolean object parses as false.
            if (IsFRPSuccess != null)
            {
                bool.TryParse(IsFRPSuccess.ToString(), out isSignalCheck);
            }

            bool isPassed = false;
            if (FRPPass != null)
            {
                bool.TryParse(FRPPass.ToString(), out isPassed);
            }

            // Check if "FRPComplete" flag value has been set to true. If so, close the FRPLauncher.
            if (FRPCompleted != null && bool.TryParse(FRPCompleted.ToString(), out isCompleted) && isCompleted && this.Controller.Device.FRPSetLaunched)
            {
                // No exit warning message is displayed after FRPArea is set.
                this.Controller.ParentWindow.Close();

                //Clears prior FRP State information
                this.Controller.Device.FRPSetLaunched = false;
                this.Controller.SetObject("FRPCompleted", false);
                
                // A passing result goes straight on to meter verification, and the pass flag is
                // cleared so it fires once.
                if (isPassed)
                {
                    this.Controller.Device.LaunchUseCase("StartMeterVerificationMethod", PopupType.AssociatedPopUp);
                    this.Controller.SetObject("FRPPass", false);
                }
            }
            else
            {
                // If flag has not been set yet, then display exit warning.
                if (isCompleted)
                {
                    // Close the FRPLauncher without displaying warning if FRP set was completed.
                    this.Controller.ParentWindow.Close();
                    return;
                }
                
                // Default button is No, so pressing Enter keeps the check running.
                var result = this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("ExitWarningMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2);

                //Bug : 510690
                CompareAndDisplayMessage();

                if (result == SOLRELIOMessageBoxResults.Yes)
                {
                    // If user clicks Yes, turn off FCF verifier, restore the meter factors then close the window
                    //STS 600465,601085 : Yes button on Exit Message in FRP Method, reset starts
                    bool isStarted = false;
                    object FRPStarted = this.Controller.GetObject("FRPStarted");
                    if (FRPStarted != null)
                    {
                        bool.TryParse(FRPStarted.ToString(), out isStarted);
                    }

                    // Values are restored only when the check had started; otherwise the device
                    // still holds the values read on Enter.
                    if (isStarted)
                    {
                        // Writes 5 to the verification item, then the saved meter factors, and
                        // finally clears the started flag so the restore runs once.
                        this.Controller.Device.Write("EnableFCFVerification", 5);
                        this.Controller.Device.Write("SMVLPOMeterFactor", this._LPOMeterFactor);
                        this.Controller.Device.Write("SMVRPOMeterFactor", this._RPOMeterFactor);

                        this.Controller.SetObject("FRPStarted", false);
                    }

                    /*If it is first time FRP, we didn't overwrite the as found value.
                    If it is second time FRP, we have to rewrite as found back again because after first FRP success, farthest point flag will result True.*/

                    // STS 652375
                    if (this.Controller.Device.IsFeatureEnabled("IsFRPSuccess"))
                    {
                        // A pending signal check gets the reset warning; otherwise the ordinary
                        // second-exit message is shown.
                        if (isSignalCheck)
                        {
                            isSignalCheck = false;
                            this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("ResetWarnMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                        }
                        else
                        {                        
                            this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("SecondExitWarnMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                        }
                    }
                    else
                    {
                        /* 
                         * If user is in Constant Temperature Flow mode (Single Point Process),
                         * FRP Flow is limited to one attempt so only allow user to exit.
                         */
                        if (isStarted)
                        {
                            this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("FirstAbortedMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                        }
                        else
                        { 
                            this.Controller.Device.ShowUserDialog(this.Controller.ResourceProvider.GetString("SecondExitWarnMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button1);
                        }
                    }

                    //Bug : 510690
                    CompareAndDisplayMessage();

                    // Closes only on Yes; on No the page stays open with no state changed.
                    this.Controller.ParentWindow.Close();
                    return;
                }
            }
        }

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
