/*
 * Drives a density waveform simulation page. Entering it reads the device's current waveform code
 * into the select control. Next routes the wizard by the chosen code and writes that code back to
 * the device. A good write clears the hot items; a failed one removes the queued pages and adds
 * the abort path. Cancel marks the abort as custom and queues the cancel flow in place of all
 * pages.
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
    class SimulateRDFlowPage : MethodPage
    {
        public SimulateRDFlowPage(ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Busy);
            
            // With no controller or device, the error is logged and no read is started.
            if(Controller == null || Controller.Device == null)
            {
               _Log.Error("SimulateRDFlowPage :: Initialize : Verification value  is NULL");
               return;
            }
            // The control is looked up once here and captured by the read delegate below, which
            // may run later.
            SelectControl selectcontrol = Controller.GetControl("DensityWaveformCode") as SelectControl;
            
            
                // Read Current Instrument Value.
            SOLRELIO.Data.ItemCollection items = new ItemCollection();
            items.Add(new Item("DensityWaveformCode"));

            // Every response, with or without the waveform value, resets the buttons.
            Controller.Device.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                if (readResponse != null && readResponse.ResultCollection != null)
                {
                    if (readResponse.ResultCollection.Contains("DensityWaveformCode") && readResponse.ResultCollection["DensityWaveformCode"].Value != null)
                    {
                        // Update the Value 
                        if(selectcontrol != null && selectcontrol.DataItem != null)
                        {
                            // The control's DataItem is set only when the response holds a
                            // non-null value for the waveform code.
                            selectcontrol.DataItem.SetValue(readResponse.ResultCollection["DensityWaveformCode"].Value);
                        }
                    }
                }
                Wizard.SetButtonState(MethodPageButtonState.Back);
            });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SimulateRDFlowPage :: OnNext : Verification is failed");
                return;
            }
            DataItem dataitem = Controller.GetItem("DensityWaveformCode");
            // A missing item or user value stops Next before any path is added or anything is
            // written, and the callback is not called.
            if (dataitem == null ||  dataitem.UserValue == null)
            {
                _Log.Error("SimulateRDFlowPage :: OnNext : DataItem value is Null");
                return;
            }
            // For example, a user value of 2 adds TriangularSineFlow, as 3 does, and 1 adds
            // FixedValueFlow; other codes add nothing. A value that is not numeric, or is outside
            // the UInt16 range, makes Convert throw.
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
            values.Add(new ItemValue(dataitem.Name, dataitem.UserValue));
            // The single item is written through AsyncIO with a default operation context, and the
            // callback is called only from inside this delegate.
            Controller.AsyncIO.WriteAsync(new OperationContext(), values, delegate(WriteResponse writeCompleted)
            {
                // A missing controller, device, response or result collection logs an error and
                // returns without calling the callback.
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {

                    _Log.Error("SimulateRDFlowPage :: WriteAsync : Verification is failed");
                    return;
                }

                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    this.Controller.ClearAllHotItems();
                }
                else
                {
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        // The parent window is brought to the foreground only when the error
                        // messages were handled and a parent window exists.
                        if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                        {
                            IntPtr mainHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(mainHwnd);
                        }
                    }
                  
                    // Without a wizard, the page is not left and no abort path is added, but the
                    // callback still runs.
                    if (Wizard != null)
                    {
                       this.Leave();
                       Wizard.RemoveAllPages();
                       Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                callback.Invoke();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Cancel sets the custom abort flag and drops all pages, not just the current path,
            // before queuing the cancel flow.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
