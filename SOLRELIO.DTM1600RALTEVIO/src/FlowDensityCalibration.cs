/*
 * Starts a calibration step by writing the user-entered value of the DensityFDCalibration item to
 * the HIGH_DENSITY_VALUE item. A good write replaces all queued pages with the in-progress flow.
 * An error status reports the device messages, raises the host window and replaces the queued
 * pages with the abort flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class FlowDensityCalibration : MethodPage
    {
        public FlowDensityCalibration(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("FlowDensityCalibration :: OnNext : Controller is Null");
                return;
            }

            DataItem item = Controller.GetItem("DensityFDCalibration");
            // The user's entry, not the stored value, is what gets written. Without an entry, the
            // page stays where it is.
            if ((null == item) || (null == item.UserValue))
            {
                _Log.Error("FlowDensityCalibration :: OnNext : Verification value is NULL.");
                return;
            }
            ItemValueCollection setitem = new ItemValueCollection();
            setitem.Add(new ItemValue("HIGH_DENSITY_VALUE", item.UserValue));

            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, setitem, delegate(WriteResponse writeResponse)
            {
                // The good branch also requires a wizard. Without one, control falls through to
                // the error check.
                if ((Wizard != null) && (writeResponse != null) && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Debug("FlowDensityCalibration :: OnNext : Write value is Successful");
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("InProgressFlow");
                    callback();
                }
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                    {
                        _Log.Error("FlowDensityCalibration :: OnNext : Verification value is NULL.");
                        return;
                    }

                    // Unlike the other pages, this one raises the host window whether or not the
                    // message handler returns true.
                    Controller.HandleErrorWarningMessages(writeResponse);
                    if (Controller.ParentWindow != null)
                    {
                        var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(handle);
                    }                 
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }
                }
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveMethodPath("CancelFlow");
            callback();
        }
    }
}
