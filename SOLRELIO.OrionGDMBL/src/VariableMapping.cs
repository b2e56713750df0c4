using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionGDMBL
{
    /// <summary>
    /// Wizard page for variable mapping; it writes pending edits on Next and aborts the method if
    /// the write fails.
    /// </summary>
    class VariableMapping : MethodPage
    {
        public VariableMapping(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Ready);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Controller.Device))
            {
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.Busy);

            if (true == Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, delegate(WriteResponse writeCompleted)
                {
                    if ((null == Controller) || (null == Controller.Device))
                    {
                        return;
                    }

                    // A status that is neither good nor error invokes no callback and returns the
                    // buttons to ready.
                    if ((null != writeCompleted) && (StatusCode.IsGood(writeCompleted.Status)))
                    {
                        _Log.Debug("VariableMapping : VariableMappingPage : write sucessfull.");
                        Wizard.SetButtonState(MethodPageButtonState.Ready);
                        /// After a successful write, all the writable hot items needs to be cleared.
                        /// The next write should be based on new changes.
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else if ((null != writeCompleted) && (StatusCode.IsError(writeCompleted.Status)))
                    {
                        _Log.Debug("VariableMapping : VariableMappingPage : write failed.");
                        /// Display the error/warning messages, if the current write has error/warning result.
                        if ((true == Controller.HandleErrorWarningMessages(writeCompleted))
                                    && (null != Controller.ParentWindow))
                        {
                            IntPtr enableptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(enableptr);
                        }

                        /// Display the error message, if the write has error response.
                        if (null != Wizard)
                        {

                            // Unlike the equation pages, Leave is not called here; the
                            // callback is invoked after the abort flow is queued.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                    else
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Ready);
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Ready);
                callback.Invoke();
            }
        }
        public override void ReEnter()
        {
            base.ReEnter();
            Wizard.SetButtonState(MethodPageButtonState.Ready);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base cancel runs first; the flag is reset afterwards so the abort message dialog
            // is not shown wrongly.
            base.OnCancel(callback);
            //Scenario where ... User goes from ->  Linearization Page to ->  Hart Variable Mapping Page and clicks cancel, 
            //IsMethodAborted flag is set leading to wrong display of message dialog.
            Wizard.IsMethodAborted = false;

            // Only the current method path is replaced, not all pages.
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
