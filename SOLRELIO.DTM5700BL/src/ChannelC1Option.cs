/*
 * Handles the Next and Cancel buttons of a wizard page that branches on the type assigned to
 * output channel C. OnNext reads the OutputChannelCTypeAssignment item and appends the matching
 * method path to the wizard. It then writes the item back to the device and, when the controller
 * is dirty, also writes its hot items. The two writes run concurrently and share one flag, so the
 * navigation callback runs at most once. Missing data or a failed write replaces the wizard's
 * pages with Process_Abort_Flow, and OnCancel swaps the current method path for CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    class ChannelC1Option : SOLRELIO.Controls.MethodPage
    {
        public ChannelC1Option(ILogger logger)
            : base(logger)
        {
            // Keeps the logger in _Log, which OnNext and both of its write callbacks use for error
            // messages.
            _Log = logger;
        }

        /// <summary>
        /// On Next Button Event Handler 
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device nothing is written and the callback is not invoked,
            // so the wizard is not told to move on.
            if (Controller == null || Controller.Device == null )
            {
                _Log.Error("ChannelC1Option :: OnNext : Verification value is Null");

                return;
            }

            DataItem item = Controller.GetItem("OutputChannelCTypeAssignment");
            if (item == null || item.Value == null||item.UserValue==null)
            {
                _Log.Error("ChannelC1Option :: OnNext : OutputChannelCTypeAssignment value is Null");
                // With a wizard, the page is left and all pages are replaced by the abort flow
                // before the callback runs; without one, the method just returns.
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }
                return;
            }
            // The branch compares the text of UserValue; for example, a value whose ToString gives
            // "9" adds mA3Flow. A value matching none of the five strings adds no path but is
            // still written below.
            if (item.UserValue.ToString() == "9")//mA3Option Option
            {
                Wizard.AddMethodPath("mA3Flow");
            }
            else if (item.UserValue.ToString() == "11")//Discrete_Output2
            {
                Wizard.AddMethodPath("DiscreteOutput2Flow");
            }
            else if (item.UserValue.ToString() == "5")//Discrete_Input1
            {
                Wizard.AddMethodPath("DiscreteInput1Flow");
            }
            else if (item.UserValue.ToString() == "6")//DiscreteInput2,Discrete Connected to Channel D 
            {
                Wizard.AddMethodPath("ChannelDFlow");
            }
            else if (item.UserValue.ToString() == "1")//Frequency_2_B
            {
                Wizard.AddMethodPath("FrequencyOutput1BFlow");
            }

            // The write sends item.Value under item.Name, not the UserValue that chose the branch
            // above.
            ItemValueCollection coll = new ItemValueCollection();
            coll.Add(new ItemValue(item.Name, item.Value));
            int callbackInvoked = 0;

            // The assignment write and the hot-item write below both run without waiting for each
            // other. Each can call the callback, but only the first call is passed on.
            Controller.AsyncIO.WriteAsync(
                new OperationContext(),
                coll, delegate(WriteResponse writeCompleted)
                {
                    // A missing response or result collection returns without invoking the
                    // callback.
                    if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                    {
                        _Log.Error("ChannelC1Option :: OnNext : Verification value is Null");

                        return;
                    }
                    // On success only the hot items are cleared, and control falls through to the
                    // guarded callback.
                    if (StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                    }
                    else
                    {
                        // HandleErrorWarningMessages is consulted only for error statuses; when it
                        // returns true, the parent window is brought to the foreground.
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)
                            && Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr pwindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(pwindow);
                            }
                        }
                        // Any status that is not good, error or not, routes the wizard to
                        // Process_Abort_Flow before the callback runs.
                        if (Wizard != null)
                        {

                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // Exchange stores 1 and returns the old value, so only the first callback to
                    // reach here sees 0 and invokes it; a later one sees 1 and skips.
                    if (System.Threading.Interlocked.Exchange(ref callbackInvoked, 1) == 0)
                    {
                        callback.Invoke();
                    }
                }
            );

            // Hot items are written only while Controller.IsDirty is true.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                    {
                        // A successful hot-item write only clears hot items and does not invoke
                        // the callback, which is left to the assignment write.
                        if (StatusCode.IsGood(writeCompleted.Status))
                        {
                            Controller.ClearAllHotItems();
                        }
                        else
                        {
                            //Handling the write response error.
                            if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status)
                                && Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr pwindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(pwindow);
                                }
                            }

                            // On failure the wizard is routed to the abort flow, and the callback
                            // runs only if the assignment write has not already invoked it.
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                if (System.Threading.Interlocked.Exchange(ref callbackInvoked, 1) == 0)
                                {
                                    callback.Invoke();
                                }
                            }
                        }
                    }
                );
            }
        }

        /// <summary>
        /// On Cancel Button Event Handler 
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // This is set after base.OnCancel, so it is the value in place when the callback runs.
            Wizard.IsMethodAborted = false;

            // Only the current method path is replaced by CancelFlow; other pages are kept.
            Wizard.RemoveCurrentMethodPath();       

            Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }
    }
}
