/*
 * Drives the first page of the 4 mA trim for primary analog output 1 in a method wizard. On entry
 * it asks TrimHelper to fix the primary output at 4.0, caches whether loop current is enabled
 * under LOOP_CURRENT in the wizard container, and seeds the mASetOutputTo1 entry with 4.0. Next
 * reads the measured value the user typed and, if loop current is enabled, writes it to
 * TrimMAOPrimary_4mA. The stored NextCallback advances the wizard only after a good write. Cancel
 * and widget closing call FixUnFixPrimaryMA with 0, and cancel then routes the wizard to the
 * CancelFlow path.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    class Start4mAOutput1TrimPage : MethodPage
    {
        /// <summary>
        /// Created in Enter; ReEnter, OnCancel and WidgetClosing use it without a null check, so
        /// Enter must run before them.
        /// </summary>
        TrimHelper _TrimHelper;
        /// <summary>
        /// Holds the wizard's continuation from OnNext until the asynchronous trim write succeeds;
        /// it is invoked only from TrimMA1.
        /// </summary>
        LoadNextCallback NextCallback { get; set; }

        public Start4mAOutput1TrimPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Initial value loaded when the wizard is loaded
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Next stays disabled on entry; Leave sets it back to enabled.
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
            _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnFixPrimaryMA(4.0f, fixResult =>
            {
                _Log.Debug("Start4mAOutput1TrimPage FixUnFixPrimaryMA 4 : " + fixResult.ToString());
            });

            // Started right after the fix request without waiting for its callback, so the two run
            // as separate asynchronous calls.
            UpdateLoopCurrentStatus();

            // The measured-value entry starts at 4.0, the same value the output is fixed to above.
            Controller.SetValue("mASetOutputTo1", 4.0);
        }

        /// <summary>
        /// Load when the page is reentered.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            // On re-entry the buttons return to their default state instead of Next disabled, and
            // the output is fixed at 4.0 again.
            Wizard.SetButtonState(MethodPageButtonState.DefaultState);
            _TrimHelper.FixUnFixPrimaryMA(4.0f, fixResult =>
            {
                _Log.Debug("Start4mAOutput1TrimPage FixUnFixPrimaryMA 4 : " + fixResult.ToString());
            });

            UpdateLoopCurrentStatus();
        }

        /// <summary>
        /// Load when the next button is clicked.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;

            // Entries that fail their input mask stop the step here: a dialog is shown, the
            // buttons are restored, and callback is neither stored nor called.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr popupWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(popupWindow);
                }
                Wizard.SetButtonState(MethodPageButtonState.DefaultState);
                return;
            }

            // The callback is kept in a property because it is invoked later, from the write
            // completion in TrimMA1.
            NextCallback = callback;
            // Next shows busy until TrimMA1 either calls NextCallback or restores the default
            // button state.
            Wizard.SetButtonState(MethodPageButtonState.NextBusy);
            DoMaTrim4NextOperation();
        }

        private void DoMaTrim4NextOperation()
        {
            bool EnableLoopCurrentModeValue = false;
            float measuredOutput = 0.0f;
            DataItem item = Controller.GetItem("mASetOutputTo1");
            if (item != null && item.Value != null)
            {
                // If the text does not parse, TryParse leaves measuredOutput at 0, and that 0 is
                // written back to the entry and then used for the trim; a parsed value is kept as
                // typed.
                if (!float.TryParse(item.Value.ToString(), out measuredOutput))
                {
                    Controller.SetValue("mASetOutputTo1", measuredOutput);
                }
            }

            // The cached LOOP_CURRENT value is used when present; otherwise the state is read from
            // the device and TrimMA1 runs inside that callback.
            object val = WizardContainer.GetValue("LOOP_CURRENT");
           if (val != null)
           {
               EnableLoopCurrentModeValue = Convert.ToBoolean(val);

               TrimMA1(measuredOutput, EnableLoopCurrentModeValue);
           }
           else
           {
               _TrimHelper.IsLoopCurrentEnabled(loopCurrentEnabled =>
               {
                   EnableLoopCurrentModeValue = Convert.ToBoolean(loopCurrentEnabled);


                   TrimMA1(measuredOutput, EnableLoopCurrentModeValue);

               });
           }
        }

        private void TrimMA1(float measuredOutput, bool EnableLoopCurrentModeValue)
        {
            // TrimMAOPrimary_4mA
            if (Controller == null || Controller.Device == null) 
            {
                _Log.Error("Start4mAOutput1TrimPage :: TrimMA1 : Verification value is Null");
                return;
            }

            // With loop current disabled no trim is written: an information dialog appears, the
            // buttons return to default and NextCallback is not called, so the wizard stays on
            // this page.
            if (!EnableLoopCurrentModeValue)
            {
                Controller.Device.ShowUserDialog("LoopCurrentDisabled", "res_mAOutput1Trim", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr popupWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(popupWindow);
                }

                Wizard.SetButtonState(MethodPageButtonState.DefaultState);
            }
            else
            {
                _Log.Debug("Start_4_MaTrim : TrimMAOPrimary_4mA WILL be written with value " + measuredOutput.ToString());
                ItemValueCollection writeItemCollection = new ItemValueCollection();
                // The typed measured value goes to TrimMAOPrimary_4mA as a float, so an entry of
                // 4.02 writes 4.02.
                ItemValue measuredOutputItem = new ItemValue()
                {
                    Name = "TrimMAOPrimary_4mA",
                    Value = measuredOutput
                };
                writeItemCollection.Add(measuredOutputItem);

                OperationContext optionsContext = new OperationContext();
                optionsContext.Priority = 0;
                Controller.AsyncIO.WriteAsync(optionsContext, writeItemCollection, delegate(WriteResponse writeTrimResponse)
                {
                    if (Controller == null || Controller.Device == null) 
                    {
                        _Log.Error("Start4mAOutput1TrimPage :: TrimMA1 : Verification value is Null");
                        return;
                    }

                    // Success needs a good status and a result collection. The entry is then set
                    // to its own current value and its hot item cleared before the wizard moves
                    // on.
                    if (StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                    {
                        _Log.Debug("Start_4_MaTrim : TrimMAOPrimary_4mA WRITE Successful for value " + measuredOutput.ToString());
                        DataItem mA4 = Controller.GetItem("mASetOutputTo1");
                        if (mA4 != null)
                        {
                            Controller.SetValue("mASetOutputTo1", mA4.Value);
                            Controller.ClearHotItem("mASetOutputTo1");
                        }
                        NextCallback();
                    }
                    else //Error: Parameter Rejected
                    {
                        // Only an error status whose results contain the trim item resets the
                        // page, and the dialog also needs that item's own status to be an error.
                        if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null && writeTrimResponse.ResultCollection.Contains("TrimMAOPrimary_4mA"))
                        {
                            ItemResult result = writeTrimResponse.ResultCollection["TrimMAOPrimary_4mA"];
                            if (result != null && StatusCode.IsError(result.StatusCode))//check the status code
                            {
                                string parameter = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                                string errMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n"
                                        + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + parameter
                                         + " \n" + Controller.Device.ResourceProvider.GetString("res_Response")
                                          + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                                Controller.Device.ShowUserDialog(errMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                                if (Controller.ParentWindow != null) 
                                {
                                    IntPtr popupWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTM.DTMPopupWindow.SetForegroundWindow(popupWindow);
                                }
                            }

                            // After a rejection the entry goes back to 4.0 and its hot item is
                            // cleared, so the user starts again from the fixed value.
                            Controller.SetValue("mASetOutputTo1", 4.0);
                            Controller.ClearHotItem("mASetOutputTo1");

                            // Restoring the default buttons lets the user press Next again after
                            // the busy state.
                            Wizard.SetButtonState(MethodPageButtonState.DefaultState);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Load when the Widget is closing.
        /// </summary>
        public override void WidgetClosing()
        {
            base.WidgetClosing();
            // Passes 0 where Enter and ReEnter pass 4.0; the result is only logged.
            _TrimHelper.FixUnFixPrimaryMA(0, fix4Result =>
            {
                _Log.Debug("UnFixing the Value to 0" + fix4Result.ToString());
            });
        }

        /// <summary>
        /// Sets Loop Current Status from Wizard Container or Reads  from device
        /// </summary>
        private void UpdateLoopCurrentStatus()
        {
            // Reads the device only when nothing is cached, and stores the result so
            // DoMaTrim4NextOperation can use it without another read.
            object val = WizardContainer.GetValue("LOOP_CURRENT");
            if (val == null)
            {
                _TrimHelper.IsLoopCurrentEnabled(result =>
                {
                    WizardContainer.SetValue("LOOP_CURRENT", result);
                    _Log.Debug("UpdateLoopCurrentStatus : Value = " + result.ToString());
                });
            }
            else
            {
                bool loopCurrentVal = Convert.ToBoolean(val);
            }
        }

        /// <summary>
        /// Load when the Cancel button is clicked; it may ask for confirmation and the page can still be rejected
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            //UnFix PrimaryMA Output when cancel button is clicked.
            _TrimHelper.FixUnFixPrimaryMA(0, fixResult =>
            {
                // The cancel steps run only after FixUnFixPrimaryMA reports back, and only while
                // Wizard is set; otherwise callback is never called.
                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    //To Skip the Trim 20 Step when cancel is pressed on the first Trim page we are making is as flag = false.
                    Wizard.IsMethodAborted = false;
                    // The current path is replaced by CancelFlow before callback() lets the wizard
                    // continue.
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }

        /// <summary>
        /// Load when the page is unloaded. 
        /// </summary>
        public override void Leave()
        {
            base.Leave();
            // Leaving re-enables Next, undoing the disabled state set in Enter.
            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
        }
    }
}
