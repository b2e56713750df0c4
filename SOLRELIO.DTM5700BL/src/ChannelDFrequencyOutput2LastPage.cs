/*
 * Handles Next and Cancel for the wizard page that ends the channel D frequency output 2 stage.
 * Next stops on pending values that fail their input mask, showing a warning and keeping the page.
 * When the controller has unsaved changes they are written asynchronously, and the write callback
 * either queues the Frequency2DFlow after a good write or the abort flow otherwise. Without
 * unsaved changes the Frequency2DFlow is queued directly. Cancel flags a custom abort and replaces
 * the remaining pages with the cancel flow.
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
    /// ChannelDFrequencyOutput2LastPage
    /// </summary>
    internal class ChannelDFrequencyOutput2LastPage : MethodPage
    {
        /// <summary>
        /// ChannelDFrequencyOutput2LastPage Constructor
        /// </summary>
        public ChannelDFrequencyOutput2LastPage(ILogger logger)
            : base(logger)
        {
            // Kept in _Log for the error messages logged when the controller or device is missing.
            _Log = logger;
        }

        /// <summary>
        /// Method called when the next button is clicked.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // The wizard is required here as well, because both the validation branch and the
            // routing below use it.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("IOmAInputPage :: OnNext :Verification value is Null");
                return;
            }
            // A failed mask check leaves the button state at DonotChangeOnNext and returns without
            // calling back, so the user stays on this page.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                    MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.SOLRELIOMessageBox_Button1, false);
                // Once the warning is dismissed, the parent window is raised to the foreground
                // again.
                if (Controller.ParentWindow != null)
                {
                    IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                }
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                return;
            }
            // Unsaved changes are written first; the next flow is chosen only once the write
            // completes.
            if (Controller.IsDirty == true)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeResponse)
                {
                    // The write completes later, so a controller or device that has gone away in
                    // the meantime ends the step without a callback.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IOmAInputPage :: OnNext :Verification value is Null");
                        return;
                    }
                    // A missing response is not good, so it takes the abort flow below.
                    // On success the pending items are cleared so they are not written again, and
                    // the frequency step is queued.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Controller.ClearAllHotItems();
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Frequency2DFlow");
                            Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                            callback();
                            return;
                        }
                        // A good write with no wizard clears the items and stops here without
                        // calling back.
                        return;
                    }
                    // HandleErrorWarningMessages is reached only for an error status; when it
                    // returns true the parent window is raised again.
                    if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr parenetWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parenetWindow);
                        }
                    }
                    // Any status that is not good, and a missing response, discards the remaining
                    // pages for the abort flow.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            }
            else if (Wizard != null)
            {
                // Nothing to write, so the frequency 2 flow is queued immediately.
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("Frequency2DFlow");
                Wizard.SetButtonState(MethodPageButtonState.DonotChangeOnNext);
                callback();
            }
        }

        /// <summary>
        /// Runs the base cancel handling, then sets the custom-abort flag and replaces every
        /// remaining page with the cancel flow.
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
