/*
 * Wizard page that checks and writes the values entered for the exponential equation before the
 * wizard moves on. OnNext first rejects hot items that fail their input check with a warning
 * dialog and keeps the page open; otherwise it writes any pending changes and continues only after
 * the write reports back. Cancel replaces the remaining pages with the cancel flow.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion {
    internal class ExponentialPurposeEquationPage : MethodPage {

        public ExponentialPurposeEquationPage(ILogger logger) : base(logger) {
        }

        public override void OnNext(LoadNextCallback callback) {
            if(this.Controller == null || this.Controller.Device == null) {
                return;
            }
            // Invalid hot items stop the step here: the callback is not invoked, so the wizard
            // stays on this page with Back enabled.
            bool result = this.Controller.IsInValidHotItemsExist();
            if(result) {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button_Enterkey, false);
                if(this.Controller.ParentWindow != null) {
                    // Brings the parent window back to the foreground after the warning dialog.
                    IntPtr parent = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parent);
                }
                base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                return;
            } else {
                // Back stays disabled while the write runs and is enabled again on success, or at
                // once when there is nothing to write.
                this.Wizard.SetButtonState(MethodPageButtonState.BackDisabled);

                if(this.Controller.IsDirty) {
                    // Only the hot items are written; a good status clears them and calls the
                    // callback so the wizard advances.
                    base.Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) => {
                        if(this.Controller == null || this.Controller.Device == null) {
                            return;
                        }
                        if(writeCompleted != null && StatusCode.IsGood(writeCompleted.Status)) {
                            _Log.Debug("ExponentialPurposeEquationPage :: ExponentialEquation page write sucessfull.");
                            base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                            base.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        } else {
                            if(writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                                _Log.Debug("ExponentialPurposeEquationPage :: ExponentialEquation page write failed.");
                                bool display = this.Controller.HandleErrorWarningMessages(writeCompleted);
                                if(display && this.Controller.ParentWindow != null) {
                                    IntPtr parent = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(parent);
                                }
                            }
                            // On failure the remaining pages are replaced by the abort flow, the
                            // method is flagged as custom-aborted and the callback moves on to it.
                            if(Wizard != null) {
                                base.Leave();
                                Wizard.RemoveAllPages();
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                } else {
                    // With no changes nothing is written and the wizard advances immediately.
                    this.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                    callback.Invoke();
                }
            }
        }
        public override void OnCancel(LoadCancelCallback callback) {
            // Queued pages are dropped first, so the cancel flow is the only path left.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
