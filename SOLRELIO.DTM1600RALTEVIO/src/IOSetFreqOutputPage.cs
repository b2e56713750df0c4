/*
 * Wizard page where the user chooses whether to set frequency output scaling. Enter resets the
 * SetFrequencyOutputScaling choice to false each time the page opens. OnNext reads the choice back
 * and queues the channel C flow, licensed or unlicensed, when it is true, or the FO2 scaling flow
 * when it is false. It then starts a hot-item write when the controller is subscribable and
 * continues. Cancel drops every queued page in favour of CancelFlow.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class IOSetFreqOutputPage : MethodPage
    {
        public IOSetFreqOutputPage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Override

        /// <summary>
        /// Overrided Enter implementation, Before entering Method page defaultvalues will be loaded.
        /// </summary>
        public override void Enter()
        {
            // Base setup runs first; the reset below then replaces any choice left from an earlier
            // visit.
            base.Enter();
            if (Controller == null)
            {
                _Log.Error("IOSetFreqOutputPage :: Enter :Verification value is Null");
                return;
            }
            var frequencyOutputItem = Controller.GetItem("SetFrequencyOutputScaling");
            if (frequencyOutputItem != null)
            {
                frequencyOutputItem.SetValue(false);
            }
        }

        /// <summary>
        /// Selects the next flow from the frequency output scaling choice and writes pending values.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOSetFreqOutputPage :: OnNext :Verification value is Null");
                return;
            }
            var frequencyOutputItem = Controller.GetItem("SetFrequencyOutputScaling");
            if (frequencyOutputItem == null || frequencyOutputItem.Value == null)
            {
                _Log.Error("IOSetFreqOutputPage :: Controller : verification is failed.");
                return;
            }
            // Convert.ToBoolean accepts a bool or text such as "True"; other text would throw.
            if (Convert.ToBoolean(frequencyOutputItem.Value))
            {
                if (Controller.Device.IsFeatureEnabled("IsChannelCLicensed"))
                {
                    Wizard.AddMethodPath("ChannelCFlow");
                    // Hot items are cleared on both channel C branches before the write below, so
                    // only the false branch leaves pending edits for it to send.
                    Controller.ClearAllHotItems();
                }
                else
                {
                    Wizard.AddMethodPath("ChannelCNotLicensedFlow");
                    Controller.ClearAllHotItems();
                }
            }
            else
            {
                Wizard.AddMethodPath("FO2ScalingMethodOptionFlow");
            }
            // The write depends on IsSubscribable, not on IsDirty as on the other pages.
            if (Controller.IsSubscribable)
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("IOSetFreqOutputPage :: OnNext : Write value completed Successful");
                        return;
                    }
                    else if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(parentHandle);
                        }
                    }
                    // Any non-good reply replaces all queued pages with Process_Abort_Flow and
                    // calls callback from inside the delegate.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            // Called right after the write starts, without waiting for it, so the wizard moves to
            // the queued path while the write is still pending.
            callback();
          
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Unlike the pages that remove only the current path, this sets IsCustomMethodAbort
            // and clears every queued page before CancelFlow.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
