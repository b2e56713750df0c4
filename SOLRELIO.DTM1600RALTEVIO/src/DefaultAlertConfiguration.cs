/*
 * Asks whether to apply default alert severities, using radio buttons named Yes and No that are
 * backed by data items of the same names. Choosing Yes starts one asynchronous write of eight
 * fixed severity values and advances without waiting for the result. Items the device rejects are
 * each reported later in their own dialog. Choosing No leaves the page, marks a custom abort and
 * routes to the no-change alert flow. Cancel swaps the current path for the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using NLog;



namespace SOLRELIO.DTM1600RALTEVIO
{
    class DefaultAlertConfiguration : MethodPage
    {       

        public DefaultAlertConfiguration(Logger logger) : base(logger)
        {
        }
             public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("DefaultAlertConfiguration :: OnNext : Controller is Null");
                return;
            }

            // The data items and the controls are looked up by the same names. A branch runs only
            // when its control exists, its data item value converts to true and the control is
            // checked.
            DataItem setDefault = Controller.GetItem("Yes");
            DataItem NoDefault = Controller.GetItem("No");

            SOLRELIORadioButton setDefaultRadioButton = Controller.GetControl("Yes") as SOLRELIORadioButton;
            SOLRELIORadioButton NoDefaultRadioButton = Controller.GetControl("No") as SOLRELIORadioButton;

            if ((null == setDefaultRadioButton && null == NoDefaultRadioButton) && (null == setDefault.Value && null == NoDefault.Value))
            {
                _Log.Error("DefaultAlertConfiguration :: OnNext : Data Item is Null");
                return;
            }

            if (setDefaultRadioButton != null && System.Convert.ToBoolean(setDefault.Value)
                && setDefaultRadioButton.IsChecked())
            {
                // The severity levels are fixed constants written together. They are sent as given
                // and not read from the device first.
                ItemValueCollection severityItems = new ItemValueCollection();
                severityItems.Add(new ItemValue("DataLossPossible_Severity", 1));
                severityItems.Add(new ItemValue("FunctionalCheckInProgress_Severity", 5));
                severityItems.Add(new ItemValue("DriveOverRange_Severity", 1));
                severityItems.Add(new ItemValue("ProcessAberration_Severity", 4));
                severityItems.Add(new ItemValue("TubeNotFull_Severity", 3));
                severityItems.Add(new ItemValue("DiscreteEventXActive_Severity", 4));
                severityItems.Add(new ItemValue("OutputFixed_Severity", 5));
                severityItems.Add(new ItemValue("OutputSaturated_Severity", 4));

                if (this.Controller == null || this.Controller.Device == null)
                {
                    _Log.Error("DefaultAlertConfiguration :: OnNext : Controller is Null");
                    return;
                }

                // This write goes to the device directly, rather than through the controller's
                // AsyncIO object that the other pages use.
                this.Controller.Device.WriteAsync(new OperationContext(), severityItems, (WriteResponse writeResponse) =>
                {
                    if (writeResponse == null || severityItems == null)
                    {
                        return;
                    }

                    // Only an overall error status is inspected. Each failing item then gets its
                    // own dialog, built from localized resource strings, the item name and the
                    // localized text of its status message.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        foreach (ItemResult result in writeResponse.ResultCollection)
                        {

                            // If status of current item is not good
                            if (StatusCode.IsError(result.StatusCode))
                            {
                                if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                                {
                                    _Log.Error("DefaultAlertConfiguration :: WriteAsync : Controller is Null");
                                    return;
                                }
                                string message = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n " + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + result.Name + "   " + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);

                                Controller.Device.ShowUserDialog(message, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Second, true);
                            }
                        }
                    }
                });

                // Pending edits and the bound item collection are cleared right after the write
                // starts, before its result is known, and then the wizard is told to advance.
                Controller.ClearAllHotItems();
                (Controller as WidgetController).BindableItemCollection.Clear();
                callback();
            }

            // Selecting No writes nothing. The page is left, every queued page is removed, and the
            // no-change alert flow is queued with the custom abort flag set.
            if (NoDefaultRadioButton != null && System.Convert.ToBoolean(NoDefault.Value)
                && NoDefaultRadioButton.IsChecked())
            {
                Leave();
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("NoChangeAlertFlow");
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
