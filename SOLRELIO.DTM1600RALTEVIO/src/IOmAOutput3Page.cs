/*
 * Wizard page that finishes channel C. OnNext queues the channel D flow, or its unlicensed
 * variant, then writes the controller's hot items as an explicit collection. A good write clears
 * them and advances, and any other reply replaces all queued pages with the abort flow. With no
 * hot items the page advances at once. Cancel sets a custom abort and clears every queued page
 * before CancelFlow.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class IOmAOutput3Page : MethodPage
    {
        public IOmAOutput3Page(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Override

        /// <summary>
        /// Write list of datas for Channel C.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                return;
            }
            // The next channel is chosen before the write, so a failed write later discards it
            // through RemoveAllPages.
            if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
            {
                Wizard.AddMethodPath("ChannelDFlow");
            }
            else
            {
                Wizard.AddMethodPath("ChannelDNotLicensedFlow");
            }
            ItemValueCollection hotItems = Controller.GetHotItems();
            // Uses GetHotItems and WriteAsync with priority 0 instead of WriteHotItemsAsync; a
            // null or empty collection skips the write.
            if (hotItems != null && hotItems.Count > 0)
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, hotItems, delegate(WriteResponse writeResponse)
                {
                    // Re-checked inside the delegate; callback is not called if any part is
                    // missing.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("IOmAOutput3Page :: OnNext : Verification value is Null");
                        return;
                    }
                    if (writeResponse != null && Controller != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else
                        if (writeResponse != null && Controller != null && StatusCode.IsError(writeResponse.Status) && Controller.HandleErrorWarningMessages(writeResponse))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(parentHandle);
                            }
                        }
                        // Despite the indentation, these lines follow the if/else-if, so they run
                        // for every non-good reply, with or without a shown message.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();

                });
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Next);
                callback();
            }            
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Marks a custom abort and empties the page queue, so CancelFlow is the only path left
            // when callback runs.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
