/*
 * Handles the Next and Cancel buttons of a wizard page that branches on the type assigned to
 * output channel D. OnNext reads OutputChannelDTypeAssignment and appends the method path for that
 * assignment. For the frequency assignment, a device feature chooses between two paths. It then
 * writes the assignment back and, when the controller is dirty, writes hot items too. The two
 * writes run concurrently, and a shared flag lets the navigation callback run at most once.
 * Missing data or a failed write reroutes the wizard to Process_Abort_Flow, and OnCancel swaps the
 * current path for CancelFlow.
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
    class ChannelD1Option : SOLRELIO.Controls.MethodPage
    {
       public ChannelD1Option(ILogger logger)
            : base(logger)
        {
            // Keeps the logger in _Log, which OnNext and its write callbacks use for error
            // messages.
            _Log = logger;
        }

        /// <summary>
        /// On Next Button Event Handler 
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device nothing is written and the callback is not invoked.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ChannelD1Option :: OnNext : Verification value is Null");

                return;
            }

            DataItem item = Controller.GetItem("OutputChannelDTypeAssignment");
            if (item == null || item.Value == null||item.UserValue==null)
            {
                _Log.Error("ChannelD1Option :: OnNext : OutputChannelDTypeAssignment value is Null");
                // With a wizard, the page is left, all pages give way to the abort flow and the
                // callback runs; without a wizard the method only returns.
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }
                    return;
            }
            // The path is picked by the text of UserValue; for example, "12" adds
            // DiscreteOutput3Flow. A value other than 7, 12, 10, 6, 13 or 14 adds no path but is
            // still written below.
            if (item.UserValue.ToString() == "7")//mAInput Option
            {
                Wizard.AddMethodPath("mAInputFlow");
            }
            else if (item.UserValue.ToString() == "12")//Discrete_Output3
            {
                Wizard.AddMethodPath("DiscreteOutput3Flow");
            }
            
            else if (Controller != null && Controller.Device != null && item.UserValue.ToString() == "10")//Frequency_2_D
            {
                // For "10" the device feature decides the path: if IsChannelCFrequencyOutput is
                // enabled the wizard gets Frequency1DModeFlow, otherwise Frequency2DFlow.
                if (Controller.Device.IsFeatureEnabled("IsChannelCFrequencyOutput"))
                {
	                Wizard.AddMethodPath("Frequency1DModeFlow");
                }
                else
                {
                    Wizard.AddMethodPath("Frequency2DFlow");
                }
            }
           
            else if (item.UserValue.ToString() == "6")//ChannelEFlow=DiscreteInput2,Discrete Connected to Channel D
            {
                Wizard.AddMethodPath("ChannelEFlow");
            }
            else if (item.UserValue.ToString() == "13")//Discrete Input 2
            {
                Wizard.AddMethodPath("DiscreteInput2Flow");
            }
            else if (item.UserValue.ToString() == "14")//Frequency_D
            {
                Wizard.AddMethodPath("FreqInputFlow");
            }

            // The write sends item.Value under item.Name, while the branch above was chosen by
            // UserValue.
            ItemValueCollection coll = new ItemValueCollection();
            coll.Add(new ItemValue(item.Name, item.Value));

            // The assignment write and the hot-item write below both run without waiting for each
            // other. Each can call the callback when it fails, but only the first call reaches it.
            int callbackDone = 0;
            Controller.AsyncIO.WriteAsync(
                new OperationContext(),
                coll, delegate(WriteResponse writeCompleted)
                {
                    // A missing response or result collection returns without invoking the
                    // callback.
                    if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                    {
                        _Log.Error("ChannelD1Option :: OnNext : Verification value is Null");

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
                        // HandleErrorWarningMessages is consulted only for error statuses; a true
                        // result brings the parent window to the foreground.
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)
                            && Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr pwindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(pwindow);
                            }
                        }
                        // Any status that is not good routes the wizard to Process_Abort_Flow
                        // before the callback runs.
                        if (Wizard != null)
                        {

                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // Exchange stores 1 and returns the previous value, so only the first callback
                    // to get here sees 0 and invokes it.
                    if (System.Threading.Interlocked.Exchange(ref callbackDone, 1) == 0)
                        callback.Invoke();
                }
            );

            // Hot items are written only while Controller.IsDirty is true.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    // This callback checks the response and controller for null before reading
                    // Status. A null response goes to the else branch, where the error handling is
                    // skipped but the abort flow still applies.
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                    }
                    else
                    {
                        //Handling the write response error.
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)
                            && Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr pwindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(pwindow);
                            }
                        }
                        // On failure the wizard goes to the abort flow, and the callback runs only
                        // if the assignment write has not already invoked it.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            if (System.Threading.Interlocked.Exchange(ref callbackDone, 1) == 0)
                                callback.Invoke();
                        }
                    }
                });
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
