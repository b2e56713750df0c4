/*
 * Runs a wizard page that moves the device to a new flow based on what the device reports. On Next
 * it writes ConfigFileType, then DiagnosticCode, then reads ConfigFileStatus back, with each step
 * started from the previous step's callback. The status it reads, or the error code from a failed
 * write, chooses the wizard path that replaces the remaining pages. If the controller reports
 * unsaved changes, those are written first through WriteHotItemsAsync, and only then does the same
 * chain run. Failed writes go to ErrorResponseForLoadMatrix, which picks one of two abort paths.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Wizard page whose Next button drives a chain of asynchronous device writes and a read, and
    /// whose Cancel button switches the wizard to the cancel path.
    /// </summary>
    internal class LoadMatrixFilefromInternalMemory : MethodPage
    {
        #region Public Constructor

        /// <summary>
        /// Class constructor to initialize LoadMatrixFilefromInternalMemory data
        /// </summary>
        /// <param name="logger">Instance of ILoggerwith which Device Event is logged.</param>
        public LoadMatrixFilefromInternalMemory(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion Public Constructor

        #region Public Method

        /// <summary>
        /// This method gets invoked from the DTM's base class and does the OnNext operation for custom control
        /// </summary>
        /// <param name="callback">Handle to the LoadNextCallback</param>

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller, a device and a wizard, no request can be sent, so the page
            // stops here. It disables the buttons when a wizard exists to hold them, and it does
            // not call the callback.
            if (Controller == null || Controller.Device == null || Wizard == null) 
            {
                if (Wizard != null)
                    Wizard.SetButtonState(MethodPageButtonState.Disabled);
                return;
            }
            // Waiting holds the buttons for as long as the asynchronous chain runs; each path that
            // finishes the chain sets them to Enabled before it calls the callback.
            Wizard.SetButtonState(MethodPageButtonState.Waiting);

            // A dirty controller has unsaved edits, which are written before the chain starts. The
            // else branch below runs the same ConfigFileType, DiagnosticCode and ConfigFileStatus
            // sequence without that first write.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, (DeviceWriteResponse) =>
                    {
                        // If the handle of Controller/Devie/Wizard for the communcation is not established/null, It returns.
                        if (Controller == null || Controller.Device == null || Wizard == null || DeviceWriteResponse == null)
                            return;

                        // Only a good result for the pending-edit write lets the chain go on; any
                        // other status goes to ErrorResponseForLoadMatrix.
                        if (StatusCode.IsGood(DeviceWriteResponse.Status))
                        {
                            // ConfigFileType is written in a request of its own, so that its
                            // failure status codes (9, 10 or another error) can pick the
                            // invalid-file flows in this write's else branch, apart from the
                            // DiagnosticCode write.
                            ItemValueCollection itemValueCollection = new ItemValueCollection();
                            itemValueCollection.Add(new ItemValue("ConfigFileType", 5));

                            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, (writeResponse) =>
                                {
                                    //If the control/controller/devicewidget for the write operation is not established/null, then It returns
                                    if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null)
                                        return;

                                    if (StatusCode.IsGood(writeResponse.Status))
                                    {

                                        // DiagnosticCode is sent only after ConfigFileType has
                                        // been accepted, which keeps the device writes in the
                                        // order type first, then code.
                                        ItemValueCollection diagnosticCodeItems = new ItemValueCollection();
                                        diagnosticCodeItems.Add(new ItemValue("DiagnosticCode", 13));

                                        Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, diagnosticCodeItems, (writeResponseDiagnostic) =>
                                        {
                                            //If the control/controller/devicewidget for the write operation is not established/null, then It returns
                                            if (Controller == null || Controller.Device == null || Wizard == null || writeResponseDiagnostic == null)
                                                return;

                                            if (StatusCode.IsGood(writeResponseDiagnostic.Status))
                                            {
                                                // Gets the ItemCollection for the read operation
                                                ItemCollection itemCollection = new ItemCollection();
                                                // ConfigFileStatus is read only after both writes
                                                // succeed. It is read with the controller's session
                                                // ID, and its value picks the next wizard path.
                                                itemCollection.Add(new Item("ConfigFileStatus"));
                                                Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1, SessionID = Controller.SessionID }, itemCollection, (readResponse) =>
                                                {
                                                    // If the control/controller/devicewidget for the read operation is not established/null, then It returns
                                                    if (Controller == null || Controller.Device == null || Wizard == null || readResponse == null)
                                                        return;

                                                    //if the status is good, then get the updated value for read items
                                                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("ConfigFileStatus"))
                                                    {
                                                        // A good read that lacks the status value, or
                                                        // returns it as null, falls through to the abort
                                                        // path below, as a failed read does.
                                                        if (readResponse.ResultCollection["ConfigFileStatus"].Value != null)
                                                        {
                                                            // Maps the status to a path. 0 gives
                                                            // WriteSucessflow, 1 gives FileNotFoundErrorFlow, 2
                                                            // gives BusyFlow, and any other number, such as 3,
                                                            // gives Process_Abort_Flow. A returned value of 2
                                                            // becomes Int16 2, so it fails the first two tests
                                                            // and selects BusyFlow.
                                                            if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0)
                                                            {
                                                                // Clearing the pages first makes the chosen path
                                                                // replace the rest of the wizard instead of being
                                                                // appended after pages already queued.
                                                                Wizard.RemoveAllPages();
                                                                Wizard.AddMethodPath("WriteSucessflow");
                                                            }
                                                            else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1)
                                                            {
                                                                Wizard.RemoveAllPages();
                                                                Wizard.AddMethodPath("FileNotFoundErrorFlow");
                                                            }
                                                            else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2)
                                                            {
                                                                Wizard.RemoveAllPages();
                                                                Wizard.AddMethodPath("BusyFlow");
                                                            }
                                                            else
                                                            {
                                                                Wizard.RemoveAllPages();
                                                                Wizard.AddMethodPath("Process_Abort_Flow");
                                                            }
                                                            // The early return after the callback keeps the
                                                            // fall-through abort below from also adding
                                                            // Process_Abort_Flow and calling the callback a
                                                            // second time.
                                                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                                            callback();
                                                            return;
                                                        }
                                                    }
                                                    // Reached when the read failed, had no
                                                    // ConfigFileStatus entry, or returned it as null.
                                                    Wizard.RemoveAllPages();
                                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                                    Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                                    callback();
                                                });
                                            }
                                            else
                                            {
                                                // The buttons are enabled before the error handler
                                                // runs, because that handler may show messages and
                                                // leave the page.
                                                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                                ErrorResponseForLoadMatrix(callback, writeResponseDiagnostic);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        if (Wizard != null)
                                        {
                                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                            // Only an error status selects a flow. Code 9 gives
                                            // InvalidFileNamePathFlow, code 10 gives
                                            // InvalidFilePathFlow, and any other error code gives
                                            // InvalidMatrixSelectionPathFlow.
                                            if (StatusCode.IsError(writeResponse.Status))
                                            {
                                                if (writeResponse.Status.Code == 9)
                                                {
                                                    Wizard.RemoveAllPages();
                                                    Wizard.AddMethodPath("InvalidFileNamePathFlow");
                                                    callback();
                                                }
                                                else if (writeResponse.Status.Code == 10)
                                                {
                                                    Wizard.RemoveAllPages();
                                                    Wizard.AddMethodPath("InvalidFilePathFlow");
                                                    callback();
                                                }
                                                else
                                                {
                                                    Wizard.RemoveAllPages();
                                                    Wizard.AddMethodPath("InvalidMatrixSelectionPathFlow");
                                                    callback();
                                                }
                                            }
                                        }
                                    }
                                });
                        }
                        else
                        {
                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                            ErrorResponseForLoadMatrix(callback, DeviceWriteResponse);
                        }
                    });
            }
            else
            {
                // No pending edits, so the chain starts directly with the ConfigFileType write.
                // The steps and path choices below match the dirty branch above.
                ItemValueCollection highPriorityItems = new ItemValueCollection();
                highPriorityItems.Add(new ItemValue("ConfigFileType", 5));

                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, highPriorityItems, (writeResponse) =>
                    {
                        //If the control/controller/devicewidget for the write operation is not established/null, then It returns
                        if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null)
                            return;

                        // A good ConfigFileType write leads to the DiagnosticCode write; otherwise
                        // the error code picks an invalid-file flow in the else branch.
                        if (StatusCode.IsGood(writeResponse.Status))
                        {

                            ItemValueCollection itemValueCollection = new ItemValueCollection();
                            itemValueCollection.Add(new ItemValue("DiagnosticCode", 13));

                            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, (writeResponseDiagnostic) =>
                                {
                                    //If the control/controller/devicewidget for the write operation is not established/null, then It returns
                                    if (Controller == null || Controller.Device == null || Wizard == null || writeResponseDiagnostic == null)
                                        return;

                                    // A rejected DiagnosticCode write is not mapped by code; it
                                    // goes to ErrorResponseForLoadMatrix, as in the dirty branch.
                                    if (StatusCode.IsGood(writeResponseDiagnostic.Status))
                                    {
                                        // Gets the ItemCollection for the read operation

                                        ItemCollection itemCollection = new ItemCollection();
                                        itemCollection.Add(new Item("ConfigFileStatus"));
                                        // The status read uses priority 1 and the controller's
                                        // session ID, like the other requests in this chain.
                                        Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1, SessionID = Controller.SessionID }, itemCollection, (readResponse) =>
                                        {
                                            // If the control/controller/devicewidget for the read operation is not established/null, then It returns
                                            if (Controller == null || Controller.Device == null || Wizard == null || readResponse == null)
                                                return;

                                            //if the status is good, then get the updated value for read items
                                            if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("ConfigFileStatus"))
                                            {
                                                if (readResponse.ResultCollection["ConfigFileStatus"].Value != null)
                                                {
                                                    // Same mapping as the dirty branch: 0, 1 and 2
                                                    // choose their own flows, and any other value
                                                    // aborts.
                                                    if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0)
                                                    {
                                                        Wizard.RemoveAllPages();
                                                        Wizard.AddMethodPath("WriteSucessflow");
                                                    }
                                                    else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1)
                                                    {
                                                        Wizard.RemoveAllPages();
                                                        Wizard.AddMethodPath("FileNotFoundErrorFlow");
                                                    }
                                                    else if (Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2)
                                                    {
                                                        Wizard.RemoveAllPages();
                                                        Wizard.AddMethodPath("BusyFlow");
                                                    }
                                                    else
                                                    {
                                                        Wizard.RemoveAllPages();
                                                        Wizard.AddMethodPath("Process_Abort_Flow");
                                                    }
                                                    // Enable, call back and return, so the abort lines
                                                    // below run only for a failed or empty read.
                                                    Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                                    callback();
                                                    return;
                                                }
                                            }
                                            // A failed read or a missing status value aborts.
                                            Wizard.RemoveAllPages();
                                            Wizard.AddMethodPath("Process_Abort_Flow");
                                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                            callback();
                                        });
                                    }
                                    else
                                    {
                                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                        // The DiagnosticCode write failed, so the error handler
                                        // decides which abort path to take.
                                        ErrorResponseForLoadMatrix(callback, writeResponseDiagnostic);
                                    }
                                });
                        }
                        else
                        {
                            if (Wizard != null)
                            {
                                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                // Error code 9 or 10 chooses a specific flow; any other error code
                                // chooses the matrix-selection flow.
                                if (StatusCode.IsError(writeResponse.Status))
                                {
                                    if (writeResponse.Status.Code == 9)
                                    {
                                        Wizard.RemoveAllPages();
                                        Wizard.AddMethodPath("InvalidFileNamePathFlow");
                                        callback();
                                    }
                                    else if (writeResponse.Status.Code == 10)
                                    {
                                        Wizard.RemoveAllPages();
                                        Wizard.AddMethodPath("InvalidFilePathFlow");
                                        callback();
                                    }
                                    else
                                    {
                                        Wizard.RemoveAllPages();
                                        Wizard.AddMethodPath("InvalidMatrixSelectionPathFlow");
                                        callback();
                                    }
                                }
                            }
                        }
                    });
            }

        }

        #endregion Public Method

        #region Private Methods

        /// <summary>
        /// Handles callback method for WriteAsync respone
        /// </summary>
        /// <param name="callback">Handle to the LoadNextCallback</param>
        private void HandleLoadMatrixMethod(LoadNextCallback callback)
        {
            //creating collection to write into device
            ItemValueCollection itemValue = new ItemValueCollection();
            // Unlike OnNext, both items go to the device in one request, so a failure cannot be
            // linked to either item alone.
            itemValue.Add(new ItemValue("ConfigFileType", 5));
            itemValue.Add(new ItemValue("DiagnosticCode", 13));            

            // UI write request to write highpriority device data 
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValue, (writeResponse) =>
            {
                //validating write operation response for null and status
                if (writeResponse != null && Controller != null && Controller.AsyncIO != null && StatusCode.IsGood(writeResponse.Status))
                {
                    //creating collection to read from device
                    ItemCollection items = new ItemCollection();
                    // The status is read only after the combined write reports a good status.
                    items.Add(new Item("ConfigFileStatus"));

                    // UI read reqest to read the value from device
                    Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 1, SessionID = Controller.SessionID }, items, (readResponse) =>
                    {
                        //validating read operation response for null and status
                        if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status))
                        {
                            //validating condition for value zero
                            if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 0)
                            {
                                // Adds the path without clearing pages first. A status other than
                                // 0, 1 or 2, or a failed read, adds no path at all.
                                Wizard.AddMethodPath("WriteSucessflow");
                            }
                            else if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 1)//validating condition for value one
                            {
                                Wizard.AddMethodPath("FileNotFoundErrorFlow");
                            }
                            else if (readResponse.ResultCollection.Contains("ConfigFileStatus") && Convert.ToInt16(readResponse.ResultCollection["ConfigFileStatus"].Value) == 2)//validating condition for value two
                            {
                                Wizard.AddMethodPath("BusyFlow");
                            }
                        }
                        // The callback is called whatever the read returned, so the wizard moves
                        // on even when no path was added.
                        callback();
                    });
                }
                else
                {
                    //Error response handler
                    ErrorResponseForLoadMatrix(callback, writeResponse);
                }
            });

        }

        /// <summary>
        /// Error response handler
        /// </summary>
        /// <param name="callback">Handle to the LoadNextCallback</param>
        /// <param name="writeResponse">device write response object</param>
        private void ErrorResponseForLoadMatrix(LoadNextCallback callback, WriteResponse writeResponse)
        {
            // The handler needs the controller, the device and the wizard, and it needs a response
            // to pass to HandleErrorWarningMessages; without them it does nothing.
            if (Controller == null || Controller.Device == null || Wizard == null || writeResponse == null)
                return;

            // The boolean returned by HandleErrorWarningMessages chooses the abort path: true
            // leads to Process_Abort_Flow, and false leads to
            // Process_Abort_FlowForFiveOneDoubleZero.
            if (Controller.HandleErrorWarningMessages(writeResponse))
            {
                if (Controller.ParentWindow != null)
                {
                    // The parent window is brought to the foreground before the page is left and
                    // the abort path is shown.
                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWnd);
                }
                if (Wizard != null)
                {
                    // The page is left through the base class before the remaining pages are
                    // cleared and replaced by the abort path.
                    base.Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
            }
            else
            {
                if (Controller.ParentWindow != null)
                {
                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWnd);
                }
                if (Wizard != null)
                {
                    base.Leave();
                    Wizard.RemoveAllPages();
                    // Same steps as the true case, but with the alternate abort path.
                    Wizard.AddMethodPath("Process_Abort_FlowForFiveOneDoubleZero");
                    callback();
                }
            }

        }

        /// <summary>
        /// This method is called internal system, when the user clicks cancel button on the DTM's New window.It invokes the LoadCancelCallback
        /// and after finishing all load cancel operations it calls the Callback method
        /// </summary>
        /// <param name="callback">Handle to the LoadNextCallback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Base cancel handling runs first. Clearing IsMethodAborted and removing the current
            // path then lets CancelFlow replace it instead of an abort path.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion Private Methods
    }
}
