/*
 * Drives the trim of a tertiary analog output in a wizard: a 4 mA trim page, a 20 mA trim page, a
 * page that follows each of them, and a completion page. Each trim page calls
 * AOFixUnfixHelper.FixAnalogOutput on Enter with its nominal current, 4.0 or 20.0. On Next it
 * writes the value entered in its mASetOutputTo item to TertiaryMAOFixedValue, and if that write
 * is good, it writes true to the matching TrimMAOTertiary item. The stored Next callback runs only
 * when VerifyResponse accepts that second write. A rejected write shows the device's error,
 * restores the nominal value and disables Next. Cancel, widget closing and the completion page
 * pass 0.0 to FixAnalogOutput, and cancel then replaces the current path with CancelFlow.
 */
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// 4 mA trim page. ReEnter, WidgetClosing and OnCancel use _TrimHelper without creating it, so
    /// Enter must have run first.
    /// </summary>
    class Start4mAOutput3TrimPage : MethodPage
    {
        #region Variables
        /// <summary>
        /// Created in Enter and reused by the later overrides of this page.
        /// </summary>
        AOFixUnfixHelper _TrimHelper;
        #endregion

        #region Public Properties

        /// <summary>
        /// Keeps the wizard's Next callback across the two asynchronous writes; it is invoked only
        /// from the innermost write delegate.
        /// </summary>
        private LoadNextCallback NextCallback { get; set; }

        #endregion

        #region Constructor

        public Start4mAOutput3TrimPage(Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region Base Method Overrides

        public override void Enter()
        {
            base.Enter();

            // Next starts enabled so the user can accept the seeded 4.0 directly.
            Wizard.SetButtonState(MethodPageButtonState.Next_Enabled);

            _TrimHelper = new AOFixUnfixHelper(Controller, _Log);
            // The fix result is ignored, so Enter does not wait for the device before the page is
            // usable.
            _TrimHelper.FixAnalogOutput(4.0, delegate(Boolean callback)
            {
            });
            // Seeds the entry with 4.0, the same value VerifyResponse restores after a rejection.
            Controller.SetValue("mASetOutputTo1", 4.0);
        }

        public override void ReEnter()
        {
            base.ReEnter();

            Wizard.SetButtonState(MethodPageButtonState.Next_Disabled);
            // Coming back to the page fixes the output at 4.0 again, and Next starts disabled
            // here, unlike in Enter.
            _TrimHelper.FixAnalogOutput(4.0, delegate(Boolean callback)
            {
            });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            //If device status is invalid.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                // Returns without the callback and without touching the button state.
                return;
            }

            // Entries that fail their input mask block the trim: a warning is shown, the window is
            // brought forward, Next is disabled and nothing is written.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.DefaultButton3, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr handle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next_Disabled);
                return;
            }

            // The callback is saved for the async chain, and the button shows loading until that
            // chain ends.
            NextCallback = callback;
            Wizard.SetButtonState(MethodPageButtonState.Next_PageLoading);
            Trim4OperationsSection1(); // Call the first operation
        }

        /// <summary>
        /// Performs Fixed current output operation.
        /// </summary>
        void Trim4OperationsSection1()
        {
            // Reading the user defined value to set the Ma output fixed value.
            float measuredOutput = 0.0f;

            // Runs two device writes in strict order: first the fixed output value, then the trim
            // command. Only a successful second write advances the wizard; every failure path
            // leaves the stored callback unused.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Start4mAOutput3TrimPage :: DoMa3Trim4NextOperation : Verification value is Null");
                return;
            }

            // A value that parses, for example "4.02", gives 4.02f for the write; a missing item
            // or a null value leaves measuredOutput at 0.0f.
            SOLRELIO.Data.DataItem dataItem = Controller.GetItem("mASetOutputTo1");
            if (dataItem != null)
            {
                if (dataItem != null && dataItem.Value != null && !float.TryParse(dataItem.Value.ToString(), out measuredOutput))
                {
                    Controller.SetValue("mASetOutputTo1", measuredOutput);
                }
            }

            _Log.Debug("Start_4_Ma3Trim : Writing Start_4_Ma3Trim is written with value " + measuredOutput);

            // The fixed-value write carries one item at normal priority.
            SOLRELIO.Data.ItemValueCollection itemValueCollection = new SOLRELIO.Data.ItemValueCollection();

            SOLRELIO.Data.ItemValue itemValue = new SOLRELIO.Data.ItemValue();
            itemValue.Name = "TertiaryMAOFixedValue";
            itemValue.Value = measuredOutput;

            itemValueCollection.Add(itemValue);

            Controller.AsyncIO.WriteAsync(
            new SOLRELIO.Common.OperationContext()
            {
                Priority = SOLRELIO.Common.OperationPriority.Normal,
            },
                itemValueCollection,
            delegate(SOLRELIO.Client.WriteResponse writeTrimResponse)
            {
                // On a null controller, device or response, this branch only logs, so the button
                // stays in the loading state and the wizard does not advance.
                if (Controller == null || Controller.Device == null || writeTrimResponse == null || writeTrimResponse.ResultCollection == null)
                {
                    _Log.Error("Start4mAOutput3TrimPage :: DoMa3Trim4NextOperation : writeTrimResponse value is Null");
                    return;
                }

                // A good status moves on to the trim command; any other status goes to
                // VerifyResponse for the error dialog instead.
                if (SOLRELIO.Common.StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                {
                    _Log.Debug("Start_4_Ma3Trim : TertiaryMAOFixedValue is written with value " + measuredOutput);

                    // The entry is stored back to the controller and its hot-item state is
                    // cleared.
                    SOLRELIO.Data.DataItem outputItem = Controller.GetItem("mASetOutputTo1");
                    if (outputItem != null)
                    {
                        Controller.SetValue("mASetOutputTo1", outputItem.Value);
                        Controller.ClearHotItem("mASetOutputTo1");
                    }

                    // The trim command is sent only after the fixed value has been accepted, and
                    // is written as true.
                    SOLRELIO.Data.ItemValueCollection itemValueCollection1 = new SOLRELIO.Data.ItemValueCollection();

                    SOLRELIO.Data.ItemValue trimItemValue = new SOLRELIO.Data.ItemValue();
                    trimItemValue.Name = "TrimMAOTertiary_4mA";
                    trimItemValue.Value = true;

                    itemValueCollection1.Add(trimItemValue);

                    Controller.AsyncIO.WriteAsync(
                    new SOLRELIO.Common.OperationContext()
                    {
                        Priority = SOLRELIO.Common.OperationPriority.Normal,
                    },
                        itemValueCollection1,
                    delegate(SOLRELIO.Client.WriteResponse writeTrimcoilResponse)
                    {
                        if (Controller == null || Controller.Device == null || writeTrimcoilResponse == null || writeTrimcoilResponse.ResultCollection == null)
                        {
                            _Log.Error("Start4mAOutput3TrimPage :: DoMa3Trim4NextOperation : writeTrimResponse value is Null");
                            return;
                        }

                        // When accepted, the entry is stored and cleared once more and the wizard
                        // advances. When rejected, VerifyResponse has already reset the entry to
                        // 4.0 and disabled Next.
                        if (VerifyResponse(writeTrimcoilResponse, "TrimMAOTertiary_4mA"))
                        {
                            SOLRELIO.Data.DataItem dataItem1 = Controller.GetItem("mASetOutputTo1");
                            if (dataItem1 != null)
                            {
                                Controller.SetValue("mASetOutputTo1", dataItem1.Value);
                                Controller.ClearHotItem("mASetOutputTo1");
                            }
                            NextCallback();
                        }
                    });
                }
                else
                {
                    // The return value is not used, and this branch never calls NextCallback.
                    VerifyResponse(writeTrimResponse, "TertiaryMAOFixedValue");
                }
            });
        }

        /// <summary>
        /// Returns false only when the overall status is an error and registerName appears in the
        /// results; every other response returns true. The dialog appears only when that item's own
        /// status is also an error, but the reset and the disabled Next apply in both error cases.
        /// </summary>
        private bool VerifyResponse(WriteResponse writeTrimResponse, String registerName)
        {
            if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status) &&
                writeTrimResponse.ResultCollection.Contains(registerName))
            {
                SOLRELIO.Data.ItemResult device = writeTrimResponse.ResultCollection[registerName] as SOLRELIO.Data.ItemResult;
                if (device != null && StatusCode.IsError(device.StatusCode))
                {
                    string parameter = Controller.Device.GetLabelForItem(device.Name);
                    // The message joins resource strings for the rejection text, the parameter
                    // label and the response text. The response text is looked up with the item's
                    // status message as the resource key.
                    string trimError = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + Controller.Device.ResourceProvider.GetString("res_Parameter")
                        + " : " + parameter + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(device.StatusCode.Message);
                    Controller.Device.ShowUserDialog(trimError, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.DefaultButton3, true);
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr handle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow); // get the handle of popup window
                        DTM.DTMPopupWindow.SetForegroundWindow(handle); // Bring window to the foreground
                    }
                }

                //Replace User value
                Controller.SetValue("mASetOutputTo1", 4.0); // reset to actual value
                // With the entry back at 4.0 and its hot state cleared, Next is disabled, so the
                // user has to act on the page before the trim is retried.
                Controller.ClearHotItem("mASetOutputTo1");
                Wizard.SetButtonState(MethodPageButtonState.Next_Disabled);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This cll back will be called on widows closing
        /// </summary>
        public override void WidgetClosing()
        {
            // Passes 0.0 and ignores the result, so closing does not wait for the device.
            _TrimHelper.FixAnalogOutput(0.0, delegate(Boolean fixResult)
            {
                // fix unfix callback
            });
            _Log.Debug("Start4mAOutput3TrimPage WidgetClosing ");
        }

        /// <summary>
        /// Clean up on leaving the page.
        /// </summary>
        public override void Leave()
        {
            base.Leave();
            // Next_Timeout is set when leaving, so the next page does not inherit the loading or
            // disabled state.
            Wizard.SetButtonState(MethodPageButtonState.Next_Timeout);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The wizard is rerouted only inside the fix callback, after the 0.0 request
            // completes. IsMethodAborted is cleared, and the current path is replaced by
            // CancelFlow.
            _TrimHelper.FixAnalogOutput(0.0, delegate(Boolean fixResult)
            {
                _Log.Debug("UnFixing the Value to 0");
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("CancelFlow");
                callback();
            });
        }
        #endregion
    }

    /// <summary>
    /// Page that follows the 4 mA trim. It has no helper field, so each close or cancel builds its
    /// own helper and passes 0.0.
    /// </summary>
    class Start4mAOutput3ActualPage : MethodPage
    {
        public Start4mAOutput3ActualPage(Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();

            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean fix4Result)
            {
                // fix unfix callback
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean fix4Result)
            {
                _Log.Debug("UnFixing the Value to 0");
                // When Wizard is null, the cancel callback is never called.
                if (Wizard != null)
                {
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// 20 mA counterpart of the 4 mA trim page, using mASetOutputTo2, 20.0 and
    /// TrimMAOTertiary_20mA. The fixed value is written to the same TertiaryMAOFixedValue item.
    /// </summary>
    class Start20mAOutput3TrimPage : MethodPage
    {
        #region Variables
        /// <summary>
        /// Set in Enter; ReEnter, WidgetClosing and OnCancel depend on it.
        /// </summary>
        AOFixUnfixHelper _TrimHelper;
        #endregion

        /// <summary>
        /// Holds the Next callback until the second write is verified.
        /// </summary>
        private LoadNextCallback NextCallback { get; set; }

        #region Constructor
        public Start20mAOutput3TrimPage(Logger logger)
         : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Base Method Overrides
        public override void Enter()
        {
            base.Enter();

            // The entry is seeded with 20.0 before Next is enabled; VerifyResponse restores the
            // same 20.0 after a rejection.
            Controller.SetValue("mASetOutputTo2", 20.0);
            Wizard.SetButtonState(MethodPageButtonState.Next_Enabled);
            _TrimHelper = new AOFixUnfixHelper(Controller, _Log);
            _TrimHelper.FixAnalogOutput(20.0, delegate(Boolean fixresult)
            {
            });
        }

        public override void ReEnter()
        {
            base.ReEnter();

            // Unlike the 4 mA page, ReEnter leaves Next enabled.
            _TrimHelper.FixAnalogOutput(20.0, delegate(Boolean fixresult)
            {
            });
            Wizard.SetButtonState(MethodPageButtonState.Next_Enabled);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            //If device status is invalid.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                // No callback and no state change when the device context is missing.
                return;
            }

            // Same input-mask gate as the 4 mA page: warn, bring the window forward and disable
            // Next without writing.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.DefaultButton3, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr handle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next_Disabled);
                return;
            }

            // The callback is saved before the chain starts, so the innermost delegate can advance
            // the wizard.
            NextCallback = callback;
            Wizard.SetButtonState(MethodPageButtonState.Next_PageLoading);
            Trim20OperationsSection2(); // Call the first operation
        }

        /// <summary>
        /// Performs Fixed current output operation.
        /// </summary>
        void Trim20OperationsSection2()
        {
            // Reading the user defined value to set the Ma output fixed value.
            float measuredOutput = 0.0f;

            // Same two-step chain as the 4 mA page: fixed value first, then the 20 mA trim
            // command.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Start20mAOutput3TrimPage :: DoMa3Trim20NextOperation : Verification value is Null");
                return;
            }

            // For example, "19.98" gives 19.98f for the write; a missing item or a null value
            // writes 0.0f.
            SOLRELIO.Data.DataItem dataItem = Controller.GetItem("mASetOutputTo2");
            if (dataItem != null)
            {
                if (dataItem != null && dataItem.Value != null && !float.TryParse(dataItem.Value.ToString(), out measuredOutput))
                {
                    Controller.SetValue("mASetOutputTo2", measuredOutput);
                }
            }

            _Log.Debug("Start_4_Ma3Trim : Writing Start_20_Ma3Trim is written with value " + measuredOutput);

            SOLRELIO.Data.ItemValueCollection itemValueCollection = new SOLRELIO.Data.ItemValueCollection();

            SOLRELIO.Data.ItemValue itemValue = new SOLRELIO.Data.ItemValue();
            itemValue.Name = "TertiaryMAOFixedValue";
            itemValue.Value = measuredOutput;

            itemValueCollection.Add(itemValue);

            Controller.AsyncIO.WriteAsync(
            new SOLRELIO.Common.OperationContext()
            {
                Priority = SOLRELIO.Common.OperationPriority.Normal,
            },
                itemValueCollection,
            delegate(SOLRELIO.Client.WriteResponse writeTrimResponse)
            {
                // Logs only; the button remains in the loading state.
                if (Controller == null || Controller.Device == null || writeTrimResponse == null || writeTrimResponse.ResultCollection == null)
                {
                    _Log.Error("Start20mAOutput3TrimPage :: DoMa3Trim20NextOperation : writeTrimResponse value is Null");
                    return;
                }

                // Only a good status reaches the trim command; otherwise the error path runs
                // through VerifyResponse.
                if (SOLRELIO.Common.StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                {
                    _Log.Debug("Start_20_Ma3Trim : TertiaryMAOFixedValue is written with value " + measuredOutput);

                    SOLRELIO.Data.DataItem outputItem = Controller.GetItem("mASetOutputTo2");
                    if (outputItem != null)
                    {
                        Controller.SetValue("mASetOutputTo2", outputItem.Value);
                        Controller.ClearHotItem("mASetOutputTo2");
                    }

                    SOLRELIO.Data.ItemValueCollection itemValueCollection1 = new SOLRELIO.Data.ItemValueCollection();

                    SOLRELIO.Data.ItemValue trimItemValue = new SOLRELIO.Data.ItemValue();
                    trimItemValue.Name = "TrimMAOTertiary_20mA";
                    trimItemValue.Value = true;

                    itemValueCollection1.Add(trimItemValue);

                    // Issued from inside the first write's delegate, so the trim command never
                    // overtakes the fixed value.
                    Controller.AsyncIO.WriteAsync(
                    new SOLRELIO.Common.OperationContext()
                    {
                        Priority = SOLRELIO.Common.OperationPriority.Normal,
                    },
                        itemValueCollection1,
                    delegate(SOLRELIO.Client.WriteResponse writeTrimcoilResponse)
                    {
                        if (Controller == null || Controller.Device == null || writeTrimcoilResponse == null || writeTrimcoilResponse.ResultCollection == null)
                        {
                            _Log.Error("Start20mAOutput3TrimPage :: DoMa3Trim20NextOperation : writeTrimResponse value is Null");
                            return;
                        }

                        // When this returns false, the entry is back at 20.0 and Next is disabled;
                        // NextCallback is skipped.
                        if (VerifyResponse(writeTrimcoilResponse, "TrimMAOTertiary_20mA"))
                        {
                            SOLRELIO.Data.DataItem dataItem1 = Controller.GetItem("mASetOutputTo2");
                            if (dataItem1 != null)
                            {
                                Controller.SetValue("mASetOutputTo2", dataItem1.Value);
                                Controller.ClearHotItem("mASetOutputTo2");
                            }
                            NextCallback();
                        }
                    });
                }
                else
                {
                    // The result is not used; the wizard stays on the page.
                    VerifyResponse(writeTrimResponse, "TertiaryMAOFixedValue");
                }
            });
        }

        /// <summary>
        /// Same rule as the 4 mA version: false only for an error status with registerName in the
        /// results, but the reset value is 20.0 and the item is mASetOutputTo2.
        /// </summary>
        private bool VerifyResponse(WriteResponse writeTrimResponse, String registerName)
        {
            if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status) &&
                writeTrimResponse.ResultCollection.Contains(registerName))
            {
                SOLRELIO.Data.ItemResult device = writeTrimResponse.ResultCollection[registerName] as SOLRELIO.Data.ItemResult;
                if (device != null && StatusCode.IsError(device.StatusCode))
                {
                    string parameter = Controller.Device.GetLabelForItem(device.Name);
                    string trimError = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + Controller.Device.ResourceProvider.GetString("res_Parameter")
                        + " : " + parameter + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(device.StatusCode.Message);
                    Controller.Device.ShowUserDialog(trimError, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.DefaultButton3, true);
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr handle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow); // get the handle of popup window
                        DTM.DTMPopupWindow.SetForegroundWindow(handle); // Bring window to the foreground
                    }
                }

                //Replace User value
                Controller.SetValue("mASetOutputTo2", 20.0);
                // Clearing the hot state after the reset keeps the restored 20.0 from counting as
                // a user edit.
                Controller.ClearHotItem("mASetOutputTo2");
                Wizard.SetButtonState(MethodPageButtonState.Next_Disabled);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This cll back will be called on widows closing
        /// </summary>
        public override void WidgetClosing()
        {
            _Log.Debug("Start20mAOutput3TrimPage WidgetClosing ");
            // Passes 0.0 with the result ignored; unlike the 4 mA page, the debug line is logged
            // before the request.
            _TrimHelper.FixAnalogOutput(0.0, delegate(Boolean fix4Result)
            {
                // fix unfix callback
            });
        }
        /// <summary>
        /// Clean up on leaving the page.
        /// </summary>
        public override void Leave()
        {
            base.Leave();
            Wizard.SetButtonState(MethodPageButtonState.Next_Timeout);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Rerouting to CancelFlow waits for the fix callback and is skipped entirely when
            // Wizard is null.
            _TrimHelper.FixAnalogOutput(0.0, delegate(Boolean fix4Result)
            {
                if (Wizard != null)
                {
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }
        #endregion
    }

    /// <summary>
    /// Page that follows the 20 mA trim; it creates a fresh helper for each close or cancel and
    /// passes 0.0.
    /// </summary>
    class Start20mAOutput3ActualPage : MethodPage
    {
        public Start20mAOutput3ActualPage(Logger logger)
         : base(logger)
        {
            _Log = logger;
        }


        public override void WidgetClosing()
        {
            base.WidgetClosing();

            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean result)
            {
                // fix unfix callback
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean result)
            {
                // The cancel callback runs only while Wizard is still set.
                if (Wizard != null)
                {
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });

        }
    }
    /// <summary>
    /// Final page of the trim; it passes 0.0 to FixAnalogOutput as soon as it is entered, and again
    /// on close or cancel.
    /// </summary>
    class Trim3MethodCompletePage : MethodPage
    {
        public Trim3MethodCompletePage(Logger logger)
         : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            // The result is ignored, so entering the page does not wait for the device.
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean result)
            {
                // fix unfix callback
            });
        }

        /// <summary>
        /// This cll back will be called on widows closing
        /// </summary>
        public override void WidgetClosing()
        {
            base.WidgetClosing();

            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean result)
            {
                // fix unfix callback
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            AOFixUnfixHelper trimHelper = new AOFixUnfixHelper(Controller, _Log);
            // As on the other pages, the reroute to CancelFlow happens only after the 0.0 request
            // reports back.
            trimHelper.FixAnalogOutput(0.0, delegate(Boolean result)
            {
                if (Wizard != null)
                {
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }
    }
}
