/*
 * Handles the Next and Cancel steps of the wizard page that closes the channel D frequency input
 * stage. Next first rejects pending values that fail their input mask and keeps the page where it
 * is. Otherwise, if the controller reports unsaved changes, it writes them asynchronously and
 * routes the wizard from the write callback: to the frequency input flow when the write is good,
 * or to the abort flow when it is not. With no unsaved changes it goes straight to the frequency
 * input flow. Each completed route ends by calling the supplied callback so the wizard can load
 * the pages just queued.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// ChannelDFrequencyInputLastPage
    /// </summary>
    internal class ChannelDFrequencyInputLastPage : MethodPage
    {
        /// <summary>
        /// ChannelDFrequencyInputLastPage Constructor
        /// </summary>
        public ChannelDFrequencyInputLastPage(ILogger logger)
            : base(logger)
        {
            // Stores the logger in _Log, which both OnNext and its write callback use to report a
            // missing controller or device.
            _Log = logger;
        }

        /// <summary>
        /// Method called when the next button is clicked.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device there is nothing to validate or write, so Next
            // returns and the callback is never invoked.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOmAInputPage :: OnNext :Verification value is Null");
                return;
            }
            // Pending values that fail their mask block the move: a warning is shown, the button
            // state is set to DonotChangeOnNext and the callback is skipped, so the page stays.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                    MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.SOLRELIOMessageBox_Button1, false);
                // After the warning dialog closes, the parent window is brought back to the
                // foreground.
                if (Controller.ParentWindow != null)
                {
                    IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                }
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                return;
            }
            // Only unsaved changes trigger a device write; in that case the wizard is rerouted
            // inside the write callback, after the device answers, not here.
            if (Controller.IsDirty == true)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeResponse)
                {
                    // The callback runs later, so controller and device are checked again; if
                    // either is gone, nothing is rerouted and the callback is not invoked.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IOmAInputPage :: OnNext :Verification value is Null");
                        return;
                    }
                    // A missing response is not good, so it takes the abort branch below.
                    // On success the pending items are cleared and the frequency input step
                    // replaces the remaining pages.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Controller.ClearAllHotItems();
                        // If the wizard is gone, the hot items are still cleared but the callback
                        // is never called.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("FreqInputFlow");
                            Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Only an error status for which HandleErrorWarningMessages returns true
                        // brings the parent window forward; any other failure goes to the abort
                        // flow without that step.
                        if (writeResponse != null && Controller != null
                                   && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                            }
                        }
                        // Every result that is not good, error or not, replaces all remaining
                        // pages with the abort flow.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                });
            }
            else if (Wizard != null)
            {
                // With nothing to write, the same frequency input flow is queued at once.
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("FreqInputFlow");
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                callback();
            }
        }

        /// <summary>
        /// Runs the base cancel handling first, then sets the custom-abort flag and swaps every
        /// remaining page for the cancel flow before signalling the wizard.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

    }
}
