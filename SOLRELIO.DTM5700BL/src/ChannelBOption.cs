/*
 * Handles Next and Cancel for the Output Channel B type page. The chosen assignment decides which
 * method path is queued next. The assignment item is then written to the device, and any other
 * pending hot items are written at the same time without waiting for the first write. Both
 * asynchronous writes share one local flag, so the wizard callback fires at most once between
 * them. A missing assignment or a failed write drops all queued pages and routes the wizard to
 * Process_Abort_Flow, while Cancel swaps the current path for CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Threading;

namespace SOLRELIO.DTM5700BL
{
    class ChannelBOption : MethodPage
    {
        #region constructor

        public ChannelBOption(ILogger logger )
            : base(logger)
        {
            _Log = logger;
        }

        #endregion


        #region public methods

        /// <summary>
        /// Requires Controller, its Device and Wizard. If any of them is null it logs and returns
        /// without invoking the callback, so the wizard does not advance.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { _Log.Error("ChannelBOption :: OnNext : Verification value is NULL"); return; }

            DataItem OutputChannelBTypeAssignment = Controller.GetItem("OutputChannelBTypeAssignment");
            // Both Value and UserValue must be present, because UserValue picks the branch below
            // and Value is what gets written.
            if (OutputChannelBTypeAssignment == null || OutputChannelBTypeAssignment.Value == null || OutputChannelBTypeAssignment.UserValue == null)
            {
                _Log.Error("ChannelBOption :: OnNext : OutputChannelBTypeAssignment value is Null");
                if (Wizard != null)
                {
                    // Leave runs before the pages are dropped, and the callback is invoked here so
                    // the wizard moves straight into the abort flow.
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }
                return;
            }

            // UserValue is compared as a string. Any value other than 3, 4, 10 or 6 adds no path,
            // but the write below still runs.
            if (OutputChannelBTypeAssignment.UserValue.ToString() == "3")
            {
                Wizard.AddMethodPath("mA2Flow");
            }
            else if (OutputChannelBTypeAssignment.UserValue.ToString() == "4")       //Assign Discrete Output 1 to Output Channel B
            {
                Wizard.AddMethodPath("Discrete1Flow");
            }
            else if (Controller != null && Controller.Device != null && OutputChannelBTypeAssignment.UserValue.ToString() == "10")  // Assign Frequency 2 Output to Output Channel B
            {
                // For example, UserValue "10" queues Frequency2ModeFlow when the device has
                // IsChannelCFrequencyOutput enabled, and Frequency2Flow when it does not.
                if (Controller.Device.IsFeatureEnabled("IsChannelCFrequencyOutput"))
                {
                    Wizard.AddMethodPath("Frequency2ModeFlow");
                }
                else
                {
                    Wizard.AddMethodPath("Frequency2Flow");
                }
            }
            else if (OutputChannelBTypeAssignment.UserValue.ToString() == "6")
            {
                Wizard.AddMethodPath("NoneFlow");               //Disable Channel B
            }

            // Both write callbacks below capture this flag. Interlocked.Exchange sets it to 1 and
            // returns the old value, so only the first callback to reach its exchange invokes the
            // wizard callback, even if the two writes complete on different threads.
            int callbackInvoked = 0;
            ItemValueCollection itemvaluecoll = new ItemValueCollection();
            // Only the assignment item goes into this write. Other pending hot items are written
            // by WriteHotItemsAsync below.
            itemvaluecoll.Add(new ItemValue(OutputChannelBTypeAssignment.Name, OutputChannelBTypeAssignment.Value));

            if (Controller == null) { _Log.Error("ChannelBOption :: OnNext : Verification value is NULL"); return; }
            // This write invokes the callback on both success and failure, unless it was already invoked.
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemvaluecoll, delegate(WriteResponse writeCompleted)
            {
                // Returning here skips the flag exchange, which leaves the callback to the
                // hot-items write if that write fails.
                if (Wizard == null) { _Log.Error("ChannelBOption :: OnNext : Wizard is NULL"); return; }

                if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Info("ChannelBOption :: OnNext :Write value is Successful");
                    this.Controller.ClearAllHotItems();
                }
                else
                {
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }

                    if (Wizard != null)
                    {
                        // This abort routing is not guarded by the flag, so it still runs when the
                        // hot-items write has already invoked the callback.
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                if (Interlocked.Exchange(ref callbackInvoked, 1) == 0)
                    callback.Invoke();
            });
 
            // This write starts without waiting for the assignment write, so the two completions
            // can arrive in either order.
            if (Controller.IsDirty  )
            {
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate (WriteResponse writeCompleted)
                {
                    // On success this callback only clears the hot items and never invokes the
                    // wizard callback. Advancing the wizard is left to the assignment write.
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Controller.ClearAllHotItems();
                    }
                    else
                    {
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        // The abort routing sits inside the flag check, so it is skipped entirely
                        // if the assignment write has already advanced the wizard.
                        if (Interlocked.Exchange(ref callbackInvoked, 1) == 0)
                        {
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                            }
                            // This callback runs only on failure, and only if the assignment write
                            // has not already invoked it.
                            callback.Invoke();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Calls the base handler, then clears IsMethodAborted and replaces only the current method
        /// path with CancelFlow, instead of dropping all pages.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            if (Wizard == null) { _Log.Error("ChannelBOption :: OnCancel : Wizard is NULL"); return; }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        #endregion
    }
}
