/*
 * Writes pending edits when Next is pressed and routes the wizard by the write result. The
 * input-mask check comes first; on a mismatch it shows a dialog and stops. Otherwise the buttons
 * are disabled and pending edits are written asynchronously: a good status clears them and
 * continues, and any other status ends in the process abort flow. With nothing pending the page
 * continues at once. OnCancel swaps the wizard's pages for the cancel flow.
 */
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    class PerformAutoCalibrationWrite : MethodPage
    {
        public PerformAutoCalibrationWrite(ILogger logger) : base(logger)
        {
            System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite");
        }

        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite :: OnNext: <<<");
            if (Controller == null || Controller.Device == null)
                return;

            bool isCheckInputMask = Controller.IsInValidHotItemsExist();
            if (isCheckInputMask)
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle",
                    SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Enable);
                return;
            }

            Wizard.SetButtonState(MethodPageButtonState.Disable);
            if (Controller.IsDirty)
            {
                System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite :: OnNext IsDirty:");
                IAsyncIO asyncIOProvider = Controller.AsyncIO;
                int priority = 1;
                Client.DeviceWriteCallback asyncWriteCallback = null;

                asyncWriteCallback = new Client.DeviceWriteCallback((Client.WriteResponse writeCompleted) =>
                {
                    // A response without a result collection is still handled by its status.
                    if (Controller == null || Controller.Device == null || writeCompleted == null)
                        return;

                    System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite :: OnNext:" + Controller.IsDirty);
                    // There are three outcomes. A good status continues. An error status also
                    // shows the error messages. A status that is neither good nor error skips the
                    // messages and still falls through to the abort flow.
                    if (Common.StatusCode.IsGood(writeCompleted.Status))
                    {
                        System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite :: OnNext StatusCode isgood");
                        _Log.Debug(
                            "PerformAutoCalibrationWrite :: MaxZeroTimePage : Write is sucessfull");
                        Wizard.SetButtonState(MethodPageButtonState.Enable);
                        Controller.ClearAllHotItems();
                        callback();
                        // The return keeps the success path from falling through into the abort
                        // block below.
                        return;
                    }
                    else if (writeCompleted != null && Common.StatusCode.IsError(writeCompleted.Status))
                    {
                        System.Diagnostics.Debug.WriteLine("PerformAutoCalibrationWrite :: OnNext StatusCode isError");
                        _Log.Debug("PerformAutoCalibrationWrite :: MaxZeroTimePage : Write is failed");
                        // HandleErrorWarningMessages is called only when the response carries a
                        // result collection. Without one, result is false and the window is not
                        // brought forward.
                        bool result = writeCompleted.ResultCollection != null &&
                            Controller.HandleErrorWarningMessages(writeCompleted);
                        if (result && Controller.ParentWindow != null)
                        {
                            System.IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                        }
                    }

                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        // IsCustomMethodAbort is set before the abort path is added, and the
                        // callback then moves the wizard into that path.
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("ProcessAbortFlow");
                        callback();
                    }
                });

                // The write runs at priority 1, and OnNext returns before the response arrives.
                asyncIOProvider.WriteHotItemsAsync(priority, asyncWriteCallback);
            }
            else
            {
                // Without pending edits, the buttons are enabled before the callback, the same
                // order as on the good write path.
                Wizard.SetButtonState(MethodPageButtonState.Enable);
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.RemoveAllPages();
            Wizard.IsCustomMethodAbort = true;
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
