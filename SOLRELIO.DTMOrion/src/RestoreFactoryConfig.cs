/*
 * Wizard page that restores the factory configuration only when the user's Yes item is true. On
 * Yes it writes 4 to DiagnosticCode. A good status then selects YesFlow, and any other status that
 * comes with a result collection selects Process_Abort_Flow. Otherwise it queues NoFlow without
 * writing anything. Cancel swaps the current path for CancelFlow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// MethodPage for RestoreFactoryConfig
    /// </summary>
    class RestoreFactoryConfig : MethodPage
    {
        /// <summary>
        /// Method Page constructor
        /// </summary>
        /// <param name="logger"></param>
        public RestoreFactoryConfig(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// On Restore Next, write '4' to DiagnosticCode
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Each early return in this method exits without invoking callback.
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }

            this.Wizard.SetButtonState(MethodPageButtonState.Disabled);
            this.Wizard.SetButtonState(MethodPageButtonState.ReadOnly);

            // BindableItemCollection is reached through WidgetController, so the controller is
            // cast to that type to read the user's choice.
            var bindableCol = (this.Controller as WidgetController).BindableItemCollection;
            if (bindableCol == null)
            {
                return;
            }

            // Convert.ToBoolean turns a null UserValue into false, so an unset Yes item takes the
            // NoFlow branch.
            if (Convert.ToBoolean(bindableCol["Yes"].UserValue))
            {
                ItemValueCollection dataToWrite = new ItemValueCollection();
                dataToWrite.Add(new ItemValue("DiagnosticCode", 4));
                if (this.Controller.AsyncIO == null)
                {
                    return;
                }

                // A default OperationContext is used, with no priority set.
                this.Controller.AsyncIO.WriteAsync(new OperationContext(), dataToWrite, new DeviceWriteCallback((writeResponse) =>
                {
                    if (this.Controller == null || this.Controller.Device == null)
                    {
                        return;
                    }

                    // Buttons are restored before the response is examined, so they are Normal on
                    // every path that gets this far.
                    this.Wizard.SetButtonState(MethodPageButtonState.Normal);

                    // A null response or missing results ends here without choosing a flow or
                    // invoking callback.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        return;
                    }

                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Debug("RestoreFactoryConfig :: Write successfull.");
                        this.Wizard.AddMethodPath("YesFlow");
                        callback.Invoke();
                        return;
                    }
                    else if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Debug("RestoreFactoryConfig :: Write failed.");
                        bool writeFailMsgShown = this.Controller.HandleErrorWarningMessages(writeResponse);
                        if (writeFailMsgShown)
                        {
                            if (this.Controller.ParentWindow != null)
                            {
                                IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(wnd);
                            }
                        }
                    }
                    // Reached for an error status and for a status that is neither good nor error.
                    // The pages are dropped so that Process_Abort_Flow follows.
                    if (this.Wizard != null)
                    {
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                }));
            }
            else
            {
                // No write happens when Yes is false. NoFlow is appended without removing the
                // existing pages.
                this.Wizard.AddMethodPath("NoFlow");
                callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

    }
}
