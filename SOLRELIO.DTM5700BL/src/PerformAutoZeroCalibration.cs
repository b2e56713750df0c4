/*
 * Runs the auto zero step of a wizard as two chained asynchronous device writes. When Next is
 * pressed and no edited item is invalid, the user value of MaxZeroTime is written first. Only a
 * good status on that write leads to a second write, which sends MaxZeroTime again together with
 * PerformAutoFlowZero set to 1. An error on either write shows the device's messages, replaces the
 * current method path with Process_Abort_Flow and then calls the callback; success on the second
 * write clears the edited items and calls the callback on the current path. Cancel swaps the
 * current path for CancelFlow.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Class is used to perform AutoZero calibration
    /// </summary>
    class PerformAutoZeroCalibration : MethodPage
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public PerformAutoZeroCalibration(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Method is called when next button is clicked
        /// </summary>
        /// <param name="callback">checks whether the path has ended or not</param>
        public override void OnNext(LoadNextCallback callback)
        {

            // Without a controller or device there is nothing to write to, so it returns without
            // calling the callback and the wizard stays on this page.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("PerformAutoZeroCalibration :: OnNext : Verification value is NULL.");
                return;
            }

            // Edited values that fail their input mask block both writes: a warning dialog is
            // shown and Previous and Next are disabled until the user corrects them.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog(
                     "res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                     SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button4, false);

                // After User Dialog Box is closed, set focus on DTM5700DTM
                if (Controller.ParentWindow != null)
                {
                    // Once the dialog closes, focus is handed back to the parent window.
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);
            }
            else
            {
                // Buttons are re-enabled here because an earlier press that hit the invalid-input
                // branch above leaves Previous and Next disabled.
                Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
                //Asynchronus write to device
                DataItem _MaxZeroTimeItem = Controller.GetItem("MaxZeroTime");
                // This collection is kept and reused by the second write, which adds
                // PerformAutoFlowZero to it, so that write sends both items.
                ItemValueCollection _InputValues = new ItemValueCollection();
                _InputValues.Add(new ItemValue("MaxZeroTime", _MaxZeroTimeItem.UserValue));

                if (Controller == null || _MaxZeroTimeItem == null)
                {
                    _Log.Error("PerformAutoZeroCalibration :: OnNext : Controller value is NULL.");
                    return;
                }

                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, _InputValues,
                    delegate(WriteResponse _PerformAutoCompleted)
                    {
                        // If the controller, device or wizard is null when the response arrives,
                        // the result is only logged and the callback is not called.
                        if (Controller == null || Controller.Device == null || Wizard == null)
                        {
                            _Log.Error("PerformAutoZeroCalibration :: OnNext : Verification value is NULL.");
                            return;
                        }

                        // Only an error that reports MaxZeroTime in its results takes this branch.
                        // Any other response, including null or an error without that item, falls
                        // to the else below, where a response that is not good also aborts, but
                        // without showing the device messages.
                        if (_PerformAutoCompleted != null
                            && _PerformAutoCompleted.ResultCollection.Contains("MaxZeroTime")
                            && StatusCode.IsError(_PerformAutoCompleted.Status))
                        {
                            Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);

                            //Checking StatusCode Errors
                            if (_PerformAutoCompleted != null && StatusCode.IsError(_PerformAutoCompleted.Status))
                            {
                                // HandleErrorWarningMessages will return TRUE if the device
                                // returns an error or exception status code 
                                // Otherwise it will return false
                                if (Controller.HandleErrorWarningMessages(_PerformAutoCompleted) == true)
                                {
                                    //After User Dialog Box is closed, set focus on DTM5700DTM
                                    if (Controller.ParentWindow != null)
                                    {
                                        IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTMPopupWindow.SetForegroundWindow(windowHandle);
                                    }
                                }
                                // The abort flag is cleared and the current method path is
                                // replaced by Process_Abort_Flow before the callback, so the
                                // wizard continues on that flow instead.
                                Wizard.IsMethodAborted = false;
                                Wizard.RemoveCurrentMethodPath();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();

                            }
                        }
                        else
                        {
                            //set PerformAutoFlowZero Value "1" to DIAG code
                            if (_PerformAutoCompleted != null && StatusCode.IsGood(_PerformAutoCompleted.Status))
                            {
                                // For example, if MaxZeroTime was edited, the second write carries
                                // that MaxZeroTime value plus PerformAutoFlowZero = 1 in one
                                // request.
                                _InputValues.Add(new ItemValue("PerformAutoFlowZero", 1));
                                //Precheck succeeded, so perform Auto zero calibration
                                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, _InputValues,
                    delegate(WriteResponse _PerformAutoZeroResponse)
                    {
                        // Same null guard as the first response: the result is logged and dropped
                        // without calling the callback.
                        if (Controller == null || Controller.Device == null || Wizard == null)
                        {
                            _Log.Error("PerformAutoZeroCalibration :: OnNext : Verification value is NULL.");
                            return;
                        }
                                    // Same abort handling as the precheck, but here any error
                                    // status counts, whatever items appear in the results.
                                    if (_PerformAutoZeroResponse != null
                                        && StatusCode.IsError(_PerformAutoZeroResponse.Status))
                                    {
                                        Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);

                                        //Checking StatusCode Errors
                                        if (_PerformAutoZeroResponse != null
                                            && StatusCode.IsError(_PerformAutoZeroResponse.Status))
                                        {
                                            // HandleErrorWarningMessages will return TRUE if the device
                                            // returns an error or exception status code 
                                            // Otherwise it will return false
                                            if (Controller.HandleErrorWarningMessages(_PerformAutoZeroResponse) == true)
                                            {
                                                //After User Dialog Box is closed, set focus on DTM5700DTM
                                                if (Controller.ParentWindow != null)
                                                {
                                                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                                                }
                                            }
                                            Wizard.IsMethodAborted = false;
                                            Wizard.RemoveCurrentMethodPath();
                                            Wizard.AddMethodPath("Process_Abort_Flow");
                                            callback();
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the response is null or its status is not
                                        // an error; the edited items are cleared before the
                                        // callback.
                                        _Log.Info("PerformAutoZeroCalibration :: OnNext :Write value is Successful");
                                        Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);

                                        //move to next method path
                                        Controller.ClearAllHotItems();
                                        callback();
                                    }
                                });
                            }
                            else if (Wizard != null)
                            {
                                // The precheck response was null, not good, or an error that did
                                // not list MaxZeroTime. In that case the auto zero command is
                                // never sent and the wizard goes to the abort flow.
                                Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndNext);
                                Wizard.IsMethodAborted = false;
                                Wizard.RemoveCurrentMethodPath();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            // The base entry handling runs first. Buttons are set to Previous, Next and Cancel on
            // every entry, including a return after an invalid input disabled them.
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base cancel handling runs first. Then the abort flag is cleared and the current
            // path is swapped for CancelFlow before the callback is called.
            base.OnCancel(callback);
            //Overrides the base class API and process when Cancel button is Pressed
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
