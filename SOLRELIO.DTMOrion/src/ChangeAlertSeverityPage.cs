/*
 * Wizard page that, on Next, writes any pending user edits (hot items) to the device before
 * letting the wizard advance. The buttons are disabled during the write and set back to Normal
 * once it succeeds or when there was nothing to write. A failed write whose error message was
 * shown replaces the remaining pages with the abort flow. Cancel swaps the current method path for
 * the cancel flow.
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
using Drawing = System.Drawing;
using DateTime = System.DateTime;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Implements the method page for Change Alert Severity.
    /// </summary>
    class ChangeAlertSeverityPage : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeAlertSeverityPage" /> class.
        /// </summary>
        public ChangeAlertSeverityPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// Raises the OnNext event. 
        /// </summary>
        /// <param name="callback">A reference to the load callback object.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Both the success path and the no-edits path restore Normal. The error path does not
            // change the button state.
            this.Wizard.SetButtonState(MethodPageButtonState.Disabled);
            // IsDirty decides whether a write is needed at all. With no edits, the page advances
            // at once.
            if (this.Controller.IsDirty)
            {
                IAsyncIO asyncIO = this.Controller.AsyncIO;
                int priority = 0;
                
                // The write uses priority 0. Every path in this callback ends by invoking
                // callback, so the wizard moves on even after a failed write.
                asyncIO.WriteHotItemsAsync(priority, (writeCompleted) =>
                {
                    // With no usable result the buttons are restored and the wizard still advances.
                    if (this.Controller == null || this.Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                    {
                        if (this.Wizard != null)
                        {
                            this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                        }
                        callback.Invoke();
                        return;
                    }
                    if (StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Debug("ChangeAlertSeverityPage :: ChangeAlertSeverityPage : Write is sucessfull");
                        this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                        // Hot items are cleared only after a good status, so edits stay marked
                        // when the write fails.
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                        return;
                    }
                    else if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        _Log.Debug("ChangeAlertSeverityPage :: ChangeAlertSeverityPage : Write is failed");
                        // HandleErrorWarningMessages reports whether a message was shown. Focus is
                        // restored and the abort flow is chosen only in that case; otherwise the
                        // wizard just advances on its current path.
                        bool writeFailMsgShown = this.Controller.HandleErrorWarningMessages(writeCompleted);
                        if (writeFailMsgShown)
                        {
                            if (this.Controller.ParentWindow != null)
                            {
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow));
                            }

                            if (this.Wizard != null)
                            {
                                // The queued pages are dropped before Process_Abort_Flow is added,
                                // so the next step leads into the abort flow instead of the
                                // remaining pages.
                                this.Wizard.RemoveAllPages();
                                this.Wizard.AddMethodPath("Process_Abort_Flow");
                            }
                        }
                    }
                    callback.Invoke();
                });
            }
            else
            {
                this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                callback.Invoke();
            }

        }

        /// <summary>
        /// The base cancel handling runs first. IsMethodAborted is then reset to false and the
        /// current path is replaced by CancelFlow before callback lets the wizard continue.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

    }
}
