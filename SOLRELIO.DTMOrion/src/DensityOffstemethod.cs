/*
 * Wizard page that checks the user's edits, writes them to the device on Next, and then ends the
 * method. Invalid entries stop Next with a warning dialog and leave the user on the page. A good
 * write clears the hot items and advances the wizard; an error status, any other status, or a null
 * response leaves the page and sends the wizard into Process_Abort_Flow. With no pending edits,
 * the buttons are made read-only and the wizard advances. Enter sets the buttons to Normal, and
 * Cancel routes to CancelFlow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using System.ComponentModel;
using Drawing = System.Drawing;
using DateTime = System.DateTime;

namespace SOLRELIO.DTMOrion
{
    class DensityOffstemethod : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public DensityOffstemethod(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// When user clicks next buiton , this API will be called
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device, Next returns without invoking callback.
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }
            // Input-mask checks run before any write, so nothing is written while any hot item is
            // invalid.
            bool invalidHotItemsExist = this.Controller.IsInValidHotItemsExist();
            if (invalidHotItemsExist)
            {
                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (this.Controller.ParentWindow != null)
                {
                    IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(wnd);
                }
                // Buttons return to Normal and callback is not invoked, so the user can correct
                // the input on this page.
                this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                return;
            }
            else
            {
                this.Wizard.SetButtonState(MethodPageButtonState.Disabled);
                if (this.Controller.IsDirty)
                {
                    IAsyncIO asyncIO = this.Controller.AsyncIO;
                    int priority = 1;

                    // The write uses priority 1, and the result is handled in the callback below.
                    asyncIO.WriteHotItemsAsync(priority, (writeCompleted) =>
                    {
                        if (this.Controller == null || this.Controller.Device == null)
                        {
                            return;
                        }
                        // Only a non-null response with a good status advances on the current
                        // path. This branch returns before the abort handling below.
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Debug("DensityOffstemethod :: DensityOffstemethodpage : Write is sucessfull");
                            this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                            this.Controller.ClearAllHotItems();
                            callback.Invoke();
                            return;
                        }
                        else if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            _Log.Debug("DensityOffstemethod :: DensityOffstemethodpage : Write is failed");
                            bool writeFailMsgShown = this.Controller.HandleErrorWarningMessages(writeCompleted);
                            if (writeFailMsgShown)
                            {
                                if (this.Controller.ParentWindow != null)
                                {
                                    IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(wnd);
                                }
                            }
                        }//End of Else
                        // Reached for an error status, for a status that is neither good nor
                        // error, and for a null response. The page is left, the remaining pages
                        // are dropped and IsCustomMethodAbort is set before Process_Abort_Flow is
                        // queued.
                        if (this.Wizard != null)
                        {
                            // UpdateSelectedImages only calls base.Leave, so the page's leave
                            // handling runs before its pages are removed.
                            UpdateSelectedImages();
                            this.Wizard.RemoveAllPages();
                            this.Wizard.IsCustomMethodAbort = true;
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    });
                }
                else
                {
                    // With nothing to write, the buttons are set to ReadOnly rather than Normal
                    // before the wizard advances.
                    this.Wizard.SetButtonState(MethodPageButtonState.ReadOnly);
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// On entering of Page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Each time the page is entered, the buttons are set back to Normal, replacing the
            // Disabled or ReadOnly state left by an earlier Next.
            this.Wizard.SetButtonState(MethodPageButtonState.Normal);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Runs the base page's Leave handling; it does nothing else.
        /// </summary>
        private void UpdateSelectedImages()
        {
            base.Leave();
        }
    }
}
