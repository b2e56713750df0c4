/*
 * Handles Enter, Next and Cancel for a wizard page whose edited values are held as hot items in
 * the controller. Enter makes the buttons Ready straight away, since this page starts no device
 * read. On Next, hot items that fail validation keep the user on the page with a warning.
 * Otherwise, dirty items are written asynchronously, and the callback runs on success or after the
 * abort flow is queued on failure. An unchanged page advances at once. Cancel swaps all queued
 * pages for CancelFlow.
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

namespace SOLRELIO.OrionGDMBL
{
    class GeneralPurposeEquationPage : MethodPage
    {
        public GeneralPurposeEquationPage(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(LoadNextCallback callback)
        {

            // Without a controller or device, Next does nothing and the callback is not invoked.
            if ((null == Controller) || (null == Controller.Device))
            {
                return;
            }

            // Values that fail their input mask stop the page here, before any write, and the
            // buttons go back to Ready so the user can fix them.
            if (true == Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                                            "res_ApplicationTitle",
                                             SOLRELIOMessageBoxButtons.OK,
                                             MessageBoxImage.Warning,
                                             SOLRELIOMessageBoxDefaultButton.Button1,
                                             false);

                // Brings the parent window to the foreground after the warning dialog.
                if (null != Controller.ParentWindow)
                {
                    IntPtr windowPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowPtr);
                }
                Wizard.SetButtonState(MethodPageButtonState.Ready);
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Busy);
                // Writes only when something was changed on this page; otherwise the else branch
                // advances without any device traffic.
                if (true == Controller.IsDirty)
                {
                    // The delegate runs when the write of the hot items answers, so Controller and
                    // Device are checked again first.
                    Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, delegate(WriteResponse writeCompleted)
                    {
                        if ((null == Controller) || (null == Controller.Device))
                        {
                            return;
                        }

                        if ((null != writeCompleted)
                        && (StatusCode.IsGood(writeCompleted.Status)))
                        {
                            _Log.Debug("GeneralPurposeEquationPage :: generalEquation page write sucessfull.");
                            Wizard.SetButtonState(MethodPageButtonState.Ready);
                            /// After a successful write, all the writable hot items needs to be cleared.
                            /// The next write should be based on new changes.
                            this.Controller.ClearAllHotItems();
                            // Hot items are cleared before advancing, so the next page's write
                            // holds only its own changes.
                            callback.Invoke();
                        }
                        else
                        {
                            // A null response or a non-good status that is not an error shows no
                            // messages, but it still takes the abort steps below.
                            if ((null != writeCompleted) && (StatusCode.IsError(writeCompleted.Status)))
                            {
                                _Log.Debug("GeneralPurposeEquationPage :: generalEquation page write failed.");
                                if ((true == Controller.HandleErrorWarningMessages(writeCompleted))
                                     && (null != Controller.ParentWindow))
                                {
                                    IntPtr windowptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(windowptr);
                                }
                            }

                            if (null != Wizard)
                            {
                                // On failure the callback moves the wizard into the abort
                                // path that is queued here.
                                this.Leave();
                                Wizard.RemoveAllPages();
                                // The custom-abort flag is set together with queuing the abort
                                // flow.
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }

                        }
                    });
                }
                else
                {
                    Wizard.SetButtonState(MethodPageButtonState.Ready);
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Runs the base entry first, then makes the buttons Ready.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Ready);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            ///REmove all method page objects on exit. This will remove all indicator set objects
            ///stored as a part of this method
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            // Calls back immediately after CancelFlow is queued; nothing is written on cancel.
            callback.Invoke();
        }
    }
}
