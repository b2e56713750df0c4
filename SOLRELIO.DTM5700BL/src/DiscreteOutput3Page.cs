/*
 * Handles the Next and Cancel steps of a wizard page that routes on DiscreteOutput1Assignment.
 * OnNext queues DiscreteFSFlow when that value is 101 and SafeMethodFlow otherwise, then writes
 * any pending hot items. The callback follows a good write, or a failed one once
 * Process_Abort_Flow has been queued. Button state is never touched here. OnCancel swaps the
 * current path for CancelFlow.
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
    class DiscreteOutput3Page : MethodPage
    {
        #region Constructor
        public DiscreteOutput3Page(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // If Controller or its device is null, OnNext logs and returns without invoking the
            // callback.
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("DiscreteOutput3Page :: OnNext : Verification value is Null");
                return;
            }

            DataItem item = Controller.GetItem("DiscreteOutput1Assignment");
            // A value of 101 selects DiscreteFSFlow. A value of 100, a null Value (converted to 0)
            // or a missing item selects SafeMethodFlow.
            if ((item != null) && (Convert.ToInt16(item.Value) == 101))
            {
                Wizard.AddMethodPath("DiscreteFSFlow");
            }
            else
            {
                Wizard.AddMethodPath("SafeMethodFlow");//Safe Method
            }

            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) =>
                {
                    // A good write clears the hot items and invokes the callback with the route
                    // chosen above.
                    if (writeCompleted != null && Controller != null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                        callback.Invoke();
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
                        // When a write fails, the callback is invoked only if Wizard is present,
                        // after the pages are cleared and Process_Abort_Flow is queued. A failure
                        // with no wizard leaves the callback uninvoked.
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
                // With nothing pending, the callback is invoked at once with the path queued
                // above.
                callback.Invoke();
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
