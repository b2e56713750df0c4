/*
 * Runs the Next and Cancel steps of one wizard page. Next sets the controller's ActiveCalibration
 * item to the value it currently holds. It then writes the pending hot items if the controller is
 * dirty, and lets the wizard continue only after that write answers. Cancel swaps the current
 * method path for the cancel path.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    class SelectCalibrationNumberPage : MethodPage
    {
        public SelectCalibrationNumberPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller the method returns before the callback is ever called.
            if (Controller == null )
            {
               return;
            }

            SOLRELIO.Data.DataItem item = Controller.GetItem("ActiveCalibration");
            if (item != null && item.Value != null)
            {
                _Log.Debug("SelectDeviceMeasurementPage : ActiveCalibration : " + item.Value);
                Controller.SetValue("ActiveCalibration", item.Value);
            }

           
            //Write Section.

            if (Controller.IsDirty)
            {
                // A write that is not good goes on to the abort path, as on the next page.
                Controller.AsyncIO.WriteHotItemsAsync(0, delegate(WriteResponse writeCallback)
                {
                    if (writeCallback == null || !StatusCode.IsGood(writeCallback.Status))
                    {
                        this.Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                    // The callback runs after both good and failed writes, so the wizard goes
                    // either to the next page or to the abort path queued just above.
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
            // Clears the abort flag and replaces only the current method path, leaving the other
            // queued pages in place.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
