/*
 * Checks and writes the user's pending channel C edits before advancing. Entries that fail their
 * input mask stop the step with a warning and leave the buttons enabled. Valid pending items are
 * written in one asynchronous call, and its result decides between continuing and the abort flow.
 * With nothing pending, the page advances at once. Cancel marks a custom abort and replaces every
 * queued page with the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ChannelCPage : MethodPage
    {
        public ChannelCPage(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ChannelCPage :: OnNext : Verification value is NULL");
                return;
            }

            // Checked before writing so that no entry failing its input mask reaches the device.
            // The callback is not called, which keeps the user on this page to correct the entry.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
 "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Second, false);
                if (Controller.ParentWindow != null)
                {
                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                return;
            }

            // Hot items are edited values not yet written. They are cleared only after a good
            // write.
            ItemValueCollection hotItemsCollection = Controller.GetHotItems();
            if (hotItemsCollection != null && hotItemsCollection.Count > 0)
            {
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, hotItemsCollection, delegate(WriteResponse writeResponse)
                {
                    // The checks are repeated because this callback runs after the write
                    // completes, when the page state may have changed.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("ChannelCPage :: OnNext : Wizard is NULL");
                        return;
                    }

                    // A response without a result collection ends here, without advancing or
                    // aborting.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChannelCPage :: OnNext : Verification value is NULL");
                        return;
                    }

                    if (writeResponse != null && Controller != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        _Log.Info("ChannelCPage :: OnNext :Write value is Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(writeResponse) && Controller.ParentWindow != null)
                        {
                            var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                    }
                    // Any outcome other than a good status ends here, including a status that is
                    // neither good nor error. The queued pages are dropped and the abort flow
                    // runs.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                });
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
            {
                _Log.Error("ChannelCPage :: OnCancel : Wizard is NULL");
                return;
            }
            // Unlike the pages that only swap their current path, this sets the custom abort flag
            // and clears every queued page before queuing the cancel flow.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
