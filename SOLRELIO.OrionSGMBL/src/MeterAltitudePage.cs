/*
 * Writes the page's pending edits when the user presses Next. If the controller is dirty, its hot
 * items are written asynchronously. On a good status the hot items are cleared and the wizard
 * advances. On any other status the device's messages are shown and the wizard switches to the
 * abort flow. With nothing dirty, the page advances at once.
 */
namespace SOLRELIO.OrionSGMBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
using SOLRELIO.DTM;

    class MeterAltitudePage : SOLRELIO.Controls.MethodPage

    {
        public MeterAltitudePage (ILogger logger) : base (logger)
        {
        }

        public override void OnNext (SOLRELIO.UI.LoadNextCallback callback)
        {

            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return ;
            }

            // Next is disabled before any write and re-enabled only on success or when there is
            // nothing to write.
            this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.NextOff);

            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, delegate (SOLRELIO.Client.WriteResponse writeCompleted)
                {
                    // A null write result returns without invoking the callback, so the wizard
                    // stays on this page.
                    if ((this.Controller == null) || this.Controller.Device == null || writeCompleted == null)
                    {
                        return ;
                    }

                    if (SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status) == true)
                    {
                        _Log.Debug("MeterAltitudePage :: Elevation_Knw_Density : Write is sucessfull");
                        this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Next);
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        _Log.Debug("MeterAltitudePage :: Elevation_Knw_Density : Write is failed");

                        if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }

                        // A failed write drops all queued pages and routes to Process_Abort_Flow.
                        if (this.Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                });
            }
            else
            {

                this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Next);
                callback.Invoke();
            }
        }

        ///<summary>
        ///To handle the OnCancel page flow
        ///</summary>        
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Cancel does not call the base OnCancel. It resets IsMethodAborted and swaps only the
            // current path for CancelFlow.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }
    }
}
