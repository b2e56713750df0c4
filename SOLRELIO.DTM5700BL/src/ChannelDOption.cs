/*
 * Handles the Next and Cancel steps of a wizard page that routes on the channel D type choice.
 * OnNext reads OutputChannelDTypeAssignment and queues a method path from its user value; for one
 * value it also checks a device feature flag. It then writes the item to the device and, when the
 * controller is dirty, also writes its pending hot items. The two write callbacks share two flags:
 * one makes sure the abort flow is queued at most once, the other that the wizard callback fires
 * at most once. OnCancel swaps the current path for CancelFlow.
 */
using System;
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
    class ChannelDOption : MethodPage
    {
        #region Constructor
        public ChannelDOption(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Wizard is not checked here. If Controller or its device is null, OnNext logs and
            // returns without invoking the callback.
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("ChannelDOption :: OnNext : Verification value is Null");
                return;
            }
            DataItem item = Controller.GetItem("OutputChannelDTypeAssignment");
            // The item, its Value and its UserValue must all be present. If any one is missing,
            // the abort branch below is taken.
            if (item != null && item.Value != null && item.UserValue != null)
            {
                // The user value is compared as a string. For example, 12 becomes "12" and queues
                // DiscreteOutput3Flow. A value that matches no case queues nothing, yet the write
                // below still runs.
                String status = item.UserValue.ToString();
                if (status == "7")//SelectmAInput
                {
                    Wizard.AddMethodPath("mAInputFlow");
                }
                else if (status == "12")
                {
                    Wizard.AddMethodPath("DiscreteOutput3Flow");
                }
                else if ((Controller != null) && (Controller.Device != null) && (status == "10")) 
                {
                    // For the value "10", the device feature flag picks the route: enabled gives
                    // Frequency1ModeFlow, disabled gives Frequency2Flow.
                    if (Controller.Device.IsFeatureEnabled("IsChannelCFrequencyOutput"))
                    {
                        Wizard.AddMethodPath("Frequency1ModeFlow");
                    }
                    else
                    {
                        Wizard.AddMethodPath("Frequency2Flow");
                    }
                }
                else if (status == "6")//None
                {
                    Wizard.AddMethodPath("NoneFlow");
                }
                else if (status == "13")//ChooseDiscreteInput2
                {
                    Wizard.AddMethodPath("DiscreteInput2Flow");
                }
                else if (status == "14")//FrequencyInput
                {
                    Wizard.AddMethodPath("FreqInputFlow");
                }
            }
            else
            {
                _Log.Error("ChannelDOption :: OnNext : OutputChannelDTypeAssignment value is Null");
                // Leave runs even when Wizard is null. However, the pages are cleared, the abort
                // flow queued and the callback invoked only when a wizard is present.
                Leave();
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");

                    callback.Invoke();
                }
                return;
            }
            ItemValueCollection data = new ItemValueCollection();
            // Only this item, with its current Value, is sent by the single-item write.
            data.Add(new ItemValue(item.Name, item.Value));
            // Both write callbacks share callbackDone and abortQueued. Interlocked.Exchange
            // returns the previous value, so only the first callback to set each flag acts on it.
            // For example, if both writes fail, the first one clears the pages and queues the
            // abort flow, and the second skips that step.
            int callbackDone = 0;
            int abortQueued = 0;

            // Controller and its device are checked again just before the write is issued. A null
            // here returns without invoking the callback.
            if ((Controller == null) || (Controller.Device == null))
            {
                return;
            }
                    Controller.AsyncIO.WriteAsync(new OperationContext(), data, (writeCompleted) =>
                    {
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status)))
                        {
                            Controller.ClearAllHotItems();
                        }
                        else
                        {
                            // The window is brought forward only when the status is an error,
                            // HandleErrorWarningMessages returns true and a parent window exists.
                            if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                            {
                                if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                                {
                                    IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }
                            // Leave is called on every failed completion of this write, even if
                            // the other write has already queued the abort flow.
                            Leave();
                            if ((Wizard != null) && (System.Threading.Interlocked.Exchange(ref abortQueued, 1) == 0))
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                            }
                        }
                        // Both success and failure reach this check, so this write invokes the
                        // callback unless the hot-item write has already failed and claimed the
                        // flag.
                        if (System.Threading.Interlocked.Exchange(ref callbackDone, 1) == 0)
                        {
                            callback.Invoke();
                        }
                        return;
                    });
                
            if (Controller.IsDirty)
            {
                // A good hot-item write clears the hot items and returns before the callback
                // check, so it never invokes the callback. Only its failure can.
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
                        // This failure path does not call Leave. It queues the abort flow only if
                        // the single-item write has not already done so.
                        if ((Wizard != null) && (System.Threading.Interlocked.Exchange(ref abortQueued, 1) == 0))
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    if (System.Threading.Interlocked.Exchange(ref callbackDone, 1) == 0)
                    {
                        callback.Invoke();
                    }
                    return ;
                });
            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // After the base cancel, the method is marked not aborted, the current path is removed
            // and CancelFlow is queued. Then the callback is invoked.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        #endregion
        
    }

}
