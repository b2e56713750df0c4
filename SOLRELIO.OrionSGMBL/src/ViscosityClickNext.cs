/*
 * Wizard page that commits the user's edits on Next. Input that fails validation keeps the user on
 * the page with a dialog, unchanged values let the wizard move on at once, and dirty values are
 * written asynchronously, after which the wizard either continues or is sent to the abort flow.
 * Cancel replaces the current method path with the cancel flow.
 */
#region Using Directives
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;

#endregion

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Generic page that validates and writes edited values on Next and aborts the wizard if the
    /// write fails.
    /// </summary>
    class ViscosityClickNext : MethodPage
    {
        public ViscosityClickNext(ILogger logger)
           :
            base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Unlike the calibration factor page, invalid input only shows the dialog and keeps
            // the user on this page.
            if (Controller.IsInValidHotItemsExist())
            {

                // Message and title are passed as resource names, with localizedString false.
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                    "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation,
                    SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                // Next is enabled again so the user can correct the input and retry.
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Busy until the write callback decides whether the wizard continues or aborts.
            Wizard.SetButtonState(MethodPageButtonState.Busy);

            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1,
                        writeCompleted =>
                        {
                            // The write completes later, so the controller and device are checked
                            // again before they are used.
                            if (Controller == null || Controller.Device == null)
                            {
                                return;
                            }

                            if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                            {
                                _Log.Debug("ViscosityClickNext :: Astmd341SingleCurveView : Write is successfull");

                                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                // Hot items are cleared only after a good write, so the page is
                                // not dirty the next time it is reached.
                                Controller.ClearAllHotItems();
                                callback();
                            }
                            else
                            {
                                _Log.Debug("ViscosityClickNext :: Astmd341SingleCurveView : Write is failed");

                                // The error dialog appears only for an error status; a null
                                // result, or a status that is neither good nor an error, skips the
                                // dialog but still aborts.
                                if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                                {
                                    if (Controller.HandleErrorWarningMessages(writeCompleted))
                                    {
                                        if (Controller.ParentWindow != null)
                                        {
                                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                            DTMPopupWindow.SetForegroundWindow(hwnd);
                                        }
                                    }
                                }

                                if (Wizard != null)
                                {
                                    // Leave runs before the pages are removed. IsCustomMethodAbort
                                    // is set before the abort path is added, so the abort flow can
                                    // see it.
                                    Leave();
                                    Wizard.RemoveAllPages();
                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.AddMethodPath("Process_Abort_Flow"); 
                                    // The callback runs after the abort path has been added, so
                                    // the wizard moves into Process_Abort_Flow instead of the next
                                    // page.
                                    callback();
                                }
                            }
                        });
            }
            else
            {
                // With nothing to write, the wizard moves on without any device call.
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Same cancel handling as the locate page: the aborted flag is cleared and CancelFlow
            // replaces the current path.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
