/*
 * Offers a yes/no choice on a wizard page. Yes, when its item value and radio button are both
 * true, reads RestoreDefaultAlertSeverity asynchronously at highest priority and advances only
 * from the read response. That response either continues, or on an error shows a dialog and
 * replaces the remaining pages with NoChangeAlertFlow. No, when set and checked, leaves the page,
 * flags a custom abort and queues the same flow at once. Cancel swaps the current method path for
 * CancelFlow.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using System;
using System.Text;
using System.Windows;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM5700BL
{
    class DefaultAlertConfiguration : MethodPage
    {
        public DefaultAlertConfiguration(ILogger logger) : base(logger)
        {

        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("DefaultAlertConfiguration :: OnNext : Controller is Null");
                return;
            }

            DataItem resetItem = Controller.GetItem("Yes");
            DataItem cancelItem = Controller.GetItem("No");
            SOLRELIORadioButton rdoReset = Controller.GetControl("Yes") as SOLRELIORadioButton;
            SOLRELIORadioButton rdoCancel = Controller.GetControl("No") as SOLRELIORadioButton;

            if ((rdoReset == null && rdoCancel == null) && (resetItem.Value == null && cancelItem.Value == null))
            {
                _Log.Error("DefaultAlertConfiguration :: OnNext : Data Item is Null");
                return;
            }

            // Convert.ToBoolean on a null object value returns false, so a missing value skips
            // this branch. When neither branch runs, the callback is not invoked and the page
            // stays where it is.
            if (Convert.ToBoolean(resetItem.Value))
            {
                if (rdoReset.IsChecked())
                {
                    ItemCollection items = new ItemCollection();
                    items.Add(new Item("RestoreDefaultAlertSeverity"));

                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("DefaultAlertConfiguration :: OnNext : Controller is Null");
                        return;
                    }

                    OperationContext opsctx = new OperationContext();
                    opsctx.Priority = OperationPriority.Highest;
                    opsctx.SessionID = Controller.SessionID;

                    // The callback is invoked inside the response delegate, so the wizard advances
                    // only after the device answers, not when ReadAsync returns.
                    Controller.AsyncIO.ReadAsync(opsctx, items, delegate(ReadResponse readResponse)
                    {
                        // Returning here leaves the callback uninvoked, so the page does not
                        // advance.
                        if (readResponse == null || Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                        {
                            return;
                        }

                        if (StatusCode.IsError(readResponse.Status))
                        {
                            // The message joins five resource strings as label and value pairs
                            // with line breaks; the item name is itself looked up as a resource
                            // key.
                            string errMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n " + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : "
                            + Controller.Device.ResourceProvider.GetString("RestoreDefaultAlertSeverity") + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : "
                            + Controller.Device.ResourceProvider.GetString("FailedToRead");
                            Controller.Device.ShowUserDialog(errMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);

                            //set focus to the current form
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr uiHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(uiHandle);
                            }

                            // Both outcomes clear the hot items and the bindable item collection
                            // before the wizard moves on.
                            Controller.ClearAllHotItems();
                            (Controller as WidgetController).BindableItemCollection.Clear();

                            //Remove all the defined process pages & go to No Change Alert Flow
                            if (Wizard != null)
                            {
                                // Removing all pages before adding NoChangeAlertFlow makes that
                                // flow replace the rest of this method instead of being appended
                                // to it. The callback here runs only when a wizard exists.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("NoChangeAlertFlow");
                                callback.Invoke();
                            }
                        }
                        else
                        {
                            Controller.ClearAllHotItems();
                            (Controller as WidgetController).BindableItemCollection.Clear();

                            callback.Invoke();
                        }
                    });

                }
            }

            if (Convert.ToBoolean(cancelItem.Value))
            {
                if (rdoCancel.IsChecked())
                {

                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;

                    Wizard.AddMethodPath("NoChangeAlertFlow");
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// After the base cancel handling, IsMethodAborted is reset to false and only the current
        /// method path is removed; then CancelFlow is added and the wizard continues.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
