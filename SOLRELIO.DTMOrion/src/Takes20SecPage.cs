/*
 * Starts the KDV health check by writing 1 to DEN_StartHealthCheck when Next is pressed, and
 * continues the wizard once the device accepts it. A rejected write always shows an error dialog,
 * then replaces the remaining pages with Process_Abort_Flow before continuing. KDVInProgressPage
 * later writes 0 to the same item to stop a running check.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    internal class Takes20SecPage : MethodPage
    {
        public Takes20SecPage(ILogger logger) : base(logger)
        { }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Without a controller or device the callback is never invoked, so the wizard stays on
            // this page.
            if (Controller == null || Controller.Device == null)
                return;

            var hotitems = new ItemValueCollection();
            hotitems.Add(new ItemValue("DEN_StartHealthCheck", 1));

            if (Controller.Device != null)
            {
                _Log.Debug("Takes20SecPage :: StartKDVOperation : Writing 1 to DEN_StartHealthCheck");

                // The write runs at priority 0, the same as the stop write in KDVInProgressPage.
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, hotitems, delegate (WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null)
                        return;

                    // Acceptance needs a good status and a result entry for DEN_StartHealthCheck.
                    // A good status without that entry is treated as a failure.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status)
                        && writeResponse.ResultCollection != null
                        && writeResponse.ResultCollection.Contains("DEN_StartHealthCheck"))
                    {
                        callback.Invoke();
                    }
                    else
                    {
                        // When the response has an entry for the item, the dialog names the
                        // parameter and the device's status message. Otherwise it falls back to a
                        // generic field-device error text.
                        ItemResult transmitterResult = null;
                        if (writeResponse != null && writeResponse.ResultCollection != null && writeResponse.ResultCollection.Contains("DEN_StartHealthCheck"))
                            transmitterResult = writeResponse.ResultCollection["DEN_StartHealthCheck"];

                        string msgText = string.Empty;
                        if (transmitterResult != null)
                        {
                            string label = Controller.Device.GetLabelForItem(transmitterResult.Name);

                            // if due to some field device errors DEN_StartHealthCheck write is failed then show message box
                            msgText = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n"
                                      + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + label + " \n"
                                      + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(transmitterResult.StatusCode.Message);
                        }
                        else
                        {
                            _Log.Debug("Takes20SecPage :: StartKDVOperation : Aborting due to field device error");

                            msgText = Controller.Device.ResourceProvider.GetString("res_AbortingDueToFieldDeviceError");
                        }
                        // Unlike the abort write in KDVInProgressPage, every failure here shows a
                        // dialog, because msgText is always filled.
                        Controller.Device.ShowUserDialog(msgText, "res_ApplicationTitle", SOLRELIO.Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);

                        if (Controller.ParentWindow != null)
                        {
                            System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hWnd);
                        }
                        // The callback still runs after a failure, now moving the wizard into the
                        // abort flow.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                });

            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Cancel clears the abort flag and swaps the current method path for CancelFlow
            // without writing to the device.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
