/*
 * Wizard page where the user picks a printer type. On Next it reads the user value of
 * "printer_type" and appends "NoneFlow" when it equals 6, otherwise "PrintFlow". If the controller
 * has unsaved edits, those are written to the device before the wizard moves on. A failed write
 * shows the device's messages, clears the pages and redirects to "Process_Abort_Flow". Cancel ends
 * the wizard in "CancelFlow".
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// 4.1.5	Select Printer Type Configuration
    /// </summary>
    internal class SelectPrinterOptionPage : MethodPage
    {   
        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Type of ILogger</param>
        public SelectPrinterOptionPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Appends the forward path name on basis of the user value.
        /// </summary>
        /// <param name="callback">method with no parameters that returns Void(doesn't returns nothing)</param>
        public override void OnNext(LoadNextCallback callback)
        {

            // With any of these missing, the callback is not invoked, so the wizard stays on this
            // page.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("SelectPrinterOptionPage :: OnNext : Controller or Device or Wizard is null");
                return;
            }
            //set data and build forward path
            ushort outputTypeValue;

            DataItem outputType = Controller.GetItem("printer_type");
            // A missing item or user value still invokes the callback, with no path appended, so
            // the wizard moves on along its current path.
            if (outputType == null || outputType.UserValue == null)
            {
                _Log.Error("SelectPrinterOptionPage :: OnNext : outputType or outputType.Value is null");
                callback.Invoke(); 
                return;
            }
            else if (!(ushort.TryParse(outputType.UserValue.ToString(), out outputTypeValue)))
            {
                // Text that is not a number, or is outside 0..65535 (for example "-1" or "70000"),
                // logs and returns without invoking the callback.
                _Log.Error("SelectPrinterOptionPage :: OnNext : outputType or outputType.Value is false");
                return;
            }
            else
            {
                // The path is appended before the write. On a failed write the pages are cleared
                // and the abort path replaces it.
                Wizard.AddMethodPath(outputTypeValue == 6 ? "NoneFlow" : "PrintFlow");
                // All buttons stay disabled while the write is pending, so Next cannot start a
                // second write.
                Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
                // With no pending edits, nothing is written: the buttons are enabled again and the
                // wizard advances at once.
                if (Controller.IsDirty)
                {
                    //To write data and proceed
                    Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, (writeCompleted) =>
                    {
                        if (Controller == null || Controller.Device == null || Wizard == null)
                        {
                            _Log.Error("SelectPrinterOptionPage :: OnNext : Controller or Device or Wizard is null");
                            return;
                        }
                        // Check the response from device for WriteAsync
                        if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                        {
                            // Hot items are cleared only after a good write, so later pages do not
                            // send the same edits again.
                            _Log.Info("SelectPrinterOptionPage :: OnNext : Write Value Successful");
                            Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                            Controller.ClearAllHotItems();
                            callback.Invoke();
                        }
                        else
                        {
                            // A null response skips the message handling but still takes the abort
                            // route below.
                            if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                            {
                                _Log.Info("SelectPrinterOptionPage :: OnNext : Write Value UnSuccessful");
                                // The window is brought to the foreground only when
                                // HandleErrorWarningMessages returns true.
                                if (Controller.HandleErrorWarningMessages(writeCompleted))
                                {
                                    if (Controller.ParentWindow != null)
                                    {
                                        var window = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTM.DTMPopupWindow.SetForegroundWindow(window);
                                    }
                                }
                            }
                            if (Wizard != null)
                            {
                                // Leave runs before the pages are removed. The buttons are not
                                // enabled again on this route, and the callback then moves the
                                // wizard into the abort path.
                                Leave(); 
                                Wizard.RemoveAllPages();
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                }
                else
                {
                    // This covers a clean page, where there are no edits to write.
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Overriding  the OnCancel method
        /// </summary>
        /// <param name="callback">Type of LoadCancelCallback delegate</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Same cancel sequence as the current-printer page: abort flag, clear pages,
            // "CancelFlow", then the callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Entering method
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }    

        #endregion
    }
}
