/*
 * Writes pending edits when Next is pressed and only then lets the wizard continue; the buttons
 * stay disabled while the write runs. A failed write reports the errors and switches the wizard to
 * Process_Abort_Flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// This page is used to set the meter altitude.
    /// </summary>
    internal class MeterAltitudePage : MethodPage
    {
        public MeterAltitudePage(ILogger logger) : base(logger)
        { }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            Wizard.SetButtonState(MethodPageButtonState.VisibleDisabled);

            // With no pending edits nothing is written, and the page continues at once.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // A null response returns without invoking the callback, so the wizard stays
                    // on this page with its buttons disabled.
                    if (Controller == null || Controller.Device == null || writeCompleted == null)
                        return;

                    if (StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Debug("MeterAltitudePage :: Elevation_Knw_Density : Write is sucessfull");

                        Wizard.SetButtonState(MethodPageButtonState.VisibleEnabled);
                        // Hot items are cleared only after a good write, so a failed write keeps
                        // them.
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        _Log.Debug("MeterAltitudePage :: Elevation_Knw_Density : Write is failed");

                        bool errorMsg = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (errorMsg && Controller.ParentWindow != null)
                        {
                            System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hWnd);
                        }

                        // With no wizard, the callback is not invoked and the buttons remain
                        // disabled.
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
                Wizard.SetButtonState(MethodPageButtonState.VisibleEnabled);
                callback.Invoke();
            }
        }

        /// <summary>
        /// Unlike LocateDevice, this does not call base.OnCancel. It clears the abort flag and
        /// replaces the current path with CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
