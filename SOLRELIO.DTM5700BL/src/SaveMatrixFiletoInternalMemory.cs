/*
 * Runs the step that writes a ConfigFileType of 5 and a DiagnosticCode of 12 to the device. On
 * Next, if the controller holds unsaved edits, those hot items are written first and the command
 * is sent only after that write succeeds; without edits the command is sent directly. A good
 * status queues WriteSucessflow and calls the callback. A bad status goes through ErrorResponse,
 * which brings the parent window forward, leaves the page, clears all pages and picks one of two
 * abort flows. Cancel swaps the current path for CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    internal class SaveMatrixFiletoInternalMemory : MethodPage
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="logger"></param>
        public SaveMatrixFiletoInternalMemory(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
      
        /// <summary>
        /// Next pressed
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips the callback, so the wizard stays on this page with its buttons
            // as they were.
            if (Controller == null || Wizard == null)
            {
                return;
            }
            // Disables every button and then enables Next alone while the writes run. Each
            // completed path below enables them all again.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);

            // Pending edits must reach the device before the command, so the command write is
            // nested inside the hot-item write's callback.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // Any null here stops the chain without re-enabling buttons or calling the
                    // callback.
                    if (Controller == null || Wizard == null || writeCompleted == null)
                    {
                        return;
                    }

                    // A failed hot-item write never sends the command and goes straight to
                    // ErrorResponse with that response.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        ItemValueCollection writeItems = new ItemValueCollection();
                        // HandleSaveMatrixMethod writes the same two values, so both places must
                        // change together.
                        writeItems.Add(new ItemValue("ConfigFileType", 5));
                        writeItems.Add(new ItemValue("DiagnosticCode", 12));
                        if (Controller.AsyncIO == null)
                        {
                            return;
                        }
                        Controller.AsyncIO.WriteAsync(new OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, writeItems, delegate (WriteResponse writeResponse)
                        {
                            if (Controller == null || Wizard == null || writeResponse == null)
                            {
                                return;
                            }
                            // Buttons are enabled only after the path is queued, and then the
                            // callback moves on to it.
                            if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                            {
                                _Log.Info("SaveMatrixFiletoInternalMemory :: OnNext : Write value is successful");
                                Wizard.AddMethodPath("WriteSucessflow");
                                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                                callback();
                            }
                            else
                            {
                                Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                                ErrorResponse(callback, writeResponse);
                            }
                        });
                    }
                    else
                    {
                        Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                        ErrorResponse(callback, writeCompleted);
                    }
                });
            }
            else
            {               
                // With no edits to flush, the command is written directly.
                HandleSaveMatrixMethod(callback);
            }
        }
        /// <summary>
        /// Writes the save matrix file command when there are no dirty items
        /// </summary>
        private void HandleSaveMatrixMethod(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            ItemValueCollection writeItems = new ItemValueCollection();
            writeItems.Add(new ItemValue("ConfigFileType", 5));
            writeItems.Add(new ItemValue("DiagnosticCode", 12));

            // Same command write as inside OnNext, but without a hot-item write before it.
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, writeItems, delegate (WriteResponse writeResponse)
            {
                if (Controller == null || writeResponse == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Info("SaveMatrixFiletoInternalMemory :: HandleSaveMatrixMethod : Write value is successful");
                    Wizard.AddMethodPath("WriteSucessflow");
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    callback();
                }
                else
                {
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    ErrorResponse(callback, writeResponse);
                }
            });
        }

        /// <summary>
        /// Write with error handling
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="writeCompleted"></param>
        void ErrorResponse(LoadNextCallback callback, WriteResponse writeCompleted)
        {
            if (Controller == null || writeCompleted == null)
            {
                return;
            }
            // The returned flag chooses the abort flow: true leads to Process_Abort_Flow and false
            // to Process_Abort_FlowForFiveOneDoubleZero. Apart from that, both branches run the
            // same steps.
            if (Controller.HandleErrorWarningMessages(writeCompleted))
            {
                if (Controller.ParentWindow != null)
                {
                    System.IntPtr intPtr = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(intPtr);
                }
                if (Wizard != null)
                {
                    // Leave runs before the pages are cleared, so this page exits before the
                    // wizard's queue is replaced.
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
            }
            else
            {
                if (Controller.ParentWindow != null)
                {
                    System.IntPtr intPtr = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(intPtr);
                }
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_FlowForFiveOneDoubleZero");
                    callback();
                }
            }
        }

        /// <summary>
        /// Cancel Pressed 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Clears the abort flag and removes only the current path, not all pages, before
            // queuing CancelFlow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
