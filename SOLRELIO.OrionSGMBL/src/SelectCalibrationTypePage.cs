/*
 * Copies the CalibrationType item's value onto both the controller and the wizard container when
 * Next is pressed, then writes any dirty hot items before letting the wizard advance. A failed or
 * missing write response clears the queued pages and queues the abort path, and the callback still
 * fires so the wizard moves into it. Cancel swaps the current method path for the cancel path.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Stores the calibration type that SelectCalibrationOptionPage later reads to hide the medium
    /// option.
    /// </summary>
    class SelectCalibrationTypePage : MethodPage 
    {
        public SelectCalibrationTypePage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // With no controller or container the callback is never called, so the wizard stays on
            // this page.
            if (Controller == null || WizardContainer == null)
            {
               return;
            }
            SOLRELIO.Data.DataItem item = Controller.GetItem("CalibrationType");
            // A null item or value stores nothing on either side, but dirty items are still
            // written below.
            if (item != null && item.Value != null)
            {
                _Log.Debug("SelectDeviceMeasurementPage : CalibrationType : " + item.Value);
                Controller.SetValue("CalibrationType", item.Value);
                WizardContainer.SetValue("CalibrationType", item.Value);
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
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
