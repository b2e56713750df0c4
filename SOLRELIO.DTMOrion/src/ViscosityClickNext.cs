/*
 * Writes the page's pending user edits when the user clicks Next, then advances the wizard.
 * Invalid input is refused with a warning and the page stays, with Back and Next restored so the
 * user can correct it. A good write clears the pending items and advances. A failed write leaves
 * the page, marks a custom abort and advances into the abort flow, and with nothing changed the
 * page advances at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    internal class ViscosityClickNext : MethodPage
    {
        #region Constructor

        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public ViscosityClickNext(ILogger logger) : base(logger)
        {
            // Empty
        }

        #endregion

        #region OnNext/OnCancel

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            //3192 : Handling : While invalid user input is entered in write-only scenario data is getting written
            bool inValidUserInputExist = Controller.IsInValidHotItemsExist();
            // Here invalid input does not abort the method, as it does in
            // CalibrationFactorWritePage. The pages are kept and no callback is made, so the user
            // stays on this page.
            if (inValidUserInputExist == true)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                                                              SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hWindow);
                }
                Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.WORKING);

            // A write starts only when there are changes, and WORKING holds until the write
            // callback restores the buttons or aborts.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1,delegate(WriteResponse writeCompleted)
                {
                    // The write finishes later, so the controller is checked again; returning here
                    // skips the callback.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    if (writeCompleted != null && (StatusCode.IsGood(writeCompleted.Status)))
                    {
                        _Log.Debug("ViscosityClickNext :: Astmd341SingleCurveView : Write is successfull");
                        Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);

                        // Pending items are cleared only after a good write, so a later Next does
                        // not send them again.
                        Controller.ClearAllHotItems();
                        callback(); 
                    }
                    else
                    {
                        _Log.Debug("ViscosityClickNext :: Astmd341SingleCurveView : Write is failed");
                        // Only an error status opens the error dialog. A null response or another
                        // non-good status aborts without it.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            bool isDestroyed = Controller.HandleErrorWarningMessages(writeCompleted);
                            if (isDestroyed && Controller.ParentWindow != null)
                            {
                                IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWindow);
                            }
                        }

                        if (Wizard != null)
                        {
                            // Leave runs before the pages are removed. IsCustomMethodAbort is set
                            // before the abort flow is queued and entered through the callback.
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
                Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);
                callback(); 
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Clears the abort flag and replaces only the current method path with CancelFlow
            // before letting the wizard continue.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
