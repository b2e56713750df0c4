/*
 * Commits the gas standard volume settings on Next and chooses where the wizard goes next. It
 * first rejects invalid hot items. When the page is dirty it sends six named items to the device
 * in one asynchronous write and reports write errors on the UI thread. Without waiting for that
 * write, it routes to GSV1Flow or CompleteFlow from the entered enable flag and flow rate unit
 * code, then clears the hot items. Cancel swaps the current path for CancelFlow.
 */
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class GSVMethod : MethodPage
    {
        /// <summary>
        /// Text block looked up on each Next. Its Dispatcher carries the write callback onto the UI
        /// thread; when it is null, write errors are not reported.
        /// </summary>
        StaticTextBlock _TextControl = null;

        public GSVMethod(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // Enter and ReEnter set the same Enable_Cancel state, so returning to the page looks
            // like a first entry.
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
        }

        public override void ReEnter()
        {
            base.ReEnter();
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("GSVMethod :: OnNext : Verification value is Null");
                return;
            }

            _TextControl = this.Controller.GetControl("SGUNote") as StaticTextBlock;

            // Invalid input stops the page: a warning is shown, the window is brought forward and
            // the buttons are re-enabled. The callback is not invoked, so the user stays on the
            // page to correct the entry.
            if (this.Controller.IsInValidHotItemsExist())
            {
                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1);

                //Bring the DTM window to foreground
                if (this.Controller.ParentWindow != null)
                {
                    System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(Handle);
                }

                this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
                return;
            }

            //Set the ButtonState of Next and Cancel buttons to disabled
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Next_Cancel);

            // Only a dirty page writes; a clean page goes straight to routing.
            if (this.Controller.IsDirty)
            {
                // Write data to device
                var EnableGasStdVolCalcs = this.Controller.GetItem("EnableGasStdVolCalcs") as EnumDataItem;
                var GSVFlowRateUnitCode = this.Controller.GetItem("GSVFlowRateUnitCode") as EnumDataItem;
                var GSVDensityRef = this.Controller.GetItem("GSVDensityRef") as DataItem;
                var GSVFlowCutOff = this.Controller.GetItem("GSVFlowCutOff") as DataItem;
                var DensityUnitCode = this.Controller.GetItem("DensityUnitCode") as EnumDataItem;
                var VolumeRateFactor = this.Controller.GetItem("VolumeRateFactor") as DataItem;

                ItemValueCollection itemValue = new ItemValueCollection();
                // All six items must exist and hold a value. If any one is missing, the method
                // logs and returns without writing, routing or invoking the callback.
                if (EnableGasStdVolCalcs == null || EnableGasStdVolCalcs.Value == null ||
                    GSVFlowRateUnitCode == null || GSVFlowRateUnitCode.Value == null ||
                    GSVDensityRef == null || GSVDensityRef.Value == null ||
                    GSVFlowCutOff == null || GSVFlowCutOff.Value == null ||
                    DensityUnitCode == null || DensityUnitCode.Value == null ||
                    VolumeRateFactor == null || VolumeRateFactor.Value == null)
                {
                    this._Log.Error("GSVMethod :: OnNext : Enum DataItem Value is Null");
                    return;
                }
                itemValue.Add(new ItemValue("EnableGasStdVolCalcs", EnableGasStdVolCalcs.Value));
                itemValue.Add(new ItemValue("GSVFlowRateUnitCode", GSVFlowRateUnitCode.Value));
                itemValue.Add(new ItemValue("GSVDensityRef", GSVDensityRef.Value));
                itemValue.Add(new ItemValue("GSVFlowCutOff", GSVFlowCutOff.Value));
                itemValue.Add(new ItemValue("DensityUnitCode", DensityUnitCode.Value));
                itemValue.Add(new ItemValue("VolumeRateFactor", VolumeRateFactor.Value));
                // The routing below runs immediately after this call and does not depend on the
                // write status.
                this.Controller.Device.WriteAsync(new OperationContext(), itemValue, delegate (WriteResponse writeResponse)
                {
                    // Only error statuses are reported, and only when the text block was found,
                    // since its dispatcher is needed.
                    if (writeResponse != null && StatusCode.IsError(writeResponse.Status) && this._TextControl != null)
                    {
                        // CheckAccess is true on the UI thread, so the handler runs directly
                        // there. Otherwise Dispatcher.Invoke runs the same handling synchronously
                        // on the UI thread.
                        if (this._TextControl.Dispatcher.CheckAccess())
                        {
                            if (this.Controller.HandleErrorWarningMessages(writeResponse))
                            {
                                //Bring the DTM window to foreground
                                if (this.Controller.ParentWindow != null)
                                {
                                    System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(Handle);
                                }
                            }
                        }
                        else 
                        {
                            this._TextControl.Dispatcher.Invoke(() =>
                                {
                                    if (this.Controller.HandleErrorWarningMessages(writeResponse))
                                    {
                                        //Bring the DTM window to foreground
                                        if (this.Controller.ParentWindow != null)
                                        {
                                            System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                            DTMPopupWindow.SetForegroundWindow(Handle);
                                        }
                                    }
                                });
                        }
                    }
                });
            }

            DataItem GSVEnabled = this.Controller.GetItem("EnableGasStdVolCalcs");
            DataItem flowRateUnits = this.Controller.GetItem("GSVFlowRateUnitCode");

            //Set the ButtonState of Next and Cancel buttons to Enabled
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

            // Routing reads the values held by the controller, not the device. With the enable
            // flag true and the unit code equal to 253, GSV1Flow follows. Any other code, an
            // enable flag of false, or a null value (which converts to false or 0) gives
            // CompleteFlow.
            if (GSVEnabled != null && flowRateUnits != null && System.Convert.ToBoolean(GSVEnabled.Value) && System.Convert.ToInt16(flowRateUnits.Value) == 253)
            {
                if (this.Wizard != null)
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("GSV1Flow");
                    callback.Invoke();
                    //Set the ButtonState of Next and Cancel buttons to Enabled
                    this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
                }
            }
            else
            {
                if (this.Wizard != null)
                {
                    this.Wizard.RemoveAllPages();
                    this.Wizard.AddMethodPath("CompleteFlow");
                    callback.Invoke();
                }
            }

            // Runs after routing on both branches, so the hot items are cleared even while the
            // write started above may still be in progress.
            this.Controller.ClearAllHotItems();
        }

        public override void OnCancel(UI.LoadCancelCallback callback)
        {
            // Clears IsMethodAborted, replaces the current method path with CancelFlow, and lets
            // the callback move into it.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
