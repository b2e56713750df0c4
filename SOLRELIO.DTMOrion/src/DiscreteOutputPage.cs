/*
 * Writes the values edited on the page to the device when Next is pressed and routes the wizard by
 * the outcome. OnNext first stops on any edit that fails its input mask, showing a dialog and
 * re-enabling the buttons. Otherwise it disables the buttons and, if edits are pending, writes
 * them asynchronously: on success it clears them and continues, and on failure it switches to the
 * abort flow. With nothing pending it continues at once. Enter and ReEnter only enable the
 * buttons, and OnCancel replaces the current path with the cancel flow.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    class DiscreteOutputPage : MethodPage
    {
        public DiscreteOutputPage(ILogger logger) : base(logger)
        {
            _Log = logger;
            System.Diagnostics.Debug.WriteLine("DiscreteOutputPage");
        }

        public override void Enter()
        {
            base.Enter();
            this.Wizard.SetButtonState(MethodPageButtonState.Enable);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext >>>");
            if (Controller == null || Controller.Device == null)
                return;

            // Checked before any write so no value with a mask mismatch is sent. The callback is
            // not invoked, so the user stays on the page.
            bool isCheckInputMask = Controller.IsInValidHotItemsExist();
            if (isCheckInputMask)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Enable);
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.Disable);
            // When IsDirty is false no write is made and the page moves on immediately.
            if (Controller.IsDirty)
            {
                System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext-Controller.IsDirty");
                IAsyncIO asyncIOProvider = Controller.AsyncIO;
                int priority = 1;
                Client.DeviceWriteCallback asyncWriteCallback = null;

                asyncWriteCallback = new Client.DeviceWriteCallback((Client.WriteResponse writeCompleted) =>
                {
                    if (Controller == null || Controller.Device == null || writeCompleted == null)
                        return;

                    // Any status that is not good, warnings included, takes the failure path.
                    if (Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Debug("DiscreteOutputPage :: DOPage : Write is sucessfull");
                        Wizard.SetButtonState(MethodPageButtonState.Enable);
                        // Pending edits are cleared only after a good write, so a failed write
                        // leaves them in place.
                        Controller.ClearAllHotItems();
                        System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext-IfCalling Callback");
                        callback();
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext-Else");
                        _Log.Debug("DiscreteOutputPage :: DOPage : Write is failed");
                        bool result = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (result && Controller.ParentWindow != null)
                        {

                            System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                        }

                        if (Wizard != null)
                        {
                            // On failure the wizard's pages are replaced by the abort flow and the
                            // callback still runs to move into it. With no wizard the callback is
                            // skipped.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                });

                // The write is queued at priority 1, and OnNext returns before the response
                // arrives.
                asyncIOProvider.WriteHotItemsAsync(priority, asyncWriteCallback);

            }
            else
            {
                // Here the callback runs before the buttons are enabled, the reverse of the order
                // on the write path.
                callback();
                System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext-Controller.IsDirty -Else");
                Wizard.SetButtonState(MethodPageButtonState.Enable);
            }
            System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::OnNext <<<");
        }


        public override void ReEnter()
        {
            base.ReEnter();
            System.Diagnostics.Debug.WriteLine("DiscreteOutputPage::ReEnter");

            Wizard.SetButtonState(MethodPageButtonState.Enable);

        }

        /// <summary>
        /// Cancelling here resets IsMethodAborted and removes only the current method path rather
        /// than all pages. It does not call the base OnCancel.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
