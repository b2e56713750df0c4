/*
 * Saves the input configuration file into device memory as a wizard page. On Next, unsaved edits
 * (IsDirty) are first written with WriteHotItemsAsync at immediate priority. Only if that succeeds
 * is ConfigFileType = InputFile written together with SaveConfigFile = true; a clean controller
 * goes straight to that write through HandleSaveMatrixMethod. Success adds WriteSucessflow, and
 * failure goes to ErrorResponse, which leaves the page and picks one of two abort paths. Next and
 * Cancel are disabled during the writes and re-enabled before either outcome.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System.Threading;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Handles the customization of Save Input File page.
    /// </summary>
    internal class SaveMatrixFiletoInternalMemory : MethodPage
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="SaveMatrixFiletoInternalMemory"/> class.
        /// </summary>
        /// <param name="logger">Logger associated with this instance.</param>
        public SaveMatrixFiletoInternalMemory(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///  Called when user clicks on next button.
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }
            // Buttons stay locked during the asynchronous writes; each outcome branch re-enables
            // them.
            Wizard.SetButtonState(MethodPageButtonState.NextAndCancelDisabled);
            Wizard.SetButtonState(MethodPageButtonState.Save);
            // The save write is chained inside the completion callback of the edit write, so the
            // save command is sent only after the edits succeed.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync((ushort)SubscriptionPriority.Immediate, (writeCompleted) =>
                {
                    // Any null here returns silently, leaving the buttons disabled and the
                    // callback not invoked.
                    if (Controller == null || Wizard==null || writeCompleted == null)
                    {
                        return;
                    }
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        // The same two items as in HandleSaveMatrixMethod: the file type and the
                        // save trigger go in one request.
                        ItemValueCollection ItemWrite = new ItemValueCollection()
                    {
                        new ItemValue("ConfigFileType",(ushort)ConfigFileTypeCode.InputFile),
                        new ItemValue("SaveConfigFile",true)
                    };
                        if (Controller.AsyncIO == null)
                        {
                            return;
                        }
                        Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, ItemWrite, (writeResponse) =>
                        {
                            if (Controller == null || Wizard == null || writeResponse == null)
                            {
                                return;
                            }
                            if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                            { 
                                _Log.Info("SaveMatrixFiletoInternalMemory :: OnNext : Write value is successful");
                                Wizard.AddMethodPath("WriteSucessflow");
                                Wizard.SetButtonState(MethodPageButtonState.NextAndCancelEnabled);
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.SetButtonState(MethodPageButtonState.NextAndCancelEnabled);
                                ErrorResponse(callback, writeResponse);                              
                            }
                        });
                    }
                    else
                    {
                        Wizard.SetButtonState(MethodPageButtonState.NextAndCancelEnabled);
                        // A failed edit write aborts without sending the save command.
                        ErrorResponse(callback, writeCompleted);
                       
                    }
                });
            }
            else
            {
                HandleSaveMatrixMethod(callback);
            }
        }

        /// <summary>
        ///this method used to handle the Input save trim method
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        private void HandleSaveMatrixMethod(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            ItemValueCollection items = new ItemValueCollection()
                {
                    new ItemValue("ConfigFileType",(ushort)ConfigFileTypeCode.InputFile),
                    new ItemValue("SaveConfigFile",true)
                };
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, items, (writeResponse) =>
            {
                if (Controller == null || writeResponse == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Info("SaveMatrixFiletoInternalMemory :: HandleSaveMatrixMethod : Write value is successful");
                    Wizard.AddMethodPath("WriteSucessflow");
                    Wizard.SetButtonState(MethodPageButtonState.NextAndCancelEnabled);
                    // This success path waits five seconds on the callback's thread before
                    // advancing; the dirty path in OnNext does not wait.
                    Thread.Sleep(5000);
                    callback.Invoke();
                }
                else
                {
                    Wizard.SetButtonState(MethodPageButtonState.NextAndCancelEnabled);
                    ErrorResponse(callback, writeResponse);

                }
            });
        }

        /// <summary>
        /// Chooses the abort path from the result of HandleErrorWarningMessages: true leads to
        /// Process_Abort_Flow, false to Process_Abort_FlowForFiveOneDoubleZero. In both cases the
        /// parent window is brought forward, the page is left and queued pages are cleared before
        /// the callback. A null controller or response returns without navigating.
        /// </summary>
        private void ErrorResponse(LoadNextCallback callback, WriteResponse writeCompleted)
        {

            if (Controller == null || writeCompleted == null)
            {
                return;
            }
            if (Controller.HandleErrorWarningMessages(writeCompleted))
            {
                if (Controller.ParentWindow != null)
                {
                    var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }
            }
            else
            {
                if (Controller.ParentWindow != null)
                {
                    var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_FlowForFiveOneDoubleZero");
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Called when the user select the Cancel button
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {

            // Cancel clears the aborted flag and replaces the current path with CancelFlow,
            // without any device write.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
