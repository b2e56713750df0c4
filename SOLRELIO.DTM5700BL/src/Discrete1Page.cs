/*
 * Handles Next and Cancel on a wizard page for discrete output 1. OnNext picks DiscreteFSFlow when
 * DiscreteOutput1Assignment reads 101 and SafeMethodFlow otherwise. It then writes pending hot
 * items only if the controller is dirty, and calls callback once on every path that passes its
 * guards. OnCancel removes the current method path and adds CancelFlow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    ///<summary>
    ///Discrete1Page 
    ///</summary>
    internal class Discrete1Page : MethodPage
    {
        #region Constructors

        public Discrete1Page(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Overrides
       
        public override void OnNext(LoadNextCallback callback)
        {
            // Both guards log and return without calling callback.
            if (this.Wizard == null)
            {
                _Log.Error("Discrete1Page :: OnNext : Wizard is NULL");
                return;
            }
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("Discrete1Page :: OnNext : Verification value is Null");
                return;
            }
            DataItem discreteAsssignmentDataItem = Controller.GetItem("DiscreteOutput1Assignment");
            // A missing item also selects SafeMethodFlow. Convert.ToInt16 throws for a value
            // outside the Int16 range or one that cannot convert to a number.
            if (discreteAsssignmentDataItem != null && Convert.ToInt16(discreteAsssignmentDataItem.Value) == 101)
            {
                this.Wizard.AddMethodPath("DiscreteFSFlow");
            }
            else
            {
                this.Wizard.AddMethodPath("SafeMethodFlow");
            }
            
            // The flow path is added before the write. A failed write replaces it with
            // Process_Abort_Flow through RemoveAllPages.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    // On success, hot items are cleared and the method returns right after
                    // callback, so the failure steps below do not run.
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("Discrete1Page :: OnNext :Write value is Successful");
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                    }
                    // Any failure, including a null response, ends here with the abort flow and a
                    // single callback.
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
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            if (this.Wizard == null)
            {
                _Log.Error("ChannelBModePage :: OnCancel : Wizard is NULL");
                return;
            }
            // Clears IsMethodAborted and removes only the current method path, so earlier pages
            // stay, unlike ChannelBModePage.OnCancel.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
