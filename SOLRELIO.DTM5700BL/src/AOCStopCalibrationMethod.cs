/*
 * Ends the AOC calibration by writing 7 to DiagnosticCode. On a good status the wizard goes on to
 * SaveFlow; otherwise any device error is shown and the wizard switches to Process_Abort_Flow. The
 * buttons behave as in the start step: Stop with Cancel disabled while the write runs, and Next
 * once it answers. Navigation happens only through callback inside the write's completion handler,
 * and OnCancel swaps the current path for CancelFlow.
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
    internal class AOCStopCalibrationMethod : MethodPage {
        #region Constructor(s)

        public AOCStopCalibrationMethod(ILogger logger)
            : base(logger) {
            _Log = logger;
        }
        #endregion

        /// <summary>
        /// This method starts AOC view service.
        /// </summary>
        /// <param name="callback"> a LoadNextCallBack delegate method </param>
        public override void OnNext(LoadNextCallback callback) {
            // Without a controller and a device, nothing is written and callback is not called, so
            // the wizard stays on this page.
            if (Controller == null || Controller.Device == null) {
                _Log.Error("AOCStopCalibrationMethod :: OnNext : Verification value is Null");
                return;
            }
            if (Wizard == null) {
                _Log.Error("AOCStopCalibrationMethod :: OnNext : writeResponse value is Null");
                return;
            }
            // Cancel stays disabled until the completion handler enables Next again.
            Wizard.SetButtonState(MethodPageButtonState.StopMethod);
            Wizard.SetButtonState(MethodPageButtonState.CancelDisable);
            ItemValueCollection writeCollection = new ItemValueCollection();
            // The write differs from the start step only in its value: 7 here and 6 there, both
            // written to DiagnosticCode.
            writeCollection.Add(new ItemValue("DiagnosticCode", 7));
            Controller.AsyncIO.WriteAsync(new OperationContext {
                Priority = 1
            }, writeCollection, writeResponse => {
                if (Controller == null || Controller.Device == null || Wizard == null) {
                    _Log.Error("AOCStopCalibrationMethod :: OnNext : Verification value is Null");
                    return;
                }
                // Next is restored before the response is inspected, so even a null response
                // leaves the Next button enabled.
                Wizard.SetButtonState(MethodPageButtonState.Next);
                // A missing response or ResultCollection returns without callback. Unlike the
                // start step, this page also requires ResultCollection.
                if (writeResponse == null || writeResponse.ResultCollection == null) {
                    _Log.Error("AOCStopCalibrationMethod :: OnNext : writeresponse is Null");
                    return;
                }
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status)) {
                    Wizard.AddMethodPath("SaveFlow");
                    callback();
                }
                else {
                    // Messages are shown only for an error status. Any status that is not good
                    // still falls through to the abort path below.
                    if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status)) {
                        if (Controller.HandleErrorWarningMessages(writeResponse)) {
                            if (Controller.ParentWindow != null) {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                    }
                    if (Wizard != null) {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                    // callback sits outside the Wizard check, so every failure that reaches this
                    // branch hands control back to the wizard.
                    callback();
                }
                return;
            });
        }

        /// <summary>
        /// This method is used to handle OnCancel event
        /// </summary>
        /// <param name="callback">Callback object</param>
        public override void OnCancel(LoadCancelCallback callback) {
            base.OnCancel(callback);
            // If Wizard is null, the path change is skipped but callback is still called.
            if (Wizard != null) {
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("CancelFlow");
            }
            callback();
        }
    }
}
