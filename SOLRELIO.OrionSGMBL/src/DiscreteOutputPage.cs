/*
 * Runs one wizard page that checks the pending edited values, writes them to the device
 * asynchronously and then either moves on or switches the wizard to an abort path. Enter and
 * ReEnter enable Next. OnNext first rejects invalid entries with a warning dialog. It then starts
 * the write, and on success clears the pending edits before calling the callback. Cancel swaps the
 * current method path for a cancel flow. Every member works through the Controller and Wizard
 * provided by the base page.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Page for the discrete output. It writes edited values and aborts if the device rejects them.
    /// </summary>
    internal class DiscreteOutputPage : MethodPage
    {
        public DiscreteOutputPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null)
                return;

            // Invalid entries show a warning and refocus the parent window. The user stays on the
            // page with Next enabled, and nothing is written.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Navigation is set to Back while the write is pending. Only the success path sets
            // Next again.
            Wizard.SetButtonState(MethodPageButtonState.Back);
            // When nothing has been edited the callback runs without a write.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(ExecutionMode.Edge, (writeCompleted) =>
                    {
                        // If the controller, the device or the result is missing, the result is
                        // dropped and the callback never runs.
                        if (Controller == null || Controller.Device == null || writeCompleted == null)
                            return;
                        // Any status other than good is handled as a rejection.
                        if (StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Debug("DiscreteOutputPage :: DOPage : Write is sucessfull");
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            // Edits are cleared only after the device accepts them and before the
                            // callback moves on.
                            Controller.ClearAllHotItems();
                            callback();
                        }
                        else
                        {
                            _Log.Debug("DiscreteOutputPage :: DOPage : Write is failed");
                            // The parent window is brought back to the front only when this
                            // returns true.
                            if (Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                                }
                            }

                            if (Wizard != null)
                            {
                                // The remaining pages are removed and the abort path is queued, so
                                // the callback leads into the abort flow instead of the next page.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");

                                callback();
                            }
                        }
                    });
            }
            else
            {
                // The callback runs before Next is set here, the reverse of the order on the
                // success path.
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }

        public override void ReEnter()
        {
            base.ReEnter();
            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The abort flag is cleared, and "CancelFlow" replaces the current path before the
            // callback continues there.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
