/*
 * Triggers a calibration step by writing 1 to the PerformTSeriesD4K4Cal item, then routes the
 * wizard on the result. Only an error status sends the wizard to the abort flow. Any other
 * outcome, including a null response, moves on to the in-progress flow. Cancel clears the aborted
 * flag, drops the current path and all queued pages, then queues the cancel flow.
 */
using SOLRELIO;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class FourthpointDensityMethod : MethodPage
    {
        public FourthpointDensityMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }
       
        public override void OnNext(LoadNextCallback callback)
        {
            // The command is built before the controller check. If the controller is missing,
            // nothing is written and the callback is not called.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(new ItemValue("PerformTSeriesD4K4Cal", 1));

            if (this.Controller == null)
            {
                _Log.Error("FourthpointDensityMethod :: OnNext : Controller is Null");
                return;
            }

            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, itemsToWrite, delegate(WriteResponse writeResponse)
            {

                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("CalibrationMethods :: OnNext : Verification value is Null");
                    return;
                }

                // A null response skips this branch and is routed the same way as success.
                if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                    {
                        _Log.Error("FourthpointDensityMethod :: OnNext : Verification value is NULL.");
                        return;
                    }
                    // calibration failed
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
                else
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("InProgressFlow");
                    callback();
                }
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
