/*
 * Drives a wizard page built around the SetFrequencyInputScaling choice. Enter resets the choice
 * to false, and OnNext reads it back. When the choice is true, OnNext writes the
 * FrequencyInputUnitCode and FrequencyInputKFactor user values in a priority-1 write and routes to
 * SafeMethodFlow. When it is false, OnNext writes any pending hot items and routes to
 * FO4ScalingMethodOptionFlow. A failed write with an error status reports device messages and
 * queues Process_Abort_Flow. OnCancel clears all pages and queues CancelFlow as a custom abort.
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
    class SetFreq2OutputPage : MethodPage
    {
        #region Constructor
        public SetFreq2OutputPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void Enter()
        {
            base.Enter();

            // Without a controller or device, Enter returns without resetting the choice or
            // logging.
            if ((Controller == null) || (Controller.Device == null))
            {
                return;
            }

            DataItem item = Controller.GetItem("SetFrequencyInputScaling");
            if (item != null)
            {
                // The choice is reset on every entry, so leaving it unchanged leads to the false
                // route in OnNext.
                item.SetValue(false);
            }
            else
            {
                _Log.Error("SetFreq2OutputPage :: Enter : SetFrequencyInputScaling value is Null");
            }
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("SetFreq2OutputPage :: OnNext : Verification value is Null");
                return;
            }

            DataItem item = Controller.GetItem("SetFrequencyInputScaling");
            // A missing item or a null Value returns without queuing a path or invoking the
            // callback.
            if (item == null || item.Value == null)
            {
                return;
            }
            // Convert.ToBoolean decides the route. True writes the two input settings below; false
            // falls through to the hot-item branch.
            if (Convert.ToBoolean(item.Value))
            {
                ItemValueCollection data = new ItemValueCollection();
                // The two items are written by name with their UserValue rather than their Value.
                DataItem UnitCode = Controller.GetItem("FrequencyInputUnitCode");
                DataItem Kfactor = Controller.GetItem("FrequencyInputKFactor");
                data.Add(new ItemValue(UnitCode.Name, UnitCode.UserValue));
                data.Add(new ItemValue(Kfactor.Name, Kfactor.UserValue));

                // Priority 1 is set on the OperationContext of this write.
                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, data, (writeCompleted) =>
                {
                    if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status)))
                    {
                        Controller.ClearAllHotItems();
                        if (Wizard != null)
                        {
                            // On success, the pages are removed and SafeMethodFlow is queued
                            // before the callback. If Wizard is null, the callback is not invoked.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("SafeMethodFlow");
                            callback.Invoke();
                        }
                    }
                    else
                    {
                        // Only an error status reaches the abort branch. A null result, or a
                        // status that is neither good nor an error, invokes no callback.
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                        {
                            if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                            {
                                IntPtr mes = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(mes);
                            }
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    }
                    return ;
                });

                // Routing to the safe method flow happens once the write above has succeeded.
                return;
            }
            
            // Only a false choice reaches this block.
            if (Controller.IsSubscribable)
            {

                // The false route continues here only when the controller is subscribable.
                // Otherwise OnNext ends without queuing a path or invoking the callback.
                if (Controller.IsDirty)
                {
                    Controller.AsyncIO.WriteHotItemsAsync(0, (writeCompleted) =>
                    {
                        // A good hot-item write clears the hot items. If Wizard is present, it
                        // then queues FO4ScalingMethodOptionFlow and invokes the callback.
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status)))
                        {
                            Controller.ClearAllHotItems();
                            if (Wizard != null)
                            {
                                Wizard.AddMethodPath("FO4ScalingMethodOptionFlow");
                                callback.Invoke();
                            }
                        }
                        else
                        {
                            // As in the true branch, only an error status shows messages, queues
                            // Process_Abort_Flow and invokes the callback.
                            if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                            {
                                if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                                {
                                    IntPtr mes = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(mes);
                                }
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                    callback.Invoke();
                                }
                            }
                        }
                        return ;
                    });
                }
                else
                {
                    // With nothing pending the false choice moves on here; a true choice has
                    // returned above.
                    Wizard.AddMethodPath("FO4ScalingMethodOptionFlow");
                    callback.Invoke();
                }
            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Cancel marks a custom method abort and removes all pages. It then queues CancelFlow
            // and invokes the callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        #endregion
    }

}
