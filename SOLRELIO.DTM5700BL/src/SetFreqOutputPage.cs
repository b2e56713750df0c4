/*
 * Handles the page that asks whether to set frequency output scaling. Entering the page resets
 * SetFrequencyOutputScaling to false. When the controller is subscribable, Next removes that item
 * from the pending hot items and writes any others. It then reads the item's value and replaces
 * all queued pages with SafeMethodFlow when the value is true, or FO2ScalingMethodOptionFlow when
 * it is false. A failed write routes to Process_Abort_Flow, and Cancel abandons the method with
 * CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    class SetFreqOutputPage : MethodPage
    {
        #region Constructor
        public SetFreqOutputPage(ILogger logger)
            : base(logger)
        {

            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void Enter()
        {

            // The reset runs after base.Enter, so every entry to the page starts from false.
            base.Enter();

            if (Controller == null) { _Log.Error("ChannelBPage :: OnNext : Controller value is NULL"); return; }

            // reset value to false
            Data.DataItem SetFrequencyOutputScaling = Controller.GetItem("SetFrequencyOutputScaling");
            if (SetFrequencyOutputScaling != null)
            {
                SetFrequencyOutputScaling.SetValue(false);
            }
            else
            { _Log.Error("SetFreqOutputPage :: Enter : SetFrequencyOutputScaling value is NULL"); }

        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { _Log.Error("SetFreqOutputPage :: OnNext : Verification value is NULL"); return; }

            if (Wizard == null) { _Log.Error("SetFreqOutputPage :: OnNext : Wizard is NULL"); return; }

            // When the controller is not subscribable, nothing happens: there is no write, no new
            // path and no callback.
            if (Controller.IsSubscribable)
            {
                // Dropping the scaling flag from the pending hot items keeps it out of the write
                // below. Its value is used only to pick the next path.
                Controller.ClearHotItem("SetFrequencyOutputScaling");

                if (Controller.IsDirty)
                {
                    Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                    {
                        if (Wizard == null) { _Log.Error("SetFreqOutputPage :: OnNext : Wizard is NULL"); return; }

                        if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            Controller.ClearAllHotItems();
                            _Log.Info("SetFreqOutputPage :: OnNext :Write value is Successful");
                            // The branch reads the item's Value. Convert.ToBoolean returns false
                            // for null, which selects FO2ScalingMethodOptionFlow.
                            DataItem Item = Controller.GetItem("SetFrequencyOutputScaling");

                            if (Item != null && Convert.ToBoolean(Item.Value))
                            {
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("SafeMethodFlow");
                                    this.Controller.ClearAllHotItems();
                                    callback.Invoke();
                                }
                            }
                            else
                            {
                                if (Wizard != null)
                                {
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                                    callback.Invoke();
                                }
                            }
                        }
                        else
                        {
                            // If the error handler reports that it handled the error and a parent
                            // window exists, that window is brought to the front before aborting.
                            if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                            {
                                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }

                            if (Wizard != null)
                            {
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                }
                else
                {
                    // Nothing was dirty, so the same path choice is made from the item's current
                    // value without a write.
                    if (Controller == null || Wizard == null) { return; }

                    DataItem Item = Controller.GetItem("SetFrequencyOutputScaling");
                    if (Item != null && Convert.ToBoolean(Item.Value))
                    {
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("SafeMethodFlow");
                            this.Controller.ClearAllHotItems();
                            callback.Invoke();
                        }
                    }
                    else
                    {
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
                            callback.Invoke();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsCustomMethodAbort and drops all queued pages before queuing CancelFlow, which
        /// abandons the whole method.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            if (Wizard == null) { _Log.Error("SetFreqOutputPage :: OnCancel : Wizard is NULL"); return; }
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();        // cancel All Path
        }
        #endregion
    }
}
