/*
 * Takes the device type chosen on the page and stores it both in the controller and in
 * WizardContainer. It then writes the pending hot items if the controller is dirty and lets the
 * wizard continue. Cancel swaps the current method path for the cancel path.
 */
using System;

using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    class SelectDeviceMeasurementPage : MethodPage
    {
        public SelectDeviceMeasurementPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // If the controller or WizardContainer is null, the method returns without storing
            // anything or calling the callback.
            if (Controller == null || WizardContainer == null)
            {
               return;
            }
            SOLRELIO.Data.DataItem item = Controller.GetItem("ELVABEXDeviceSelect");
            if (item != null && item.Value != null)
            {
                _Log.Debug("SelectDeviceMeasurementPage : Selected Device Type : " + item.Value);
                Controller.SetValue("ELVABEXDeviceSelect", item.Value);
                WizardContainer.SetValue("ELVABEXDeviceSelect", item.Value);
            }

            //Write Section.
            if (Controller.IsDirty)
            {
                // A write that is not good goes on to the abort path, as on the calibration data page.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCallback)
                {
                    if (writeCallback == null || !StatusCode.IsGood(writeCallback.Status))
                    {
                        this.Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                    // The callback runs for both outcomes; after a failure, the abort path queued
                    // above decides where the wizard goes.
                    callback();
                });
            }
            else
            {
                callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Base cancel handling runs first; then the abort flag is cleared and only the current
            // method path is replaced.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
