/*
 * Wizard page that, on Next, writes the value 8 to the device's DiagnosticCode item and routes the
 * wizard by the result. A good response with results replaces the remaining pages with
 * WriteSucessflow. Any other outcome leaves the page, marks a custom abort and queues
 * Process_Abort_Flow. Cancel drops all pages and queues CancelFlow without calling the base cancel
 * handling.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Resets the Matrix
    /// </summary>
    class ResetMatrixMethod : MethodPage
    {
        /// <summary>
        /// Custom Constructor
        /// </summary>
        /// <param name="logger"></param>
        public ResetMatrixMethod(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Executes when user clicks Next button
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a wizard or controller, the error is logged and callback is not invoked.
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("ResetMatrixMethod :: OnNext : Wizard or Controller is Null");
                return;
            }

            //Disabling all Button until write is finished
            this.Wizard.SetButtonState(MethodPageButtonState.Disabled);
            // Both outcomes of the write callback set the buttons back to Normal, so they stay
            // locked only while the write is outstanding.
            this.Wizard.SetButtonState(MethodPageButtonState.ReadOnly);

            // Write 8 to DiagnosticCode Item 
            ItemValueCollection dataToWrite = new ItemValueCollection();
            // A single item is written; no hot items from the page are included.
            dataToWrite.Add(new ItemValue("DiagnosticCode", 8));

            this.Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, dataToWrite, new DeviceWriteCallback((writeResponse) =>
            {
                // Success needs a non-null response, a result collection and a good status. A good
                // status without results falls through to the abort path.
                if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Debug ("ResetMatrixMethod :: Reset Matrix, Write successful."); 
                    this.Wizard.RemoveAllPages();
                    this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                    this.Wizard.AddMethodPath("WriteSucessflow");
                    callback.Invoke();
                    return;
                }
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Debug("ResetMatrixMethod :: Reset Matrix, Write failed.");
                    // HandleErrorWarningMessages returns whether it showed a message. Focus goes
                    // back to the parent window only in that case.
                    bool writeFailedMsgShown = this.Controller.HandleErrorWarningMessages(writeResponse);
                    if (writeFailedMsgShown)
                    {
                        if (this.Controller.ParentWindow != null)
                        {
                            System.IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(wnd);
                        }
                    }
                }
                // Runs for an error status and for every response the success branch rejected,
                // including a null one. The page is left before its pages are removed.
                if (this.Wizard != null)
                {
                    UpdateSelectedImages();
                    this.Wizard.RemoveAllPages();
                    this.Wizard.IsCustomMethodAbort = true;
                    this.Wizard.SetButtonState(MethodPageButtonState.Normal);
                    this.Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }

            }));
        }

        /// <summary>
        /// At the time of cancellation
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Unlike the other pages here, the base OnCancel is not called, and all pages are
            // removed instead of only the current method path.
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        private void UpdateSelectedImages()
        {
            base.Leave();
        }
    }
}
