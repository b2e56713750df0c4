/*
 * Wizard page that checks and writes the values entered for a user-defined calculation. Hot items
 * that fail their input check produce a warning dialog and keep the page open; otherwise any
 * pending changes are written, and the wizard advances after a good write or at once when nothing
 * changed. After a failed write the errors are reported, no other flow is queued and the callback
 * is not invoked.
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
    internal class UserdefinedCalculationPage : MethodPage {

        public UserdefinedCalculationPage(ILogger logger) : base(logger) {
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
                    IntPtr parent = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parent);
                }
                base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                return;
            } else {
                // Back is disabled while the write is pending and enabled again only on success or
                // when there is nothing to write.
                this.Wizard.SetButtonState(MethodPageButtonState.BackDisabled);

                if(this.Controller.IsDirty) {
                    // Only the hot items are written; a good status clears them and calls the
                    // callback so the wizard advances.
                    base.Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) => {
                        if(this.Controller == null || this.Controller.Device == null) {
                            return;
                        }
                        if(writeCompleted != null && StatusCode.IsGood(writeCompleted.Status)) {
                            _Log.Debug("UserdefinedCalculationPage : CalculationPage : write is successfull.");
                            base.Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                            base.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        } else {
                            if(writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                                _Log.Debug("UserdefinedCalculationPage : CalculationPage : write is failed.");
                                // Returns whether messages were shown; only then is the parent
                                // window brought to the foreground.
                                bool display = this.Controller.HandleErrorWarningMessages(writeCompleted);
                                if(display && this.Controller.ParentWindow != null) {
                                    IntPtr parent = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(parent);
                                }
                            }
                        }
                    });
                } else {
                    // Nothing changed, so nothing is written and the wizard advances immediately.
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
