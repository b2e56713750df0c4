/*
 * Drives the pages of a wizard that trims a tertiary milliamp output at 4 mA and 20 mA. Each trim
 * page's Enter loads its setpoint item (mASetOutputTo1 or mASetOutputTo2) with 4 or 20 and passes
 * the same number to a TrimHelper. Its OnNext checks for invalid hot items, disables the buttons,
 * then writes the setpoint's value to TrimMAOTertiary_4mA or TrimMAOTertiary_20mA through the
 * controller's asynchronous IO. Only a good write response invokes the stored next callback; a
 * rejected write shows the device's error text and resets the setpoint. All five pages pass 0 to
 * FixUnfixTertiaryMA when the widget closes or the user cancels, and a cancel switches the wizard
 * to the "CancelFlow" path only inside that call's callback.
 */
using System;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Trim page for the 4 mA point; it keeps the helper created in Enter so later calls reuse it,
    /// and it holds the wizard's next callback across the asynchronous write.
    /// </summary>
    class Start4mAOutput3TrimPage : MethodPage
    {
        /// <summary>
        /// Null until Enter runs; ReEnter, WidgetClosing and OnCancel dereference it, so they
        /// depend on Enter having run first on this instance.
        /// </summary>
        TrimHelper _TrimHelper;
        /// <summary>
        /// Set by OnNext and invoked from the write-response delegate, because the response arrives
        /// after OnNext has returned.
        /// </summary>
        private LoadNextCallback NextCallback { get; set; }
        public Start4mAOutput3TrimPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Enables every button, creates the helper, passes 4 to it, and seeds mASetOutputTo1 with
        /// 4.0 so the value later written starts at the trim point until the user changes it.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.EnabledAll);
            _TrimHelper = new TrimHelper(Controller, _Log);
            // The empty callback means Enter neither waits for nor checks the outcome.
            _TrimHelper.FixUnfixTertiaryMA(4f, (bool fixResult) => { return; });
            Controller.SetValue("mASetOutputTo1", 4.0);
        }

        /// <summary>
        /// Reuses the helper from Enter and leaves mASetOutputTo1 holding whatever value it has;
        /// only Previous is enabled here.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            Wizard.SetButtonState(MethodPageButtonState.EnabledPrevious);
            _TrimHelper.FixUnfixTertiaryMA(4.0f, (bool fixResult) => { return; });
        }

        /// <summary>
        /// Returns without touching the buttons when the controller, its device or the wizard is
        /// missing. With invalid hot items it shows the input-mask message and enables only
        /// Previous. Otherwise it stores the callback, disables all buttons for the duration of the
        /// write and starts it.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }
            else if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    // Brings the parent window to the foreground through its native handle after
                    // the dialog call.
                    IntPtr winHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(winHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.EnabledPrevious);
                return;
            }
            // Must be assigned before the write starts, since the response delegate reads
            // NextCallback.
            NextCallback = callback;
            Wizard.SetButtonState(MethodPageButtonState.DisabledAll);
            DoMa3Trim4NextOperation();
        }

        /// <summary>
        /// Reads the value in mASetOutputTo1, writes it as TrimMAOTertiary_4mA with priority 0, and
        /// handles the result in a delegate.
        /// </summary>
        private void DoMa3Trim4NextOperation()
        {
            // Stays 0 when the item is missing or its value is null, so 0 is what gets written in
            // those cases.
            float MeasuredOutput = 0;
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Start4mAOutput3TrimPage :: DoMa3Trim4NextOperation : Verification value is Null");
                return;
            }
            DataItem MeasuredOutputItem = Controller.GetItem("mASetOutputTo1");
            // A value that parses is used unchanged; one that does not (for example "abc") makes
            // TryParse set MeasuredOutput to 0, and that 0 is stored back into mASetOutputTo1 and
            // then written.
            if (MeasuredOutputItem != null && MeasuredOutputItem.Value != null
                 && !float.TryParse(MeasuredOutputItem.Value.ToString(), out MeasuredOutput))
            {
                Controller.SetValue("mASetOutputTo1", MeasuredOutput);
            }
            _Log.Debug("Start_4_Ma3Trim : Writing Start_4_Ma3Trim is written with value " + MeasuredOutput.ToString());

            ItemValueCollection trimItemListCollection = new ItemValueCollection();
            ItemValue trimItem = new ItemValue() { Name = "TrimMAOTertiary_4mA", Value = MeasuredOutput };
            trimItemListCollection.Add(trimItem);

            // The delegate runs when the response arrives; with a null controller, device,
            // response or result collection it only logs, so all buttons stay disabled.
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, trimItemListCollection,
                delegate(WriteResponse writeTrimResponse)
                {
                    if (Controller == null || Controller.Device == null || writeTrimResponse == null || writeTrimResponse.ResultCollection == null)
                    {
                        _Log.Error("Start4mAOutput3TrimPage :: DoMa3Trim4NextOperation : writeTrimResponse value is Null");
                        return;
                    }
                    else if (StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                    {
                        _Log.Debug("Start_4_Ma3Trim : TrimMAOTertiary_4mA is written with value " + MeasuredOutput.ToString());
                        DataItem item = Controller.GetItem("mASetOutputTo1");
                        if (item != null)
                        {
                            Controller.SetValue("mASetOutputTo1", item.Value);
                            Controller.ClearHotItem("mASetOutputTo1");
                        }
                        NextCallback.Invoke();
                    }
                    else if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status) && writeTrimResponse.ResultCollection.Contains("TrimMAOTertiary_4mA"))
                    {
                        ItemResult result = writeTrimResponse.ResultCollection["TrimMAOTertiary_4mA"];
                        if (result != null && StatusCode.IsError(result.StatusCode))
                        {
                            // The message has three lines: the rejection text, the parameter named
                            // by res_MeasuredOutput, and the device response looked up as a
                            // resource keyed by the item's status message.
                            string measuredOut = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                            string resString = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + measuredOut + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                            Controller.Device.ShowUserDialog(resString, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr winHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTM.DTMPopupWindow.SetForegroundWindow(winHandle);
                            }
                        }
                        // Whether or not the item result itself was an error, the setpoint returns
                        // to 4.0, its hot mark is cleared and only Previous is enabled so the user
                        // can go back.
                        Controller.SetValue("mASetOutputTo1", 4.0);
                        Controller.ClearHotItem("mASetOutputTo1");
                        Wizard.SetButtonState(MethodPageButtonState.EnabledPrevious);
                    }
                });
        }

        /// <summary>
        /// Passes 0 to the helper created in Enter and ignores the result.
        /// </summary>
        public override void WidgetClosing()
        {
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) => { return; });
            _Log.Debug("Start4mAOutput3TrimPage WidgetClosing ");
        }

        /// <summary>
        /// Makes all buttons visible again when the page is left.
        /// </summary>
        public override void Leave()
        {
            base.Leave();
            Wizard.SetButtonState(MethodPageButtonState.VisibleAll);
        }

        /// <summary>
        /// The cancel steps run inside the helper callback, so base.OnCancel, the switch to the
        /// "CancelFlow" path and the wizard's callback happen only after FixUnfixTertiaryMA calls
        /// back; IsMethodAborted is set false before the path change.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) =>
            {
                _Log.Debug("UnFixing the Value to 0");
                base.OnCancel(callback);
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            });
        }
    }

    /// <summary>
    /// Page with no Enter or OnNext of its own; it only passes 0 to FixUnfixTertiaryMA on close or
    /// cancel, building a new helper each time because it keeps none.
    /// </summary>
    class Start4mAOutput3ActualPage : MethodPage
    {
        public Start4mAOutput3ActualPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) => { return; });

        }
        
        /// <summary>
        /// Same cancel sequence as the trim page, but skipped entirely when Wizard is null, in
        /// which case the given callback is never invoked.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) =>
            {
                _Log.Debug("UnFixing the Value to 0");
                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback.Invoke();
                }
            });
        }
    }

    /// <summary>
    /// 20 mA counterpart of the 4 mA trim page, using mASetOutputTo2, TrimMAOTertiary_20mA and a
    /// reset value of 20.0.
    /// </summary>
    class Start20mAOutput3TrimPage : MethodPage
    {
        TrimHelper _TrimHelper;
        private LoadNextCallback NextCallback { get; set; }
        public Start20mAOutput3TrimPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Seeds mASetOutputTo2 with 20.0 before creating the helper, then passes 20 to it with a
        /// callback that ignores the result.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Controller.SetValue("mASetOutputTo2", 20.0);
            Wizard.SetButtonState(MethodPageButtonState.EnabledAll);
            
            _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(20.0f, (bool fixresult) => { return; });
            
        }
        /// <summary>
        /// Passes 20 again to the helper from Enter and enables all buttons, where the 4 mA page
        /// enables only Previous.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            _TrimHelper.FixUnfixTertiaryMA(20.0f, (bool fixresult) => { return; });
          Wizard.SetButtonState(MethodPageButtonState.EnabledAll);
            
        }

        /// <summary>
        /// Same guard order as the 4 mA page: missing objects return silently, invalid hot items
        /// show the mask message and leave only Previous enabled.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }
            else if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr winHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(winHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.EnabledPrevious);
                return;
            }
            NextCallback = callback;
            Wizard.SetButtonState(MethodPageButtonState.DisabledAll);
            DoMa3Trim20NextOperation();
        }

        /// <summary>
        /// Same parse-and-write sequence as the 4 mA page: an unparsable value becomes 0 and is
        /// stored back, a good response advances, and an error response with a TrimMAOTertiary_20mA
        /// entry resets the setpoint to 20.0.
        /// </summary>
        private void DoMa3Trim20NextOperation()
        {
            float MeasuredOutput = 0;
            DataItem MeasuredOutputItem = Controller.GetItem("mASetOutputTo2");
            if (MeasuredOutputItem != null && MeasuredOutputItem.Value != null
                 && !float.TryParse(MeasuredOutputItem.Value.ToString(), out MeasuredOutput))
            {
                Controller.SetValue("mASetOutputTo2", MeasuredOutput);
            }
            _Log.Debug("MeasuredOutput :" + MeasuredOutput.ToString());
            ItemValueCollection trimItemListCollection = new ItemValueCollection();
            ItemValue trimItem = new ItemValue() { Name = "TrimMAOTertiary_20mA", Value = MeasuredOutput };
            trimItemListCollection.Add(trimItem);

            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, trimItemListCollection,
                delegate(WriteResponse writeTrimResponse)
                {
                    if (Controller == null || Controller.Device == null || writeTrimResponse == null || writeTrimResponse.ResultCollection == null)
                    {
                        _Log.Error("Start20mAOutput3TrimPage :: DoMa3Trim20NextOperation : writeTrimResponse value is Null");
                        return;
                    }
                    else if (StatusCode.IsGood(writeTrimResponse.Status) && writeTrimResponse.ResultCollection != null)
                    {
                        _Log.Debug("Start_20_MaTrim : TrimMAOTertiary_20mA is written with value " + MeasuredOutput.ToString());
                        DataItem item = Controller.GetItem("mASetOutputTo2");
                        if (item != null)
                        {
                            Controller.SetValue("mASetOutputTo2", item.Value);
                            Controller.ClearHotItem("mASetOutputTo2");
                        }
                        NextCallback.Invoke();
                    }
                    else if (writeTrimResponse != null && StatusCode.IsError(writeTrimResponse.Status) && writeTrimResponse.ResultCollection.Contains("TrimMAOTertiary_20mA"))
                    {
                        ItemResult result = writeTrimResponse.ResultCollection["TrimMAOTertiary_20mA"];
                        if (result != null && StatusCode.IsError(result.StatusCode))
                        {
                            string measuredOut = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                            string resString = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + measuredOut + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                            Controller.Device.ShowUserDialog(resString, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr winHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTM.DTMPopupWindow.SetForegroundWindow(winHandle);
                            }
                        }
                        Controller.SetValue("mASetOutputTo2", 20.0);
                        Controller.ClearHotItem("mASetOutputTo2");
                        Wizard.SetButtonState(MethodPageButtonState.EnabledPrevious);
                    }
                });
        }

        /// <summary>
        /// Uses the helper created in Enter, so Enter must have run on this instance.
        /// </summary>
        public override void WidgetClosing()
        {
            _Log.Debug("Start20mAOutput3TrimPage WidgetClosing ");
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) => { return; });

        }
        public override void Leave()
        {
            base.Leave();
            Wizard.SetButtonState(MethodPageButtonState.VisibleAll);
        }
        /// <summary>
        /// The cancel steps run only once FixUnfixTertiaryMA calls back and only if Wizard is
        /// present.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            _TrimHelper.FixUnfixTertiaryMA(0, (bool fixResult) =>
            {

                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback.Invoke();
                }
            });
        }
    }
    /// <summary>
    /// 20 mA counterpart of Start4mAOutput3ActualPage, with a fresh helper per close or cancel.
    /// </summary>
    class Start20mAOutput3ActualPage : MethodPage
    {
        public Start20mAOutput3ActualPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool result) => { return; });

        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool result) =>
            {

                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback.Invoke();
                }
            });
        }
    }
    /// <summary>
    /// Final page of the trim; like the actual pages it only passes 0 to the helper on close or
    /// cancel.
    /// </summary>
    class Trim3MethodCompletePage : MethodPage
    {
        public Trim3MethodCompletePage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool result) => { return; });

        }
        /// <summary>
        /// If Wizard is null when the helper calls back, neither the path change nor the callback
        /// happens.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixTertiaryMA(0, (bool result) =>
            {

                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback.Invoke();
                }
            });
        }
    }
}
