/*
 * Reads the channel C type assignment, queues the method path that value selects, and then writes
 * any pending edits to the device before letting the wizard advance. The path is queued before the
 * write starts. A write that is not good must therefore clear all pages and substitute the abort
 * flow. On cancel, only the current method path is swapped for the cancel flow, and the aborted
 * flag is cleared rather than set.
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
    class ChannelCOption : MethodPage
    {
        public ChannelCOption(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller, a device and a wizard, the method returns without calling the
            // callback, so the wizard does not advance.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ChannelCOption :: OnNext : Verification value is Null");
                return;
            }

            DataItem dataitem = Controller.GetItem("OutputChannelCTypeAssignment");
            // A missing assignment cannot choose a branch, so the page is left, all queued pages
            // are dropped and the abort flow runs instead.
            if ((null == dataitem) || (null == dataitem.UserValue))
            {
                _Log.Error("ChannelCOption :: OnNext : OutputChannelCTypeAssignment value is Null");
                if (Wizard != null)
                {
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
                return;
            }
            // The value is compared as text. For example, a UserValue of 10, whether number or
            // string, becomes "10" and queues FrequencyOutput1Flow. Any value other than 3, 4, 6
            // or 10 queues no extra path.
            if ((dataitem.UserValue).ToString() == "3")
            {
                Wizard.AddMethodPath("mA3Flow");
            }

                 else if ((dataitem.UserValue).ToString() == "4")
            {
                Wizard.AddMethodPath("DiscreteOutput2Flow");
            }

             else if ((dataitem.UserValue).ToString() == "6")
            {
                Wizard.AddMethodPath("NoneFlow");
            }

             else if ((dataitem.UserValue).ToString() == "10")
            {
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            // Only pending edits are written. With none, the wizard advances at once along the
            // path queued above.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCompleted)
                {
                    if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                     }
                    // Reached after an error status, and also for a null response or a status that
                    // is neither good nor error. All of these replace the queued path with the
                    // abort flow.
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
                callback();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {

            if (Wizard != null)
            {
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("CancelFlow");
                callback();
            }
        }
    }
}
