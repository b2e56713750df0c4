/*
 * Handles the Next and Cancel steps of a wizard page that routes on the channel C type choice.
 * OnNext reads OutputChannelCTypeAssignment, queues the method path that matches its user value,
 * writes that item's value to the device and, when the controller is dirty, also writes its
 * pending hot items. Both write callbacks share one flag, so the wizard callback fires at most
 * once. A failed write reports device messages, brings the parent window forward and replaces the
 * route with Process_Abort_Flow. OnCancel replaces the current path with CancelFlow.
 */
using System;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class ChannelCOption : MethodPage
    {
        #region Constructor
        public ChannelCOption(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // If any of these is null, OnNext logs and returns without invoking the callback, so
            // the wizard is never told to move on.
            if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
            {
                _Log.Error("ChannelCOption :: OnNext : Verification value is Null");
                return;
            }

            DataItem item = Controller.GetItem("OutputChannelCTypeAssignment");
            if (item != null && item.UserValue != null)
            {
                // The user value is compared as a string. For example, a value of 9 becomes "9"
                // and queues mA3Flow, and 6 queues NoneFlow. A value that matches none of the five
                // cases queues no path, but the write below still runs.
                String status = item.UserValue.ToString();
                if (status == "9")
                {
                    Wizard.AddMethodPath("mA3Flow");
                }
                else if (status == "11")
                {
                    Wizard.AddMethodPath("DiscreteOutput2Flow");
                }
                else if (status == "5")
                {
                    Wizard.AddMethodPath("DiscreteInput1Flow");
                }
                else if (status == "6")
                {
                    Wizard.AddMethodPath("NoneFlow");
                }
                else if (status == "1")
                {
                    Wizard.AddMethodPath("FrequencyOutput1Flow");
                }
            }
            else
            {
                // When the item or its user value is missing, the page leaves, clears the wizard
                // pages and queues the abort flow before invoking the callback. When Wizard is
                // null, the callback is not invoked.
                _Log.Error("ChannelCOption :: OnNext : OutputChannelCTypeAssignment value is Null");
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");

                    callback.Invoke();
                }
                return;
            }

            var data = new ItemValueCollection();
            // This check looks at Value, while the routing above looked at UserValue. A null Value
            // here returns after a path has already been queued, and without invoking the
            // callback.
            if (item == null || item.Value == null)
            {
                _Log.Error("ChannelCOption :: OnNext : OutputChannelCTypeAssignment value is Null");
                return;
            }

            // Only this one item is written here, under its own name and with its current Value.
            data.Add(new ItemValue(item.Name, item.Value));
            // Both write callbacks below share this flag. Interlocked.Exchange sets it to 1 and
            // returns the old value, so only the first callback to reach the check invokes the
            // wizard callback.
            int callbackDone = 0;
            Controller.AsyncIO.WriteAsync(new OperationContext(), data, (writeCompleted) =>
            {
                // If Wizard is null when the write completes, the handler returns early. It skips
                // both the clean-up and the callback and leaves callbackDone at 0.
                if (Wizard == null)
                {
                    _Log.Error("ChannelCOption :: OnNext : Wizard is NULL");
                    return ;
                }

                if (writeCompleted != null && Controller != null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Info("ChannelCOption :: OnNext :Write value is Successful");
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // Device messages are shown only for an error status. The window comes forward
                    // only when HandleErrorWarningMessages returns true and a parent window
                    // exists. Any result that is not good, whether an error or not, still aborts
                    // below.
                    if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                    {
                        if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                        {
                            IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }

                    if (Wizard != null)
                    {
                        // Leave runs before the pages are removed, and then Process_Abort_Flow is
                        // queued after the route chosen above.
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Both success and failure reach this check. So this write invokes the callback
                // unless the hot-item write below has already failed and claimed the flag.
                if (Interlocked.Exchange(ref callbackDone, 1) == 0)
                    callback.Invoke();
                return ;
            });

            // This second write can run alongside the single-item write above; its failure
            // branch invokes the callback only if the write above has not already done so.
            if (Controller.IsDirty)
            {
                // A good hot-item write clears the hot items and returns before the flag check, so
                // it never invokes the callback. In that case the callback is left to the
                // single-item write.
                Controller.AsyncIO.WriteHotItemsAsync(0, (writeCompleted) =>
                {
                    if (writeCompleted != null && Controller != null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                        return;
                    }
                    else
                    {
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                        {
                            if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                            {
                                IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }
                        // Unlike the failure path of the single-item write, this one does not call
                        // Leave before queuing the abort flow.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    if (Interlocked.Exchange(ref callbackDone, 1) == 0)
                        callback.Invoke();
                    return ;
                });
            }
            
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // The base cancel runs first. Then, if a wizard is present, the method is marked not
            // aborted and the current method path is swapped for CancelFlow. The callback is
            // invoked in either case.
            base.OnCancel(callback);

            if (Wizard != null)
            {
                Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            }
            callback.Invoke();
        }

        #endregion
    }
}
