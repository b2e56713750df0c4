using System;

using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Records the chosen device type on both the controller and the wizard container so later
    /// pages can read it.
    /// </summary>
    class SelectDeviceMeasurementPage : MethodPage
    {
        public SelectDeviceMeasurementPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || WizardContainer == null)
            {
               return;
            }
            SOLRELIO.Data.DataItem item = Controller.GetItem("ELVABEXDeviceSelect");
            // A null selection skips storing but still goes on to write any dirty items.
            if (item != null && item.Value != null)
            {
                _Log.Debug("SelectDeviceMeasurementPage : Selected Device Type : " + item.Value);
                Controller.SetValue("ELVABEXDeviceSelect", item.Value);
                WizardContainer.SetValue("ELVABEXDeviceSelect", item.Value);
            }

            //Write Section.
            if (Controller.IsDirty)
            {
                // The callback fires whatever the write status is; failures do not stop the wizard
                // here.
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
