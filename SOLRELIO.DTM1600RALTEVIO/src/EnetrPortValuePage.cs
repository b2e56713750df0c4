/*
 * Handles Next on a wizard page. If the controller holds unsaved changes, it writes its pending
 * hot items, then shows the RebootMessage dialog and, unless the answer is No, writes DeviceReset
 * as true before continuing. A failed write sends the wizard to the Process_Abort_Flow path, and
 * Cancel switches the current path to CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System;
using System.Text;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class EnetrPortValuePage : SOLRELIO.Controls.MethodPage
    {
        #region Public Methods
        /// <summary>
        /// This method is a constructor
        /// </summary>
        /// <param name="logger"></param>
        public EnetrPortValuePage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method we are overriding to do our own processing when the user clicks Next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without invoking the callback when these are missing, so the page does not
            // move on.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error(@"EnetrValuePage :: OnNext : Verification value is NULL");
                return;
            }
            // Finish is shown while the write is in progress; every path that continues normally
            // sets the state back to Next before invoking the callback.
            Wizard.SetButtonState(MethodPageButtonState.Finish); 
            // With no unsaved changes nothing is written and the page moves on at once.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, writeCompleted =>
                {
                    // Checked again because the write completes later; if any of these is null
                    // here, the callback is never invoked.
                    if (Controller == null || Controller.Device == null || Wizard == null || Controller.Device.ResourceProvider == null)
                    {
                        _Log.Error(@"EnetrValuePage :: OnNext : Verification value is NULL");
                        return;
                    }
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                        _Log.Info(@"EnetrValuePage :: EnetrValuePage : Write Value Successful");
                        // Only an explicit No skips the DeviceReset write; any other result goes
                        // to the else branch.
                        if ((Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("RebootMessage"),
                                @"res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2, true)) == SOLRELIOMessageBoxResults.No)
                        {
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            callback.Invoke();
                        }
                        else
                        {
                            ItemValueCollection itemValueColl = new ItemValueCollection();
                            itemValueColl.Add(new ItemValue
                            {
                                Name = @"DeviceReset",
                                Value = true
                            });
                            // The result of the DeviceReset write is ignored, and the page
                            // continues without waiting for it.
                            Controller.Device.WriteAsync(new OperationContext(), itemValueColl, writeComplete =>
                            {
                            });
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            callback.Invoke();
                        }
                    }
                    else
                    {
                        // Brings the parent window forward only for an error that
                        // HandleErrorWarningMessages reports as handled and only when a parent
                        // window exists.
                        if (writeCompleted != null &&  Controller != null
                                && StatusCode.IsError(writeCompleted.Status) &&  Controller.HandleErrorWarningMessages(writeCompleted)
                                && Controller.ParentWindow != null)
                        {
                            IntPtr handle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(handle);
                        }
                        if (Wizard != null)
                        {
                            // Leaves the page and replaces all pages with the abort path; the
                            // callback then continues into it.
                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath(@"Process_Abort_Flow");
                            callback.Invoke();
                        }

                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Next);
                callback.Invoke();
            }
        }

        /// <summary>
        /// Enter Method
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        /// <summary>
        /// Override OnCancel method to  handle page cancel event
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Resets IsMethodAborted and replaces only the current method path with CancelFlow
            // before continuing.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        #endregion
    }
}
