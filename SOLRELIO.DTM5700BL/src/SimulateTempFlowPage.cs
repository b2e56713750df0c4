/*
 * Turns the user's line temperature waveform choice into the next wizard path and writes that
 * choice to the device. Enter reads LineTempWaveformCode with the buttons disabled and re-enables
 * them as soon as a response arrives. On Next the user value queues FixedValueFlow for 1 or
 * TriangularSineFlow for 2 or 3 and is then written. A good write clears the hot items, a failed
 * one replaces the pages with the abort path, and both then invoke the callback.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class SimulateTempFlowPage : MethodPage
    {
        public SimulateTempFlowPage(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Method called when entering this page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // The buttons are disabled before the null check, so a missing controller or device
            // leaves them disabled.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateTempFlowPage :: Initialize : Verification value  is NULL");
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new SOLRELIO.Data.Item("LineTempWaveformCode"));

            Controller.Device.ReadAsync(new SOLRELIO.Common.OperationContext() { SessionID = Controller.SessionID }, items, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                // The buttons are re-enabled with or without results, and no data item is updated
                // from this read.
                if (readResponse == null || (readResponse.ResultCollection) == null)
                {
                    Wizard.SetButtonState(MethodPageButtonState.Enabled);
                    return;
                }

                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            });

        }

        /// <summary>
        /// Method called when leaving this page
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateTempFlowPage :: OnNext : Verification is failed");
                return;
            }

            SOLRELIO.Data.DataItem tempDataItem = Controller.GetItem("LineTempWaveformCode");
            // Without a user value, Next returns here without writing and without invoking the
            // callback.
            if (tempDataItem == null || tempDataItem.UserValue == null)
            {
                _Log.Error("SimulateDensityFlowPage :: OnNext : DataItem value is Null");
                return;
            }

            // Convert.ToUInt16 throws for unconvertible values or values outside 0 to 65535. Codes
            // 2 and 3 both queue TriangularSineFlow, and any other code, for example 0, queues
            // nothing.
            if (Convert.ToUInt16(tempDataItem.UserValue) == 1)
            {
                Wizard.AddMethodPath("FixedValueFlow");
            }
            else if (Convert.ToUInt16(tempDataItem.UserValue) == 2)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }
            else if (Convert.ToUInt16(tempDataItem.UserValue) == 3)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }

            SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
            // The value is written whether or not it changed, since IsDirty is not checked on this
            // page.
            itemValues.Add(new SOLRELIO.Data.ItemValue(tempDataItem.Name, tempDataItem.UserValue));

            // This OperationContext has no session ID set, unlike the one used by the read in
            // Enter.
            Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext(), itemValues, delegate(SOLRELIO.Client.WriteResponse writeCompleted)
            {
                // A missing response or result set returns without invoking the callback.
                if (Controller == null || Controller.Device == null || writeCompleted == null || (writeCompleted.ResultCollection) == null)
                {
                    _Log.Error("SimulateDensityFlowPage :: WriteAsync : Verification is failed");
                    return;
                }

                

                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }

                else
                {
                    if (StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }

                    // On failure the page leaves and every page is replaced by the abort path,
                    // without setting the custom-abort flag.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Reached after good and failed writes alike, so the wizard advances to either the
                // waveform path or the abort path.
                callback.Invoke();

            }
            );
        }

        /// <summary>
        /// Method called when cancel this method
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel marks a custom abort, drops all remaining pages and queues the cancel path.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }


    }
}
