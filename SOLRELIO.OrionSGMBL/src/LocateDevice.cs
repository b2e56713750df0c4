/*
 * A wizard page asks the device to identify itself by reading one item, then lets the wizard move
 * on. The read runs asynchronously, and its callback checks the controller again and logs the
 * outcome. On failure it runs the controller's error handling, may bring the parent window
 * forward, and replaces the queued pages with the abort path before advancing. Cancelling swaps
 * the current method path for the cancel flow instead.
 */
namespace SOLRELIO.OrionSGMBL
{
    using System;
    using System.Windows;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
using SOLRELIO.DTM;

    /// <summary>
    /// Wizard page that makes the device identify itself by reading the LocateDevice item.
    /// </summary>
    internal class LocateDevice : MethodPage
    {
        #region Constructor

        public LocateDevice(ILogger logger)
            : base(logger)
        {
        }

        #endregion
        #region Public methods

        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard is not told to advance.
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            // A read of this item triggers the identify action on the device.
            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("LocateDevice"));

            this.Controller.AsyncIO.ReadAsync(
                new OperationContext(),
                itemCollection,
                readResponse =>
                {
                    // The controller or device may be gone by the time the read answers; returning
                    // here also leaves the callback uninvoked.
                    if ((this.Controller == null) || this.Controller.Device == null)
                    {
                        return;
                    }

                    // Success needs a good status and a "LocateDevice" entry in the results; a
                    // null response or a missing collection or entry counts as failure.
                    if ((readResponse != null) && StatusCode.IsGood(readResponse.Status)
                        && (readResponse.ResultCollection != null) && readResponse.ResultCollection.Contains("LocateDevice"))
                    {
                        _Log.Debug("LocateDevice :: Read is successful.");
                    }
                    else
                    {
                        if (this.Controller == null)
                        {
                            return;
                        }
                        _Log.Debug("LocateDevice :: Read is failed.");

                        // The window comes forward only when HandleErrorWarningMessages returns
                        // true and a parent window exists.
                        if (Controller.HandleErrorWarningMessages(readResponse) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        if (this.Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }

                    // The wizard advances once the read has answered; a failure has swapped in the
                    // abort path by then.
                    callback.Invoke();
                });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The cancel flow is queued before the callback runs, so the wizard finds it when
            // notified.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }


        #endregion
    }
}
