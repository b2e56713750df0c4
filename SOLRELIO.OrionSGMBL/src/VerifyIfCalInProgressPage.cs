/*
 * Chooses the wizard's flow by reading whether a calibration is already running on the device. The
 * read is synchronous, so GetFlow blocks until the device answers. True leads to
 * CalInProgressFlow. False resets IsCalStarted and leads to LinearFlow, and a missing or null
 * value also leads to LinearFlow.
 */
using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    class VerifyIfCalInProgressPage : MethodPage
    {
        public VerifyIfCalInProgressPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void GetFlow(GenericCallback callback)
        {
            // Without a controller or device the callback is not called, so no flow is chosen.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("14_CalibrationInProgress"));
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnostics = null;
            OperationContext context = new OperationContext();
            context.Priority = 0;
            // The read runs at priority 0 in the controller's session; the diagnostics it returns
            // are not examined.
            context.SessionID = Controller.SessionID;
            resultCollection = Controller.Device.ReadSync(context, items, out diagnostics);
            
            if (resultCollection != null && resultCollection.Contains("14_CalibrationInProgress") && resultCollection["14_CalibrationInProgress"].Value != null)
            {
                bool calInProgress = Convert.ToBoolean(resultCollection["14_CalibrationInProgress"].Value);               
                if (calInProgress == true)
                {
                    _Log.Debug("VerifyIfCalInProgressPage :: Calibration in progress " + calInProgress.ToString());
                    callback("CalInProgressFlow");
                }
                else
                {
                    Controller.SetValue("IsCalStarted", false);
                    callback("LinearFlow");
                }
            }
            else
            {
                // In this case IsCalStarted keeps whatever value it had, unlike the false case
                // above.
                callback("LinearFlow");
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
