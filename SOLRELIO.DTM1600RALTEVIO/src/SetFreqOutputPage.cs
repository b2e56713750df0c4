/*
 * Handles frequency output scaling. Entering the page resets the SetFrequencyOutputScaling item to
 * false. On Next, the item's current value chooses between the safe method flow and the scaling
 * option flow, and pending edits are written before advancing. A write that is not good replaces
 * all queued pages with the abort flow. Cancel marks a custom abort and replaces every queued page
 * with the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    //// Class Name    :  SetFreqOutputPage
    //// Description   :  Custom Method instance MethodPage class 
    class SetFreqOutputPage : MethodPage
    {
        // Constructor
        public SetFreqOutputPage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
            if (Controller == null)
            {
                _Log.Error("SetFreqOutputPage :: OnNext : Controller value is NULL");
                return;
            }
            DataItem setFrequencyOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
            if (setFrequencyOutputScaling != null)
            {        
                // Reset on every entry, so a true value seen on Next must come from a change made
                // after entering the page.
                setFrequencyOutputScaling.SetValue(false);
            }
            else
            {
                _Log.Error("SetFreqOutputPage :: Enter : SetFrequencyOutputScaling value is NULL");
            }
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("SetFreqOutputPage :: OnNext : Verification value is NULL");
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("SetFreqOutputPage :: OnNext : Wizard is NULL");
                return;
            }

                DataItem setFrequencyOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
                // When the item converts to true, the safe method flow is queued and pending edits
                // are discarded before the write check below. Otherwise, the scaling option flow
                // is queued.
                if (setFrequencyOutputScaling != null && System.Convert.ToBoolean(setFrequencyOutputScaling.Value))
                {
                    Wizard.AddMethodPath("SafeMethodFlow");
                    Controller.ClearAllHotItems();
                }
                else
                {
                    Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                }

                // Writing and advancing happen only when the controller is subscribable.
                if (Controller.IsSubscribable)
                {
                    if (Controller.IsDirty)
                    {
                        Controller.AsyncIO.WriteHotItemsAsync(0, (WriteResponse writeCompleted) =>
                        {
                            // Checked again because this callback runs after the write completes.
                            if (Wizard == null || Controller == null)
                            {
                                _Log.Error("SetFreqOutputPage :: OnNext : Wizard is NULL");
                                return;
                            }

                            if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                            {
                                Controller.ClearAllHotItems();
                                _Log.Info("SetFreqOutputPage :: OnNext :Write value is Successful");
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
                            // Error, null and other non-good outcomes all drop the queued pages in
                            // favor of the abort flow, and the callback is then called once.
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
                    }
                }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
            {
                _Log.Error("SetFreqOutputPage :: OnCancel : Wizard is NULL");
                return;
            }

            // Remove any paths which are present and move to final cancel path
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
