using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL {
    /// <summary>
    /// This class is used to handle process related to VariableMapping : Device Setup.
    /// </summary>
    internal class VariableMappingA : MethodPage {
        #region Constructor(s)

        public VariableMappingA(ILogger logger)
            : base(logger) {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// Controller and Wizard are used without null checks. The "VariableMapping" object acts as
        /// an in-progress flag and is cleared on every exit from OnNext.
        /// </summary>
        public override void Enter() {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Next);
            Controller.SetObject("VariableMapping", true);
        }

        /// <summary>
        /// This method handles OnNext event. It writes hot item values to the device, and enables the
        /// appropriate channel pages depending upon configure selections made by the user.
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            if (Controller == null || Controller.Device == null || Wizard == null) {
                _Log.Error("VariableMappingA :: OnNext : Verification value is Null");
                return;
            }
            if (Controller.Device.IsFeatureEnabled("IsChannelBLicensed")) {
                Wizard.AddMethodPath("ChannelBFlow");
            }
            else {
                // Without a channel B licence, every queued page is replaced by the not-licensed
                // flow.
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("ChannelBNotLicensedFlow");
            }
            // StopMethod is shown while the write is pending. On an error result, Next is not
            // restored.
            Wizard.SetButtonState(MethodPageButtonState.StopMethod);
            if (Controller.IsDirty) {
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted => {
                    if (Controller == null || Controller.Device == null || writeCompleted == null) {
                        _Log.Error("VariableMappingA :: OnNext :Verification value is Null");
                        return;
                    }
                    // Success and error are checked separately, not as if/else. A status that is
                    // not an error is handled as success.
                    if (writeCompleted != null && !StatusCode.IsError(writeCompleted.Status)) {
                        Controller.SetObject("VariableMapping", null);
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                        base.Controller.ClearAllHotItems();
                        callback();
                    }
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)) {
                        if (Controller.HandleErrorWarningMessages(writeCompleted)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                        Controller.SetObject("VariableMapping", null);
                        if (Wizard != null) {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                    return;
                });
            }
            else {
                Controller.SetObject("VariableMapping", null);
                Wizard.SetButtonState(MethodPageButtonState.Next);
                callback();
            }
        }

        /// <summary>
        /// Returning to this page always re-enables Next, even if a pending write had switched it
        /// to StopMethod.
        /// </summary>
        public override void ReEnter() {
            base.ReEnter();
            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
