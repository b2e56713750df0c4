/*
 * Trims the secondary mA output at its 4 mA point, writing to "TrimMAOSecondary_4mA" from the
 * "mASetOutputTo1" field. Enter has TrimHelper hold the secondary output at 4 and sets the field
 * to 4. OnNext blocks input that fails its mask, stores the wizard callback, switches to Finish
 * and starts DoMa2Trim4NextOperation. A good write commits the field and advances through the
 * stored callback. An item-level rejection shows the device response, resets the field to 4 and
 * re-enables Next. Closing or cancelling calls FixUnfixSecondaryMA with 0.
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
    internal class Start4mAOutput2TrimPage : MethodPage
    {
        public Start4mAOutput2TrimPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Created in Enter. ReEnter, WidgetClosing and OnCancel reuse it and so depend on Enter
        /// having run first.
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
            // Buttons are set to None before the hold and the field seed.
            Wizard.SetButtonState(MethodPageButtonState.None);

            _TrimHelper = new TrimHelper(Controller, _Log);
            // Holds the secondary output at 4 while the user measures. Unlike the 20 mA pages,
            // this happens before the field is seeded.
            _TrimHelper.FixUnfixSecondaryMA(4f, fixResult => { });
            // The field starts at 4, the same value the rejection path restores.
            Controller.SetValue("mASetOutputTo1", 4d);
        }

        public override void ReEnter()
        {
            base.ReEnter();
            // Unlike Enter and the 20 mA pages, re-entry enables Next right away and keeps the
            // existing field value.
            Wizard.SetButtonState(MethodPageButtonState.Next);
            _TrimHelper.FixUnfixSecondaryMA(4f, (fixResult) => { });
            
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

            // A masked-input error stops the write. The user is warned, the host window is
            // refocused and Next is re-enabled.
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

            // Stored for the write's response handler, which invokes it on success. It must be set
            // before DoMa2Trim4NextOperation runs.
            NextCallback = callback;

            // Disabling the method without disabling finsh button to prevent device response delays
            Wizard.SetButtonState(MethodPageButtonState.Finish);
            DoMa2Trim4NextOperation();
        }

        /// <summary>
        /// Reads the value from "mASetOutputTo1" and writes it to "TrimMAOSecondary_4mA".
        /// </summary>
        private void DoMa2Trim4NextOperation()
        {
            float measuredOutput = 0;
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("Start4mAOutput2TrimPage :: DoMa2Trim4NextOperation : Verification value is Null");
                return;
            }

            DataItem userOutputobj = Controller.GetItem("mASetOutputTo1");
            // measuredOutput stays 0 when the item or its value is null. Parsable text such as
            // "4.02" gives 4.02 and leaves the item unchanged. Text that fails to parse leaves 0,
            // which is stored into the item and then written.
            if (userOutputobj != null && userOutputobj.Value != null && !float.TryParse(userOutputobj.Value.ToString(), out measuredOutput))
            {
                Controller.SetValue("mASetOutputTo1", measuredOutput);
            }

            _Log.Debug("Start_4_Ma2Trim : Writing Start_4_Ma2Trim is written with value " + measuredOutput.ToString());

            SOLRELIO.Data.ItemValueCollection WriteItems = new SOLRELIO.Data.ItemValueCollection();
            SOLRELIO.Data.ItemValue ivWriteItem = new SOLRELIO.Data.ItemValue() { Name = "TrimMAOSecondary_4mA", Value = measuredOutput };
            WriteItems.Add(ivWriteItem);
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = SOLRELIO.Common.OperationPriority.Normal }, WriteItems, writeTrimResponse =>
            {
                // A missing context, response or result collection only logs and returns, leaving
                // the button state untouched.
                if ((Controller == null) || (Controller.Device == null) || (writeTrimResponse == null) || (writeTrimResponse.ResultCollection == null))
                {
                    _Log.Error("Start4mAOutput2TrimPage :: DoMa2Trim4NextOperation : writeTrimResponse value is Null");
                    return;
                }

                // A good status commits the entered value, clears the item's hot flag and advances
                // through the stored callback.
                if (StatusCode.IsGood(writeTrimResponse.Status) && (writeTrimResponse.ResultCollection != null))
                {
                    _Log.Debug("Start_4_Ma2Trim : TrimMAOSecondary_4mA is written with value " + measuredOutput.ToString());

                    DataItem userOutputobj = Controller.GetItem("mASetOutputTo1");
                    if (userOutputobj != null)
                    {
                        Controller.SetValue("mASetOutputTo1", userOutputobj.Value);
                        Controller.ClearHotItem("mASetOutputTo1");
                    }

                    NextCallback();
                    return;
                }
                else
                {
                    // The dialog and reset run only for an error status whose results list this
                    // item. Other failures change neither the field nor the buttons.
                    if ((writeTrimResponse != null) &&
                        StatusCode.IsError(writeTrimResponse.Status) &&
                        (writeTrimResponse.ResultCollection.Contains("TrimMAOSecondary_4mA")))
                    {
                        SOLRELIO.Data.ItemResult rejectedResponse = writeTrimResponse.ResultCollection["TrimMAOSecondary_4mA"];
                        if ((rejectedResponse != null) && StatusCode.IsError(rejectedResponse.StatusCode))
                        {
                            string paramName = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                            // Uses the item's status message as a resource key, so the dialog is
                            // told the text is already localized.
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

                        // Restores the field to 4 and re-enables Next for another attempt.
                        Controller.SetValue("mASetOutputTo1", 4d);
                        Controller.ClearHotItem("mASetOutputTo1");

                        Wizard.SetButtonState(MethodPageButtonState.Next);
                    }
                }
            });
        }

        public override void WidgetClosing()
        {
            // Passes 0 to the secondary fix call when the page closes.
            _TrimHelper.FixUnfixSecondaryMA(0, (fixResult) => { });
            _Log.Debug("StartOrion4mAOutput2TrimPage WidgetClosing ");
            
        }

        /// <summary>
        /// Called when moving to previous page.
        /// </summary>
        public override void Leave()
        {
            base.Leave();

            // Going back enables all buttons again.
            Wizard.SetButtonState(MethodPageButtonState.All);
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The cancel steps run only after the 0 call reports back, and only while Wizard is
            // set. They end with the "CancelFlow" path and the callback.
            _TrimHelper.FixUnfixSecondaryMA(0, (fixResult) =>
            {
                _Log.Debug("UnFixing the Value to 0");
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
