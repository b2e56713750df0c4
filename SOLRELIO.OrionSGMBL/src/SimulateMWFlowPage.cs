/*
 * Lets the user choose a density waveform code for simulation and writes it to the device. On
 * entry, the current code is read from the device into the page's select control while the buttons
 * are busy. On Next, the chosen code picks the next method path and the value is written. A good
 * write clears the hot items; a bad one sends the wizard to the abort path. Cancel marks a custom
 * abort and replaces all pages with the cancel path.
 */
using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;
 
namespace SOLRELIO.OrionSGMBL
{
    class SimulateMWFlowPage : MethodPage
    {
        public SimulateMWFlowPage(ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();
            // Buttons stay busy until the read completes; a response without a usable value also
            // resets them.
            Wizard.SetButtonState(MethodPageButtonState.Busy);
            
            if(Controller == null || Controller.Device == null)
            {
               _Log.Error("SimulateMWFlowPage :: Initialize : Verification value  is NULL");
               return;
            }
            SelectControl selectcontrol = Controller.GetControl("DensityWaveformCode") as SelectControl;
            
            
                // Read Current Instrument Value.
            SOLRELIO.Data.ItemCollection items = new ItemCollection();
            items.Add(new Item("DensityWaveformCode"));

            Controller.Device.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    if (readResponse.ResultCollection.Contains("DensityWaveformCode") && readResponse.ResultCollection["DensityWaveformCode"].Value != null)
                    {
                        // Update the Value 
                        if(selectcontrol != null && selectcontrol.DataItem != null)
                        {
                            selectcontrol.DataItem.SetValue(readResponse.ResultCollection["DensityWaveformCode"].Value);
                        }
                    }
                }
                Wizard.SetButtonState(MethodPageButtonState.Back);
            });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // A null controller or device, or a missing data item or user value below, returns
            // without writing and without calling the callback.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateMWFlowPage :: OnNext : Verification is failed");
                return;
            }
            DataItem dataitem = Controller.GetItem("DensityWaveformCode");
            if (dataitem == null ||  dataitem.UserValue == null)
            {
                _Log.Error("SimulateMWFlowPage :: OnNext : DataItem value is Null");
                return;
            }
            // Code 1 adds FixedValueFlow, and codes 2 and 3 both add TriangularSineFlow. Any other
            // value, for example 0, adds no path, but the value is still written.
            if(Convert.ToUInt16(dataitem.UserValue) == 1)
            {
                 Wizard.AddMethodPath("FixedValueFlow");
            }
            else if (Convert.ToUInt16(dataitem.UserValue) == 2)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }
            else if (Convert.ToUInt16(dataitem.UserValue) == 3)
            {
                Wizard.AddMethodPath("TriangularSineFlow");
            }

            //write the value to the device.
            ItemValueCollection values = new ItemValueCollection();
            // Only this one item is written, under its own name with its user value, not the whole
            // set of hot items.
            values.Add(new ItemValue(dataitem.Name, dataitem.UserValue));
            Controller.AsyncIO.WriteAsync(new OperationContext(), values, delegate(WriteResponse writeCompleted)
            {
                // If the controller, device, response or result collection is missing when the
                // write completes, the error is logged and the callback is not called.
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {

                    _Log.Error("SimulateMWFlowPage :: WriteAsync : Verification is failed");
                    return;
                }

                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    // A good write clears all hot items before the callback lets the wizard
                    // continue.
                    this.Controller.ClearAllHotItems();
                }
                else
                {
                    // Only an error status shows messages and raises the parent window, but any
                    // status that is not good leads to the abort path below.
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            IntPtr mainHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(mainHwnd);
                        }
                    }
                  
                    if (Wizard != null)
                    {
                       this.Leave();
                       Wizard.RemoveAllPages();
                       Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // The callback runs after both outcomes, so the wizard follows either the waveform
                // path chosen above or the abort path.
                callback.Invoke();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Unlike pages that replace only the current path, cancelling here removes all pages
            // and marks the abort as custom.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
