/*
 * Starts the AOC calibration step by writing 6 to the device item DiagnosticCode, then routes the
 * wizard by the status of that write. While the write runs, OnNext shows the Stop button and
 * disables Cancel, and it restores Next once the response arrives. A good status adds
 * RunBatcherFlow. An error status shows the device's messages and replaces every page with
 * Process_Abort_Flow. The wizard moves on only when callback is invoked inside the write's
 * completion handler, so OnNext returns before any navigation happens.
 */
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
    /// This class is used to handle process related to AOCCalibration.
    /// </summary>
    internal class AOCCalibrationMethod : MethodPage {
        #region Constructor(s)

        /// <summary>
        /// The logger is stored in _Log as well as passed to the base page, and every error path in
        /// this class reports through it.
        /// </summary>
        public AOCCalibrationMethod(ILogger logger)
            : base(logger) {
            _Log = logger;
        }
        #endregion

        /// <summary>
        /// This method starts AOC view service.
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            // A write needs both the controller and its device. If either is missing, the page
            // logs and returns without calling callback, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null) {
                _Log.Error("AOCCalibrationMethod :: OnNext : Controller value is Null");
                return;
            }
            if (Wizard == null) {
                _Log.Error("AOCCalibrationMethod :: OnNext : Wizard is Null");
                return;
            }
            // Stop is shown and Cancel is disabled so the user cannot cancel while the write is in
            // flight. Next is restored only in the completion handler.
            Wizard.SetButtonState(MethodPageButtonState.StopMethod);
            Wizard.SetButtonState(MethodPageButtonState.CancelDisable);
            ItemValueCollection writeCollection = new ItemValueCollection();
            writeCollection.Add(new ItemValue("DiagnosticCode", 6));
            // The write runs with priority 1. Its handler runs later, so Controller, Device and
            // Wizard are checked again inside it.
            Controller.AsyncIO.WriteAsync(new OperationContext {
                Priority = 1
            }, writeCollection, writeResponse => {
                if (Controller == null || Controller.Device == null || Wizard == null) {
                    _Log.Error("AOCCalibrationMethod :: OnNext : Controller value is Null");
                    return;
                }
                // A null response returns without callback and before Next is restored, which
                // leaves the buttons in the Stop state.
                if (writeResponse == null) {
                    _Log.Error("AOCCalibrationMethod :: OnNext : writeResponse value is Null");
                    return;
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                // A good status appends RunBatcherFlow and keeps the pages already queued.
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status)) {
                    Wizard.AddMethodPath("RunBatcherFlow");
                    callback();
                }
                else {
                    // Messages are shown only for an error status. A status that is neither good
                    // nor error skips straight to the abort flow. When HandleErrorWarningMessages
                    // returns true, the parent window is brought back to the foreground.
                    if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status)) {
                        if (Controller.HandleErrorWarningMessages(writeResponse)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                    }
                    if (Wizard != null) {
                        // RemoveAllPages runs before AddMethodPath, so callback navigates into
                        // Process_Abort_Flow instead of the pages queued earlier.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                }
                return;
            });
        }

        /// <summary>
        /// This method is used to handle OnCancel event.
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            // The base handler runs first. If Wizard is null, the method returns without calling
            // callback.
            base.OnCancel(callback);
            if (Wizard == null) {
                _Log.Error("AOCCalibrationMethod :: OnCancel : writeResponse value is Null");
                return;
            }
            // IsMethodAborted is cleared and the current path is swapped for CancelFlow, so the
            // cancel runs as its own flow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
