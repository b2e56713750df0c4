/*
 * Wizard page that checks and writes the values entered for the general purpose equation before
 * the wizard moves on. Enter enables Back, and OnNext disables it only while a write is in
 * progress. Hot items that fail their input check produce a warning dialog and keep the page open;
 * otherwise any pending changes are written and the wizard continues after the write reports back.
 * Cancel replaces the remaining pages with the cancel flow.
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
    internal class GeneralPurposeEquationPage : MethodPage {

        public GeneralPurposeEquationPage(ILogger logger) : base(logger) {
        }

        public override void OnNext(LoadNextCallback callback) {
            if(this.Controller == null || this.Controller.Device == null) {
                return;
            }
            // Invalid hot items end the step without invoking the callback, so the wizard stays
            // here with Back enabled.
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
                // Back is disabled so the user cannot leave while the write below is still
                // pending.
                base.Wizard.SetButtonState(MethodPageButtonState.BackDisabled);

                if(this.Controller.IsDirty) {
                    // Only the hot items are written; a good status re-enables Back, clears them
                    // and lets the wizard advance.
                    base.Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) => {
                        if(this.Controller == null || this.Controller.Device == null) {
                            return;
                        }
                        if(writeCompleted != null && StatusCode.IsGood(writeCompleted.Status)) {
                            _Log.Debug("GeneralPurposeEquationPage :: generalEquation page write sucessfull.");
                            base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                            base.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        } else {
                            if(writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                                _Log.Debug("GeneralPurposeEquationPage :: generalEquation page write failed.");
                                // Returns whether messages were shown; only then is the parent
                                // window brought to the front.
                                bool display = base.Controller.HandleErrorWarningMessages(writeCompleted);
                                if(display && this.Controller.ParentWindow != null) {
                                    IntPtr parent = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(parent);
                                }
                            }
                            // A failed write marks the method as custom-aborted and switches the
                            // wizard to the abort flow; the callback moves the wizard into it.
                            if(Wizard != null) {
                                base.Leave();
                                base.Wizard.RemoveAllPages();
                                base.Wizard.IsCustomMethodAbort = true;
                                base.Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                } else {
                    // Nothing changed, so nothing is written and the wizard advances immediately.
                    base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                    callback.Invoke();
                }
            }
        }
        public override void Enter() {
            base.Enter();
            base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
        }
        public override void OnCancel(LoadCancelCallback callback) {
            // Queued pages are dropped first, so the cancel flow is the only path left.
            base.Wizard.RemoveAllPages();
            base.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
