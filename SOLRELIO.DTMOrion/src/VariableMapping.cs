/*
 * Wizard page for variable mapping that writes pending edits to the device when Next is pressed.
 * Enter and ReEnter leave only Cancel shown. OnNext disables all buttons, writes any hot items
 * asynchronously, and either continues or switches the wizard to Process_Abort_Flow on failure.
 * OnCancel replaces the current path with CancelFlow. Both OnNext and OnCancel finish by calling
 * the supplied callback once the wizard's path and buttons are set, except when OnNext finds no
 * controller or device.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using System;
using System.Diagnostics;

namespace SOLRELIO.DTMOrion
{
    internal class VariableMapping : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DTMOrion.VariableMapping"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public VariableMapping(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Called when the wizard enters this control page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            this.Wizard.SetButtonState(MethodPageButtonState.ShowCancel);
        }

        /// <summary>
        ///Called when the next button is pressed
        /// </summary>
        /// <param name="callback">UI callback.</param>    
        public override void OnNext(LoadNextCallback callback)
        {
            DeviceWriteCallback devicewritecallback = null;
            if (this.Controller is null || this.Controller.Device is null)
            {
                return;
            }

            // Buttons stay disabled while a write is in flight, so the page cannot be left before
            // the result returns.
            this.Wizard.SetButtonState(MethodPageButtonState.DisableAll);

            // With no unsaved edits, nothing is written and the wizard moves on at once.
            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(
                    priority: 1,
                    callback: devicewritecallback = (writeCompleted) =>
                    {
                        if (this.Controller is null || this.Controller.Device is null)
                        {
                            return;
                        }

                        // On success the hot items are cleared so the written values are no longer
                        // pending, and the wizard proceeds to the next page.
                        if (writeCompleted is not null && SOLRELIO.Common.StatusCode.IsGood(writeCompleted.Status))
                        {
                            this._Log.Debug("VariableMapping : VariableMappingPage" + ":" + "write sucessfull.");
                            this.Wizard.SetButtonState(MethodPageButtonState.ShowCancel);
                            this.Controller.ClearAllHotItems();
                            callback();
                        }

                        else
                        {
                            this._Log.Debug("VariableMapping : VariableMappingPage" + ":" + "write failed.");
                            // HandleErrorWarningMessages decides whether to abort. If it does, the
                            // parent window is brought to the foreground.
                            bool isAbortMethod = writeCompleted is not null && this.Controller.HandleErrorWarningMessages(writeCompleted);
                            if (isAbortMethod && this.Controller.ParentWindow is not null)
                            {
                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hwnd);
                            }

                            if (this.Wizard is not null)
                            {
                                // All remaining pages are dropped and the abort path is loaded, so
                                // the callback moves the wizard onto Process_Abort_Flow instead of
                                // the page that would have followed.
                                this.Wizard.RemoveAllPages();
                                this.Wizard.AddMethodPath("Process_Abort_Flow");
                                callback();
                            }
                        }
                    });
                // Returning here means the immediate continuation below runs only when nothing was
                // dirty.
                return;
            }

            this.Wizard.SetButtonState(MethodPageButtonState.ShowCancel);
            callback();
        }

        /// <summary>
        ///Called when the wizard re-enters this control page.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            this.Wizard.SetButtonState(MethodPageButtonState.ShowCancel);
        }

        /// <summary>
        /// Called when the cancel button is pressed
        /// </summary>
        /// <param name="callback">The call back.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The abort flag is cleared and the current path is swapped for CancelFlow before the
            // callback lets the wizard continue.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
