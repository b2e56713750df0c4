/*
 * Runs one wizard page that starts a device operation by sending the single item "start_aoc"
 * through the controller's asynchronous read, then chooses the next method path from the reply. A
 * good status adds "RunBatcherFlow". Any other status clears every page and adds
 * "Process_Abort_Flow". Cancel swaps the current path for "CancelFlow". In both methods the wizard
 * callback runs only after the next path is set. An early return on a null controller, device or
 * wizard skips the callback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class AOCCalibrationMethod : MethodPage
    {
        public AOCCalibrationMethod(NLog.Logger logger)
            : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("AOCCalibrationMethod :: OnNext : Controller value is Null");
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("AOCCalibrationMethod :: OnNext : Wizard is Null");
                return;
            }
            // The buttons stay disabled until the read callback below re-enables them.
            Wizard.SetButtonState(MethodPageButtonState.Cancel);
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            ItemCollection writes = new ItemCollection();
            writes.Add(new SOLRELIO.Data.Item("start_aoc"));
            // The reply arrives later on a callback, so Controller and Wizard are checked again
            // here. If either is null, or the response is null, the method returns without calling
            // callback and the buttons stay disabled.
            Controller.AsyncIO.ReadAsync(new OperationContext(), writes, (DeviceReadCallback)((readResponse) =>
            {
                if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
                {
                    _Log.Error("AOCCalibrationMethod :: OnNext : Controller value is Null");
                    return;
                }
                if (readResponse == null)
                {
                    _Log.Error("AOCCalibrationMethod :: OnNext : writeResponse value is Null");
                    return;
                }
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                {
                    Wizard.AddMethodPath("RunBatcherFlow");
                    callback();
                }
                else
                {
                    // For an error status the controller handles the message first. The parent
                    // window is brought to the foreground only when that call returns true and a
                    // parent window exists. A status that is neither good nor error still falls
                    // through to the abort path.
                    if ((readResponse != null) && (Controller != null) && (StatusCode.IsError(readResponse.Status)) && Controller.HandleErrorWarningMessages(readResponse) && Controller.ParentWindow != null)
                    {
                        var windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }
                    // Every page is removed before the abort path is added, so the abort flow
                    // follows directly.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();

                }

            }));
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
            {
                _Log.Error("AOCCalibrationMethod :: OnCancel : writeResponse value is Null");
                return;
            }
            // Clears the aborted flag, then replaces the current method path with the cancel path
            // before the callback lets the wizard continue.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
