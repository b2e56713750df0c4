/*
 * Checks and writes the calibration setup entered on the page, then routes the wizard to the gas
 * calibration option flow. Checking and writing happen only when the controller is dirty; an
 * unchanged page goes straight on. An invalid entry shows a message and stops without calling the
 * callback. A failed write sends the wizard to the abort path.
 */
using System;

using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    class SetupCalibrationDataPage : MethodPage
    {
        public SetupCalibrationDataPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
               return;
            }
           
            //Write Section.

            if (Controller.IsDirty)
            {

                // Invalid hot items block the write. The dialog is shown with resource keys, the
                // parent window is brought back to the front, the Back button state is set and the
                // callback is not called.
                if (Controller.IsInValidHotItemsExist())
                {
                    string message = "res_CharacterDoesNotMatchInputMask";
                    string caption = "res_ApplicationTitle";
                    Controller.Device.ShowUserDialog(message, caption, SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr mainHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(mainHwnd);
                    }
                    Wizard.SetButtonState(MethodPageButtonState.Back);
                    return;
                }

                // The write's status chooses the path: a good status adds the option flow, and
                // anything else, including a null response, clears all pages and adds the abort
                // path.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCallback)
                {
                    if (writeCallback != null && StatusCode.IsGood(writeCallback.Status))
                    {
                        Wizard.AddMethodPath("GasCalOptionFlow");
                        callback.Invoke();
                    }
                    else
                    {
                       this.Leave();
                       Wizard.RemoveAllPages();
                       Wizard.IsCustomMethodAbort = true;
                       Wizard.AddMethodPath("Process_Abort_Flow");
                       callback.Invoke();
                    }
                });
            }
            else
            {
                Wizard.AddMethodPath("GasCalOptionFlow");
                callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
