/*
 * Shows a page that reads nothing from the device, so Enter and ReEnter only enable the wizard
 * buttons. When the controller is dirty, Next writes the edited (hot) items in one call. Success
 * clears them and continues; failure shows the error popup when one applies, replaces all wizard
 * pages with the abort path and still continues. Cancel removes only the current method path
 * before queuing the cancel flow.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class VariableMapping : MethodPage
    {
        public VariableMapping(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Method called when entering this page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
        }

        /// <summary>
        /// Method called when leaving this page
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {

            // A missing controller returns before the buttons are disabled and without invoking
            // the callback.
            if (Controller == null)
            {
                _Log.Error("VariableMapping :: OnNext : Verification value is Null");
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    // A missing controller or device at completion returns with the buttons still
                    // disabled and the callback not invoked.
                    if (Controller == null || Controller.Device == null )
                    {
                        _Log.Error("VariableMapping :: OnNext : Verification value is Null");
                        return;
                    }

                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        #region Popup Error Handling
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                        #endregion

                        #region Handle and go to Abort Method

                        // Unlike the other pages' abort handling, this path does not call Leave or
                        // set IsCustomMethodAbort, and the buttons stay disabled.
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                        #endregion
                    }
                }
                );
            }

            else
            {
                // With no pending edits the page continues without writing.
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback.Invoke();
            }
        }

        public override void ReEnter()
        {
            base.ReEnter();

            // Returning to this page re-enables the buttons, which a failed or interrupted Next
            // leaves disabled.
            Wizard.SetButtonState(MethodPageButtonState.Enabled);
        }
        /// <summary>
        /// Method called when cancel this method
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Cancel clears IsMethodAborted and removes only the current method path rather than
            // all pages, then queues the cancel flow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
