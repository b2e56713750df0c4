/*
 * Trims the secondary mA output at its 20 mA point. Enter sets "mASetOutputTo2" to 20 and has
 * TrimHelper hold the secondary output at 20. OnNext rejects input that fails its mask, stores the
 * wizard callback and switches to Finish. DoMa2Trim20NextOperation then writes the entered value
 * to "TrimMAOSecondary_20mA". A good write commits the field and advances through the stored
 * callback, while an item-level rejection shows the device response, resets the field to 20 and
 * re-enables Next. Unlike the primary trim page, no loop-current check precedes the write.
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
    internal class Start20mAOutput2TrimPage : MethodPage
    {
        public Start20mAOutput2TrimPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Created in Enter and reused by ReEnter, WidgetClosing and OnCancel, which therefore rely
        /// on Enter having run first.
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

            // The field starts at the nominal 20 and goes back to it after a rejected write.
            Controller.SetValue("mASetOutputTo2", 20d);

            Wizard.SetButtonState(MethodPageButtonState.None);

            _TrimHelper = new TrimHelper(Controller, _Log);
            // Holds the secondary output at 20 while the user takes a reading. The result is
            // ignored.
            _TrimHelper.FixUnfixSecondaryMA(20f, (fixresult) =>
            {
            });
        }

        /// <summary>
        /// Re-applies the 20 hold with the existing helper and leaves "mASetOutputTo2" unchanged.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            _TrimHelper.FixUnfixSecondaryMA(20f, (fixresult) => { });

            Wizard.SetButtonState(MethodPageButtonState.None);
        }

        /// <summary>
        /// Called when moving to next page.
        /// </summary>
        /// <param name="callback">The callback to be invoked on review completition.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without calling callback, so the wizard stays on this page.
            if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
            {
                return;
            }

            // A masked-input error stops the write. The user is warned, the host window is
            // refocused and Next is re-enabled for correction.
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

            // Must be set before the write starts, since the write's response handler calls it on
            // success.
            NextCallback = callback;

            // Disabling the method without disabling finsh button to prevent device response delays
            Wizard.SetButtonState(MethodPageButtonState.Finish);

            DoMa2Trim20NextOperation();
        }

        /// <summary>
        /// The write is issued directly here, with no Controller or Device check before it runs.
        /// </summary>
        private void DoMa2Trim20NextOperation()
        {
            float measuredOutput = 0;

            DataItem userOutputobj = Controller.GetItem("mASetOutputTo2");
            // measuredOutput stays 0 when the item or its value is null. Text that parses, for
            // example "20.15", gives 20.15 and leaves the item alone. Text that fails to parse
            // leaves 0, which is stored back into the item and then sent.
            if (userOutputobj != null && userOutputobj.Value != null && !float.TryParse(userOutputobj.Value.ToString(), out measuredOutput))
            {
                Controller.SetValue("mASetOutputTo2", measuredOutput);
            }

            _Log.Debug("MeasuredOutput :" + measuredOutput.ToString());

            SOLRELIO.Data.ItemValueCollection WriteItems = new SOLRELIO.Data.ItemValueCollection();
            SOLRELIO.Data.ItemValue ivWriteItem = new SOLRELIO.Data.ItemValue() { Name = "TrimMAOSecondary_20mA", Value = measuredOutput };
            WriteItems.Add(ivWriteItem);
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = SOLRELIO.Common.OperationPriority.Normal }, WriteItems, writeTrimResponse =>
            {
                // A missing context, response or result collection only logs and returns. The
                // buttons are not changed in that case.
                if ((Controller == null) || (Controller.Device == null) || (writeTrimResponse == null) || (writeTrimResponse.ResultCollection == null))
                {
                    _Log.Error("Start20mAOutput2TrimPage :: DoMa2Trim20NextOperation : writeTrimResponse value is Null");
                    return;
                }

                // A good status commits the field's value, clears its hot flag and advances
                // through the stored callback.
                if (StatusCode.IsGood(writeTrimResponse.Status) && (writeTrimResponse.ResultCollection != null))
                {
                    _Log.Debug("Start_20_MaTrim : TrimMAOSecondary_20mA is written with value " + measuredOutput.ToString());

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
                    // The reset below runs only when the response has an error status and lists
                    // this item. A different failure leaves the field and buttons as they are.
                    if ((writeTrimResponse != null) &&
                        StatusCode.IsError(writeTrimResponse.Status) &&
                        (writeTrimResponse.ResultCollection.Contains("TrimMAOSecondary_20mA")))
                    {
                        SOLRELIO.Data.ItemResult rejectedResponse = writeTrimResponse.ResultCollection["TrimMAOSecondary_20mA"];
                        if ((rejectedResponse != null) && StatusCode.IsError(rejectedResponse.StatusCode))
                        {
                            string paramName = Controller.Device.ResourceProvider.GetString("res_MeasuredOutput");
                            // Joins localized strings with the item's status message, used as a
                            // resource key. That is why localizedString is true on the dialog
                            // call.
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

                        // Puts the field back to 20 and re-enables Next so the user can retry.
                        Controller.SetValue("mASetOutputTo2", 20d);
                        Controller.ClearHotItem("mASetOutputTo2");

                        Wizard.SetButtonState(MethodPageButtonState.Next);
                    }
                }
            });
        }

        public override void WidgetClosing()
        {
            _Log.Debug("StartOrion20mAOutput2TrimPage WidgetClosing ");
            // Passes 0 to the secondary fix call when the page closes.
            _TrimHelper.FixUnfixSecondaryMA(0, (fix4Result) => { });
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
            // Waits for the 0 call to report back. Then it runs the base cancel and switches the
            // path to "CancelFlow" before invoking callback. If Wizard is null, callback is not
            // invoked.
            _TrimHelper.FixUnfixSecondaryMA(0, (fix4Result) =>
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
