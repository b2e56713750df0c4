/*
 * Handles one page of a wizard method that writes the user's pending edits (hot items) to the
 * device before moving on. When Next is pressed, the edits are checked against their input masks,
 * the buttons are disabled, and any dirty items are written asynchronously. A good write clears
 * the hot items and advances; a failed write replaces the remaining pages with an abort path.
 * Cancel swaps the current path for a cancel flow, and re-entering the page refreshes one damping
 * item.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class PrimaryMAOPage : MethodPage
    {
        public PrimaryMAOPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // A special enabled state is used here, also restored after a rejected entry and on
            // ReEnter.
            Wizard.SetButtonState(MethodPageButtonState.VisibleEnabledSpecial);
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard does not advance and the button
            // state is left untouched.
            if (Controller == null || Controller.Device == null)
                return;

            // True means at least one edit fails its input mask, so nothing is written.
            bool invalidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (invalidHotItemsExist)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIO.Common.SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);

                if (Controller.ParentWindow != null)
                {
                    // Brings the parent popup back to the foreground once the warning dialog has
                    // been shown.
                    System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWnd);
                }
                Wizard.SetButtonState(MethodPageButtonState.VisibleEnabledSpecial);

                return;
            }

            // The buttons stay disabled until the write callback or the no-write branch enables
            // them again, so Next cannot start a second write meanwhile.
            Wizard.SetButtonState(MethodPageButtonState.VisibleDisabled);

            if (Controller.IsDirty)
            {
                // Unlike MeterAltitudePage this write passes 0 rather than 1.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate (WriteResponse writeCompleted)
                {
                    // If the controller or device is gone, or no response arrived, nothing else
                    // runs: the callback is skipped and the buttons stay disabled.
                    if (Controller == null || Controller.Device == null || writeCompleted == null)
                        return;

                    if (StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Debug("PrimaryMAOPage :: maOutput1Page : Write is sucessfull");

                        // The order matters here: the buttons are enabled, then the hot items are
                        // cleared so they are not written again, and only then does the wizard
                        // advance.
                        Wizard.SetButtonState(MethodPageButtonState.VisibleEnabled);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        _Log.Debug("PrimaryMAOPage :: maOutput1Page : Write is failed");

                        bool errorMsg = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (errorMsg && Controller.ParentWindow != null)
                        {
                            System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hWnd);
                        }

                        // With no wizard, the callback is never invoked and the buttons remain
                        // disabled.
                        if (Wizard != null)
                        {
                            // All pending pages are dropped and the abort path is queued, so the
                            // callback leads into the abort flow instead of the next page.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }

                    }
                });
            }
            else
            {
                // Here the callback runs before the buttons are re-enabled, the reverse of the
                // write path.
                callback.Invoke();
                Wizard.SetButtonState(MethodPageButtonState.VisibleEnabled);
            }
        }

        public override void ReEnter()
        {
            if (Controller == null || Controller.Device == null)
                return;

            base.ReEnter();
            _Log.Debug("PrimaryMAOPage :: maOutput1Page : ReEnter");

            Wizard.SetButtonState(MethodPageButtonState.VisibleEnabledSpecial);

            ItemCollection items = new ItemCollection();
            items.Add(new Item("AddedDampingOnPrimaryMaOutput"));
            // Re-reads the added damping value when the page is shown again, since a later page
            // may have changed it.
            Controller.RefreshAsync(items, 0);

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancelling resets the abort flag and does not write any pending edits before the
            // cancel path is queued.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
