/*
 * Wizard page shown after the discrete output 3 settings. OnNext first refuses to advance while
 * any hot item fails its input mask. It then queues either DiscreteFS3Flow or SafeMethodFlow,
 * chosen from DiscreteOutput2Assignment, and writes pending hot items when the controller is
 * dirty. A good write clears them and continues, and any other reply replaces all queued pages
 * with the abort flow. OnCancel swaps the current path for CancelFlow.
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
    internal class IODiscreteOutput3DPage : MethodPage
    {
         public IODiscreteOutput3DPage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Override

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Leaves without calling callback, so the page stays where it is.
            if(Controller == null || Controller.Device == null)
            {
                _Log.Error("IODiscreteOutput3DPage :: OnNext :Verification value is Null");
                return;
            }
            // Validation comes before any path is queued, so an invalid entry changes nothing in
            // the wizard.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parentHandle);
                }
                // Next is re-enabled and callback is not called, so the user stays on the page to
                // correct the entry.
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // The routing value is DiscreteOutput2Assignment; a missing item logs and leaves
            // without advancing.
            DataItem discreteOutput2Item = Controller.GetItem("DiscreteOutput2Assignment");
            if (discreteOutput2Item == null)
            {
                _Log.Error("IODiscreteOutput3DPage :: OnNext : DiscreteOutput3Assignment value is Null");
                return;
            }
            //Check if the OP2 is Feed Stock Out -- then GO to FeedStockAlarm flow.
            if (Convert.ToInt16(discreteOutput2Item.Value) == 101)
            {
                // A null value converts to 0 and goes to SafeMethodFlow; only 101 selects this
                // path.
                Wizard.AddMethodPath("DiscreteFS3Flow");
            }
            else
            {
                Wizard.AddMethodPath("SafeMethodFlow");
            }


            if (Controller.IsDirty)
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    // The check runs again in the delegate because the write completes later;
                    // callback is skipped if it fails.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("IODiscreteOutput3DPage :: OnNext :Verification value is Null");
                        return;
                    }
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
                    // Reached for every non-good reply; the queued path is dropped and
                    // Process_Abort_Flow runs instead.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            else
            {
                // There are no pending changes, so the queued path is entered without a write.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }

        /// <summary>
        /// Clears IsMethodAborted, removes only the current path and continues into CancelFlow.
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
