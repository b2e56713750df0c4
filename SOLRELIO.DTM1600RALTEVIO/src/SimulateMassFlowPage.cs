/*
 * Wizard page where the user picks the mass flow simulation waveform. Enter disables Next and
 * reads the waveform code item from the device, re-enabling the buttons once the read completes.
 * OnNext maps the chosen code to a follow-up method path, writes the code to the device and, on a
 * failed write, drops the remaining pages and queues the abort flow. Cancel clears every page and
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
    /// This Page describes Mass Flow Vaule page methodpage. 
    /// This inherits MethodPage which represents the UI for taking single input parameter from the user 
    /// along with User's Description and Help documents. 
    /// </summary>
    internal class SimulateMassFlowPage : MethodPage
    {
        ///
        ///<Summary>
        ///Public constructor sets the logger
        ///</Summary>
        /// <param name="logger">Nlog Logger</param>
        public SimulateMassFlowPage(Logger logger)
            : base(logger)
        {

        }

        ///
        ///<Summary>
        ///Entering Product Information from Device page
        ///</Summary>
        public override void Enter()
        {
            base.Enter();
            // Next is held disabled until the read completes. If the controller check fails,
            // nothing re-enables it.
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateMassFlowPage :: Initialize : Verification value  is NULL");
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item(ItemName.MassFlowWaveformCode));
            // Both outcomes of the read re-enable the buttons; the response only decides whether
            // the early return is taken.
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
        ///Navigating Mass flow ValueControl from one page to Next Page
        ///</Summary>
        /// <param name="callback"> Calls LoadNextCallback </param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateMassFlowPage :: OnNext : Verification is failed");
                return;
            }
            DataItem writeItem = Controller.GetItem(ItemName.MassFlowWaveformCode);
            // Unlike the guard above, this path re-enables the buttons before returning, so the
            // user can retry. The callback is not called.
            if (writeItem == null || writeItem.UserValue == null)
            {
                _Log.Error("SimulateMassFlowPage :: OnNext : DataItem value is Null");
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                return;
            }

            // The code is converted to a 16-bit unsigned value, which throws for non-numeric or
            // out-of-range input. 1 selects FixedValueFlow, 2 and 3 both select
            // TriangularSineFlow, and any other value queues nothing.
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
            // Only the waveform code item is written, using the value the user entered. The path
            // above is already queued whatever the write result.
            ItemValueCollection valuesToWrite = new ItemValueCollection();
            valuesToWrite.Add(new ItemValue(writeItem.Name, writeItem.UserValue));

            Controller.AsyncIO.WriteAsync(new OperationContext(), valuesToWrite, writeCompleted =>
            {
                // If any check fails, the handler returns without invoking the callback.
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {
                    _Log.Error("SimulateMassFlowPage :: WriteAsync : Verification is failed");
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
                    // The abort steps run only when the wizard is still present. The callback
                    // below is called either way.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Called on both success and failure, so the wizard moves to the queued flow or
                // the abort flow.
                callback();
            });
        }

        /// <summary>
        /// It will call when user clicks on cancel button.
        /// </summary>
        /// <param name="callback"> Calls LoadCancelCallback </param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Marks a custom abort and drops all pages before queuing CancelFlow and handing
            // control back.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
