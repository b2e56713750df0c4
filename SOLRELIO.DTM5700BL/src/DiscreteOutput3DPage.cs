/*
 * Handles the Next and Cancel steps of a wizard page that routes on DiscreteOutput3Assignment.
 * OnNext queues DiscreteFS3Flow or SafeMethodFlow from that value. If the controller is dirty, it
 * writes the pending hot items before invoking the wizard callback. A failed write reports device
 * messages and queues Process_Abort_Flow instead. OnCancel swaps the current path for CancelFlow.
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
    class DiscreteOutput3DPage : MethodPage
    {
        #region Constructor
        public DiscreteOutput3DPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Only Controller and its device are checked. If either is null, OnNext logs and
            // returns without invoking the callback.
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("DiscreteOutput3DPage :: OnNext : Verification value is Null");
                return;
            }
            
            DataItem item = Controller.GetItem("DiscreteOutput3Assignment");
            // Convert.ToInt16 turns a null Value into 0. So a null Value, a missing item or any
            // number other than 101 takes SafeMethodFlow, and only 101 takes DiscreteFS3Flow.
            if ((item != null) && (Convert.ToInt16(item.Value) == 101))
            {
                Wizard.AddMethodPath("DiscreteFS3Flow");
            }
            else
            {
                Wizard.AddMethodPath("SafeMethodFlow");//Safe Method
            }

            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) =>
                {
                    if (writeCompleted != null && Controller != null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        // On success, the buttons are enabled and the hot items cleared before the
                        // callback is invoked.
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // Device messages are shown only for an error status. The window comes
                        // forward only when they are handled and a parent window exists.
                        if ((writeCompleted != null) && (Controller != null) && (SOLRELIO.Common.StatusCode.IsError(writeCompleted.Status)))
                        {
                            if ((Controller.HandleErrorWarningMessages(writeCompleted) == true) && (Controller.ParentWindow != null))
                            {
                                IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }
                        // On failure, the callback is invoked only when Wizard is present, after
                        // the pages are cleared and Process_Abort_Flow is queued.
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
                // With nothing pending, the callback runs first and the buttons are enabled after
                // it.
                callback.Invoke();
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // After the base cancel, the method is marked not aborted, its current path is removed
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
