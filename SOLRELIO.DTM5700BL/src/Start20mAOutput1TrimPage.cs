/*
 * Runs the wizard page that trims the primary mA output at its 20 mA point. Enter sets
 * "mASetOutputTo2" to 20, asks TrimHelper to hold the primary output at 20, and caches the
 * loop-current state in the wizard container under "LOOP_CURRENT". OnNext checks the input, stores
 * the wizard's callback and switches the buttons to Finish. DoMaTrim20NextOperation then reads the
 * entered value and the loop state and passes them to Trim20MA1. Trim20MA1 writes
 * "TrimMAOPrimary_20mA" and either advances through the stored callback or resets the field and
 * re-enables Next. Closing or cancelling calls FixUnFixPrimaryMA with 0.
 */
using System;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    internal class Start20mAOutput1TrimPage : MethodPage
    {
        public Start20mAOutput1TrimPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;

        }

        /// <summary>
        /// Created in Enter and reused by ReEnter, DoMaTrim20NextOperation,
        /// UpdateLoopCurrentStatus, WidgetClosing and OnCancel, so all of these rely on Enter
        /// having run first on this instance.
        /// </summary>
        private TrimHelper _TrimHelper;

        /// <summary>
        /// Gets or sets the next callback.
        /// </summary>
        /// <value>The next callback.</value>
        private LoadNextCallback NextCallback { get; set; }


        /// <summary>
        /// Called when navigating to widget by mean of: forwards navigation to
        /// it or interrupting method context.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            // Starts the editable field at the nominal 20. Trim20MA1's failure path puts the same
            // 20 back.
            Controller.SetValue("mASetOutputTo2", 20d);

            // Buttons stay at None while the page sets up. OnNext and the write result change them
            // later.
            Wizard.SetButtonState(MethodPageButtonState.None);

            _TrimHelper = new TrimHelper(Controller, _Log);
            // Holds the primary output at 20 for the user's reading. The helper's result is
            // ignored here.
            _TrimHelper.FixUnFixPrimaryMA(20f, (fixresult) =>
            {
            });

            // Fills the "LOOP_CURRENT" cache that DoMaTrim20NextOperation reads first.
            UpdateLoopCurrentStatus();
        }

        /// <summary>
        /// Unlike Enter, this reuses the existing helper and leaves "mASetOutputTo2" unchanged. It
        /// re-applies the 20 hold and resets the buttons to None.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            _TrimHelper.FixUnFixPrimaryMA(20f, (fixresult) => { });

            Wizard.SetButtonState(MethodPageButtonState.None);

            UpdateLoopCurrentStatus();
        }

        /// <summary>
        /// Called when moving to next page.
        /// </summary>
        /// <param name="callback">The callback to be invoked on review completition.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without calling callback, so the wizard does not advance.
            if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
            {
                return;
            }

            // Input that fails its mask blocks the write. The user is warned, the host window is
            // brought back to the front, and Next is re-enabled so the entry can be corrected.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                                                            SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning,
                                                            SOLRELIOMessageBoxDefaultButton.Button1);
                if (Controller.ParentWindow != null)
                {
                    IntPtr hParent = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(hParent);
                }

                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Must be stored before DoMaTrim20NextOperation starts the write, because Trim20MA1's
            // response handler calls it to advance the wizard.
            NextCallback = callback;

            // Disabling the method without disabling finsh button to prevent device response delays
            Wizard.SetButtonState(MethodPageButtonState.Finish);

            DoMaTrim20NextOperation();
        }

        /// <summary>
        /// Gathers the two inputs Trim20MA1 needs: the value from "mASetOutputTo2", and whether
        /// loop current is enabled. The loop state comes from the "LOOP_CURRENT" cache or, when
        /// nothing is cached, from the helper.
        /// </summary>
        private void DoMaTrim20NextOperation()
        {
            bool EnableLoopCurrentModeValue = false;
            float userOutputvalue = 0;

            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("Start20mAOutput1TrimPage :: DoMaTrim20NextOperation : Verification value is Null");
                return;
            }            

            DataItem userOutputobj = Controller.GetItem("mASetOutputTo2");
            // userOutputvalue stays 0 when the item or its value is null. When the text parses,
            // for example "20.15", userOutputvalue is 20.15 and the item is left as is. When
            // parsing fails, TryParse leaves 0, and this branch stores that 0 into the item.
            if (userOutputobj != null && userOutputobj.Value != null && !float.TryParse(userOutputobj.Value.ToString(), out userOutputvalue))
            {
                Controller.SetValue("mASetOutputTo2", userOutputvalue);
            }

            // Uses the value UpdateLoopCurrentStatus cached, which avoids asking the helper a
            // second time.
            object loopobject = WizardContainer.GetValue("LOOP_CURRENT");
            if (loopobject != null)
            {
                EnableLoopCurrentModeValue = Convert.ToBoolean(loopobject);
                Trim20MA1(userOutputvalue, EnableLoopCurrentModeValue);
            }
            else
            {
                // Nothing is cached yet, so the helper is asked here and the trim continues from
                // its callback.
                _TrimHelper.IsLoopCurrentEnabled(loopCurrentEnabled =>
                {
                    EnableLoopCurrentModeValue = Convert.ToBoolean(loopCurrentEnabled);
                    Trim20MA1(userOutputvalue, EnableLoopCurrentModeValue);
                });
            }
        }

        /// <summary>
        /// Writes measuredOutput to "TrimMAOPrimary_20mA" only when loop current is enabled.
        /// Success advances through NextCallback. Any other response resets the field to 20 and
        /// re-enables Next.
        /// </summary>
        private void Trim20MA1(float measuredOutput, bool EnableLoopCurrentModeValue)
        {
            // With loop current disabled nothing is written. The user is told, the host window is
            // refocused and Next is re-enabled.
            if (!EnableLoopCurrentModeValue)
            {
                Controller.Device.ShowUserDialog("LoopCurrentDisabled", "res_mAOutput1Trim",
                SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);

                if (Controller.ParentWindow != null)
                {
                    IntPtr hParent = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(hParent);
                }

                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            _Log.Debug("Start_20_MaTrim : TrimMAOPrimary_20mA WILL be written with value " + measuredOutput.ToString());

            // The write carries a one-item collection holding only the trim value.
            SOLRELIO.Data.ItemValueCollection WriteItems = new SOLRELIO.Data.ItemValueCollection();
            SOLRELIO.Data.ItemValue ivWriteItem = new SOLRELIO.Data.ItemValue() { Name = "TrimMAOPrimary_20mA", Value = measuredOutput };
            WriteItems.Add(ivWriteItem);
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = SOLRELIO.Common.OperationPriority.Normal }, WriteItems, writeTrimResponse =>
            {
                // Checked again inside the response handler. When the context is not set, the
                // handler only logs and returns.
                if ((Controller == null) || (Controller.Device == null))
                {
                    _Log.Error("Start20mAOutput1TrimPage :: Trim20MA1 : Verification value is Null");
                    return;
                }

                // Success needs a good overall status and a non-null result collection. Only then
                // is the field's value committed, its hot flag cleared, and the stored callback
                // invoked to move on.
                if ((writeTrimResponse != null) &&
                    StatusCode.IsGood(writeTrimResponse.Status) &&
                    (writeTrimResponse.ResultCollection != null))
                {
                    _Log.Debug("Start_20_MaTrim : TrimMAOPrimary_20mA WRITE Successful for value " + measuredOutput.ToString());

                    DataItem userOutputobj = Controller.GetItem("mASetOutputTo2");
                    if (userOutputobj != null)
                    {
                        Controller.SetValue("mASetOutputTo2", userOutputobj.Value);
                        Controller.ClearHotItem("mASetOutputTo2");
                    }

                    NextCallback();
                    return;
                }
                else
                {
                    // The detailed dialog appears only when the device reports an error for this
                    // specific item. Other failures, including a null response, skip the dialog
                    // but still reach the reset below.
                    if ((writeTrimResponse != null) &&
                        StatusCode.IsError(writeTrimResponse.Status) &&
                        (writeTrimResponse.ResultCollection != null) &&
                        (writeTrimResponse.ResultCollection.Contains("TrimMAOPrimary_20mA")))
                    {
                        SOLRELIO.Data.ItemResult rejectedResponse = writeTrimResponse.ResultCollection["TrimMAOPrimary_20mA"];
                        if ((rejectedResponse != null) && StatusCode.IsError(rejectedResponse.StatusCode))
                        {
                            string paramName = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                            // Joins localized resource strings, using the item's status message as
                            // a resource key. The result is already translated, hence
                            // localizedString: true on the dialog call.
                            string dialogMessage = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n"
                                                    + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + paramName + " \n"
                                                    + Controller.Device.ResourceProvider.GetString("res_Response") + " : "
                                                    + Controller.Device.ResourceProvider.GetString(rejectedResponse.StatusCode.Message);

                            Controller.Device.ShowUserDialog(dialogMessage, "res_ApplicationTitle",
                                SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, localizedString: true);

                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hParent = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(hParent);
                            }
                        }
                    }

                    // Every non-success path ends here: the field returns to 20 and Next is
                    // re-enabled so the user can try again.
                    Controller.SetValue("mASetOutputTo2", 20d);
                    Controller.ClearHotItem("mASetOutputTo2");

                    Wizard.SetButtonState(MethodPageButtonState.Next);
                }
            });
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            // Passes 0, which the debug line describes as unfixing the value.
            _TrimHelper.FixUnFixPrimaryMA(0, (fix4Result) => { _Log.Debug("UnFixing the Value to 0" + fix4Result.ToString()); });
        }

        /// <summary>
        /// Called when moving to previous page.
        /// </summary>
        public override void Leave()
        {
            base.Leave();

            // Going back turns on all buttons, replacing the None or Finish state this page set.
            Wizard.SetButtonState(MethodPageButtonState.All);
        }

        /// <summary>
        /// Asks the helper only when "LOOP_CURRENT" is absent from the wizard container, and stores
        /// the answer there for DoMaTrim20NextOperation.
        /// </summary>
        private void UpdateLoopCurrentStatus()
        {
            object loop = WizardContainer.GetValue("LOOP_CURRENT");
            if (loop == null)
            {
                _TrimHelper.IsLoopCurrentEnabled(result =>
                {
                    WizardContainer.SetValue("LOOP_CURRENT", result);
                    _Log.Debug("UpdateLoopCurrentStatus : Value = " + result.ToString());
                });
            }
            else
            {
                bool bLoopCurrent = Convert.ToBoolean(loop);
            }
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancellation waits for the unfix-to-0 call to report back. Only then does it run the
            // base cancel, switch the method path to "CancelFlow" and invoke callback. If Wizard
            // is null at that point, callback is not invoked.
            _TrimHelper.FixUnFixPrimaryMA(0, (fixResult) =>
            {
                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }
    }
}
