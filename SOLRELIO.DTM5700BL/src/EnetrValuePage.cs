/*
 * Handles Next on a wizard page where the user enters values, writing any edited items to the
 * device before the wizard advances. OnNext shows the wait state and writes the controller's hot
 * items only when Controller.IsDirty. A failed write switches the wizard to Process_Abort_Flow
 * before calling the callback, so the callback runs after both success and failure. OnCancel
 * routes the wizard to CancelFlow.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    class EnetrValuePage : MethodPage
    {

        #region Constructors

        /// <summary>
        /// Constructor for EnetrValuePage 
        /// </summary>
        /// <param name="logger"></param>
        public EnetrValuePage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion Constructors

        #region Methods
        public override void OnNext(LoadNextCallback callback)
        {
            // Only logs and returns; the callback is not called.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("EnetrValuePage :: OnNext : Verification value is NULL");
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.Wait);
            if (Controller.IsDirty)
            {
                // Writes all pending hot items at priority 1; a null response is treated as a
                // failure.
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    // Checked again inside the response; if Controller or Device is gone, the
                    // callback is not called.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("EnetrValuePage :: OnNext : Verification value is NULL");
                        return;
                    }
                    
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("EnetrValuePage :: EnetrValuePage : Write Value Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Ready);
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {


                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            if (Controller.HandleErrorWarningMessages(writeCompleted))
                            {
                                if (Controller.ParentWindow != null)
                                {
                                    IntPtr wnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(wnd);
                                }
                            }
                        }

                        // The callback runs after the abort path is queued, so the wizard advances
                        // into Process_Abort_Flow instead of the next page.
                        if (Wizard != null)
                        {
                            Leave();

                            Wizard.RemoveAllPages();

                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");

                            callback();
                        }
                    }
                });
            }
            else
            {
                // Nothing was edited, so the page advances without any device write.
                Wizard.SetButtonState(MethodPageButtonState.Ready);
                callback();
            }
        }

        public override void Enter()
        {
            base.Enter();
        }


        /// <summary>
        /// Base handling runs first, then CancelFlow replaces the current method path before the
        /// callback confirms.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");

            callback();
        }
        #endregion Methods
    }
}
