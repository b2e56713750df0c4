/*
 * Wizard page that decides where the method goes after discrete output 2 is set. OnNext picks the
 * next method path from DiscreteOutput2Assignment and the channel D license. It then writes
 * pending hot items if the controller is dirty. A successful write clears them and moves on, while
 * a failed write drops every queued page in favour of the abort flow. OnCancel replaces the
 * current path with the cancel flow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class IODiscreteOutput2Page : MethodPage
    {
        public IODiscreteOutput2Page(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Override

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Returns without calling callback, so the wizard does not advance.
            if(Controller == null || Controller.Device == null)
            {
                _Log.Error("IODiscreteOutput2Page :: OnNext :Verification value is Null");
                return;
            }
            DataItem discreteOutput2Item = Controller.GetItem("DiscreteOutput2Assignment");
            if (discreteOutput2Item == null)
            {
                _Log.Error("IODiscreteOutput2Page :: OnNext : DiscreteOutput2Assignment value is Null");
                return;
            }
            //Check if the OP2 is Feed Stock Out -- then GO to FeedStockAlarm flow.
            if (Convert.ToInt16(discreteOutput2Item.Value) == 101)
            {
                // Convert.ToInt16 turns a null value into 0, so only a value of 101 reaches this
                // call; a non-numeric string would throw.
                Wizard.AddMethodPath("DiscreteFS3Flow");
            }
            //Check for other features.
            else if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
            {
                Wizard.AddMethodPath("ChannelDFlow");
            }
            else
            {
                Wizard.AddMethodPath("ChannelDNotLicensedFlow");
            }
            // The path chosen above is queued before the write; if the write fails, RemoveAllPages
            // discards it in favour of the abort flow.
            if (Controller.IsDirty)
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("IODiscreteOutput2Page :: OnNext :Verification value is Null");
                        return;
                    }

                    // Success re-enables Next, clears the written hot items and continues into the
                    // queued path.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else 
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(parentHandle);
                        }
                    }
                    // Any non-good reply lands here, whether or not a message was shown: queued
                    // pages are replaced by Process_Abort_Flow and the wizard continues into it.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            else
            {
                // Nothing is pending to write, so the wizard continues straight away.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
                       
        }

        /// <summary>
        /// Replaces only the current method path with CancelFlow and clears IsMethodAborted before
        /// continuing.
        /// </summary>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
