/*
 * Handles a yes/no confirmation page. When the bound Yes item is true, Next writes DiagnosticCode
 * 4 to the device and queues YesFlow on success or Process_Abort_Flow on failure. Otherwise it
 * queues NoFlow and advances. In both cases the Yes and No selections are reset to false and the
 * hot items are cleared before the method returns.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    class RestoreFactoryConfig : MethodPage
    {
        public RestoreFactoryConfig(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null) { _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null"); return; }

            // Disables both Next and Back. Only the write callback re-enables Next, and Back is
            // not re-enabled by this method.
            Wizard.SetButtonState(MethodPageButtonState.DisableNext);
            Wizard.SetButtonState(MethodPageButtonState.DisableBack);

            // The bound items come from the controller treated as a WidgetController. Yes and No
            // are both read and reset through this collection.
            DataItemCollection dataItem = (Controller as WidgetController).BindableItemCollection;

            if (dataItem == null) { _Log.Error("RestoreFactoryConfig :: OnNext : dataItem value is Null"); return; }

            // Convert.ToBoolean returns false for a null UserValue, so an unset Yes takes the
            // NoFlow branch.
            if (Convert.ToBoolean(dataItem["Yes"].UserValue))
            {
                ItemValueCollection itemValues = new ItemValueCollection();
                itemValues.Add(new ItemValue("DiagnosticCode", 4));

                if (Controller.AsyncIO == null) { _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null"); return; }
                // A priority 1 write. Its callback can run after the resets below have already
                // happened.
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, itemValues, delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null) { _Log.Error("RestoreFactoryConfig :: OnNext : Verification value is Null"); return; }

                    // Next is re-enabled before the response is checked. It therefore ends up
                    // enabled even when the response is missing and the callback returns without
                    // advancing.
                    Wizard.SetButtonState(MethodPageButtonState.EnableNext);

                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("RestoreFactoryConfig :: OnNext : WriteResponse value is Null"); return;
                    }

                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        // On success, YesFlow is appended to the existing pages rather than
                        // replacing them.
                        Wizard.AddMethodPath("YesFlow");
                        callback.Invoke();
                        return;
                    }
                    else if (StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                });
            }
            else
            {
                if (Wizard != null)
                {
                    Wizard.AddMethodPath("NoFlow");
                    callback.Invoke();
                }
            }

            // These resets run right after the write starts, not after it completes, so the
            // selections are cleared whatever the write's outcome.
            if (dataItem.Contains("Yes")) dataItem["Yes"].UserValue = false;

            if (dataItem.Contains("No")) dataItem["No"].UserValue = false;

            if (Controller != null) Controller.ClearAllHotItems();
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
