using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;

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
            if (Controller == null || WizardContainer == null)
            {
               return;
            }
            SOLRELIO.Data.DataItem item = Controller.GetItem("CalibrationType");
            if (item != null && item.Value != null)
            {
                _Log.Debug("SelectDeviceMeasurementPage : CalibrationType : " + item.Value);
                Controller.SetValue("CalibrationType", item.Value);
                WizardContainer.SetValue("CalibrationType", item.Value);
            }

            //Write Section.
            if (Controller.IsDirty)
            {
                // The write result is ignored; the wizard advances even if the write failed.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCallback)
                {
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
