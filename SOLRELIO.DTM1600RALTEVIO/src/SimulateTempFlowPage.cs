/*
 * Wizard page where the user picks the line temperature simulation waveform. Enter disables Next,
 * reads the waveform code item from the device, and re-enables the buttons when the read returns.
 * OnNext queues a follow-up method path from the chosen code and writes the code to the device. A
 * failed write drops the remaining pages and queues the abort flow. Cancel clears all pages and
 * queues the cancel flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
namespace SOLRELIO.DTM1600RALTEVIO
{
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;
    using System;

    /// <summary>
    /// This Page describes Temperature Vaule page methodpage. 
    /// This inherits MethodPage which represents the UI for taking single input parameter from the user 
    /// along with User's Description and Help documents. 
    /// </summary>
    internal class SimulateTempFlowPage : MethodPage
    {
        /// <summary>
        /// Simulate Temperature Flow Page
        /// </summary>
        /// <param name="logger"></param>
        public SimulateTempFlowPage(Logger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Entering Simulating Temperature Page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Next stays disabled until the read below completes, and stays disabled if the
            // controller check fails.
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateTempFlowPage :: Initialize : Verification value  is NULL");
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item(ItemName.LineTempWaveformCode));
            // The buttons are re-enabled in both branches; the values read are not examined here.
            Controller.Device.ReadAsync(new OperationContext(), items, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    Wizard.SetButtonState(MethodPageButtonState.Enabled);
                    return;
                }
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            });
        }

        ///
        ///<Summary>
        ///Navigating Temperature Value Control from one page to Next Page
        ///</Summary>
        /// <param name="callback"> Calls LoadNextCallback </param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateTempFlowPage :: OnNext : Verification is failed");
                return;
            }
            DataItem writeItem = Controller.GetItem(ItemName.LineTempWaveformCode);
            // With no item or no user value the method returns, without calling the callback or
            // changing the buttons.
            if (writeItem == null || writeItem.UserValue == null)
            {
                _Log.Error("SimulateDensityFlowPage :: OnNext : DataItem value is Null");
                return;
            }

            // UserValue is converted to a 16-bit unsigned number, which throws on non-numeric or
            // out-of-range values. For example, 1 queues FixedValueFlow, 2 or 3 queue
            // TriangularSineFlow, and any other value adds no path.
            if (Convert.ToUInt16(writeItem.UserValue) == 1)
            {
                Wizard.AddMethodPath("FixedValueFlow");
            }
            else if (Convert.ToUInt16(writeItem.UserValue) == 2)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }
            else if (Convert.ToUInt16(writeItem.UserValue) == 3)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }
            // The write carries only the waveform code item. The path has been queued before its
            // result is known.
            ItemValueCollection valuesToWrite = new ItemValueCollection();
            valuesToWrite.Add(new ItemValue(writeItem.Name, writeItem.UserValue));

            Controller.AsyncIO.WriteAsync(new OperationContext(), valuesToWrite, writeCompleted =>
            {
                // If any check fails, the handler returns without calling the callback.
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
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
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        bool isHandledWarning = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (isHandledWarning && Controller.ParentWindow != null)
                        {
                            IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(parentHandle);
                        }
                    }
                    // The abort steps (leave, remove all pages, queue Process_Abort_Flow) run only
                    // when the wizard still exists.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Called whether the write succeeded or failed, so the wizard advances to the
                // queued flow or the abort flow.
                callback();
            });
        }

        /// <summary>
        /// It will call when user clicks on cancel button.
        /// </summary>
        ///<Summary>
        ///This methods navigate to cancel flow page
        ///</Summary>
        /// <param name="callback"> Calls LoadCancelCallback </param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancelling flags a custom abort, clears all pages, and then queues CancelFlow.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
