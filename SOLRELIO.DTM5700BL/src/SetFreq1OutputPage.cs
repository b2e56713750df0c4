/*
 * Drives a wizard page built around the SetFrequencyOutputScaling choice. Enter resets that choice
 * to false each time the page is shown. OnNext writes any other pending hot items, then reads the
 * choice back: true picks SafeMethodFlow and false picks FO3ScalingMethodOptionFlow. A failed
 * write reports device messages and queues Process_Abort_Flow. OnCancel clears all pages and
 * queues CancelFlow as a custom abort.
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
    class SetFreq1OutputPage : MethodPage
    {

        #region Constructor
        public SetFreq1OutputPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods
        public override void Enter()
        {
            base.Enter();

            // base.Enter runs first. Without a controller, the choice is not reset.
            if (Controller == null)
            {
                _Log.Error("SetFreq1OutputPage :: Enter : Controller is null");
                return;
            }

            DataItem item = Controller.GetItem("SetFrequencyOutputScaling");
            if (item != null)
            {
                // The choice starts at false on every entry, so moving on without changing it
                // leads to FO3ScalingMethodOptionFlow.
                item.SetValue(false);
            }
            else
            {
                _Log.Error("SetFreq1OutputPage :: OnNext : SetFrequencyOutputScaling value is Null");
                return;
            }
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // If any of these is null, OnNext logs and returns without invoking the callback.
            if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
            {
                _Log.Error("SetFreq1OutputPage :: OnNext : SetFrequencyOutputScaling value is Null");
                return;
            }

            // All routing sits inside this check. When the controller is not subscribable, OnNext
            // queues no path and does not invoke the callback.
            if (Controller.IsSubscribable)
            {
                
                // The scaling choice's hot state is cleared before IsDirty is read. Its value is
                // used afterwards only to pick the route.
                Controller.ClearHotItem("SetFrequencyOutputScaling");

                if (Controller.IsDirty)
                {
                    Controller.AsyncIO.WriteHotItemsAsync(0, (writeCompleted) =>
                    {
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status)))
                        {
                            Controller.ClearAllHotItems();
                            // The choice is read after the write completes. True gives
                            // SafeMethodFlow. False, or a null Value (which Convert.ToBoolean
                            // turns into false), gives FO3ScalingMethodOptionFlow.
                            DataItem scalingItem = Controller.GetItem("SetFrequencyOutputScaling");
                             if ((scalingItem != null) && (Convert.ToBoolean(scalingItem.Value)))
                            {
                                Wizard.AddMethodPath("SafeMethodFlow");
                                Controller.ClearAllHotItems();
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.AddMethodPath("FO3ScalingMethodOptionFlow");
                                callback.Invoke();
                            }
                        }
                        else
                        {
                            // Device messages are shown only for an error status. The window comes
                            // forward only when they are handled and a parent window exists.
                            if ((writeCompleted != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)) && (Controller != null))
                            {
                                if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                                {
                                    IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }
                            // On failure, the callback is invoked only when Wizard is present,
                            // after the pages are cleared and the abort flow is queued.
                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                        return ;
                    });

                }
                else
                {
                    // With nothing pending, the same true/false choice is made at once, without a
                    // write.
                    DataItem scalingItem = Controller.GetItem("SetFrequencyOutputScaling");
                    if ((scalingItem != null) && (Convert.ToBoolean(scalingItem.Value)))
                    {
                        Wizard.AddMethodPath("SafeMethodFlow");
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        Wizard.AddMethodPath("FO3ScalingMethodOptionFlow");
                        callback.Invoke();
                    }
                }
            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Cancel marks a custom method abort and removes all pages, not just the current path.
            // It then queues CancelFlow and invokes the callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();

        }

        #endregion

    }

}
