/*
 * Chooses the next method path from the discrete output 2 assignment, then writes any pending
 * edits before advancing. The path is queued first. A write that is not good therefore clears all
 * pages and substitutes the abort flow. Cancel clears the aborted flag and swaps only the current
 * path for the cancel flow.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class DiscreteOutput2Page : MethodPage
    {
        // Constructor
        public DiscreteOutput2Page(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("DiscreteOutput2Page :: OnNext : Verification value is Null");
                return;
            }

            DataItem channelOptionsDI = Controller.GetItem("DiscreteOutput2Assignment");
            // The value is converted to a 16-bit integer, and a value outside that range makes the
            // conversion throw. Only 101 queues DiscreteFS3Flow_1. Any other value, or a missing
            // item, queues SafeMethodFlow.
            if (channelOptionsDI != null && Convert.ToInt16(channelOptionsDI.Value) == 101)
            {
                Wizard.AddMethodPath("DiscreteFS3Flow_1");
            }
            else
            {
                Wizard.AddMethodPath("SafeMethodFlow");
            }

            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, (WriteResponse writeCompleted) =>
                {
                    if (Wizard == null)
                    {
                        _Log.Error("DiscreteOutput2Page :: OnNext : Wizard is NULL");
                        return;
                    }
                    // On a good write, the buttons are re-enabled and the pending edits cleared
                    // before advancing.
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                    }
                    // Error, null and other non-good outcomes all end here. Unlike the good
                    // branch, this path does not re-enable the buttons.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                    callback();
                });
            }
            else
            {
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            }


        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The callback is called even when there is no wizard, so cancellation always
            // continues.
            if (Wizard != null)
            {
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("CancelFlow");
            }
            callback();
        }
    }
}
