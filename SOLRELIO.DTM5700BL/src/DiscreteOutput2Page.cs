/*
 * Handles the Next and Cancel steps of a wizard page that routes on DiscreteOutput2Assignment.
 * OnNext queues DiscreteFS3Flow or SafeMethodFlow depending on that value. If the controller is
 * dirty, it then writes the pending hot items: on success it re-enables the wizard buttons, on
 * failure it switches to Process_Abort_Flow. OnCancel replaces the current path with CancelFlow.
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
    class DiscreteOutput2Page : MethodPage
    {
        
        #region Constructor
        public DiscreteOutput2Page(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // If any of these is null, OnNext logs and returns without invoking the callback.
            if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
            {
                _Log.Error("DiscreteOutput2Page :: OnNext : Verification value is Null");
                return;
            }

            DataItem item = Controller.GetItem("DiscreteOutput2Assignment");
            // The value is converted to a 16-bit integer. A value of 101 routes to
            // DiscreteFS3Flow. Any other number takes SafeMethodFlow, as does a missing item or a
            // null Value, which Convert turns into 0.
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
                // The path is queued before the write. If the write fails, it is followed by
                // RemoveAllPages and the abort flow.
                Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) =>
                {
                    // If Wizard is null when the write completes, the handler returns without
                    // invoking the callback.
                    if (Wizard == null)
                    {
                        _Log.Error("DiscreteOutput2Page :: OnNext : Wizard is NULL");
                        return ;
                    }
                    if (writeCompleted != null && Controller != null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        // On success, the buttons are re-enabled and the hot items cleared before
                        // the callback is invoked.
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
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
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // All failure paths reach this line, so the callback is invoked whether or not
                    // a device error was shown.
                    callback.Invoke();
                    return ;
                });
            }
            else
            {
                
                // With nothing to write, the callback runs first and the buttons are enabled after
                // it.
                callback.Invoke();
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            }
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // After the base cancel, if a wizard is present, the method is marked not aborted and
            // the current path is swapped for CancelFlow. The callback is invoked in either case.
            base.OnCancel(callback);

            if (Wizard != null)
            {
                Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            }
            callback.Invoke();
        }

        #endregion

    }



}
