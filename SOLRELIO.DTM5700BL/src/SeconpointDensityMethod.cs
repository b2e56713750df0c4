/*
 * Starts the second-point density calibration. Next writes the PerformHiDensityCal command with
 * value 1; once the write completes, the wizard's pages are replaced with the abort path on an
 * error status and with the in-progress path otherwise, and the callback is invoked. Cancel runs
 * the base handler, resets the abort flag and queues the cancel path.
 */
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Represents the density 2nd point calibration method page.
    /// </summary>
    class SeconpointDensityMethod : MethodPage
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SeconpointDensityMethod"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public SeconpointDensityMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Implements the base OnNext call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // The item is added before the controller is checked; a missing controller returns
            // without a write or a callback.
            var itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("PerformHiDensityCal", 1));
            if (null == Controller)
            {
                _Log.Error("SeconpointDensityMethod :: OnNext : Controller is Null");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection,
                delegate(WriteResponse writeResponse)
                {
                    // Only an error status aborts; a null response or any non-error status
                    // proceeds to the in-progress page.
                    if (null != writeResponse && StatusCode.IsError(writeResponse.Status))
                    {
                        // An error with no device or resource provider is logged and the page is
                        // left without calling back.
                        if (null == Controller || null == Controller.Device || null == Controller.Device.ResourceProvider)
                        {
                             _Log.Error("SeconpointDensityMethod :: OnNext : Verification value is NULL.");
                            return;
                        }
                        // Display Exit of while progreesing 
                        if (null != Wizard)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    }
                    else if (null != Wizard)
                    {
                        // All pages are cleared before the in-progress path is queued; the
                        // callback comes last so the new path is already in place.
                        Wizard.RemoveAllPages();
                        // Display Inprogress
                        Wizard.AddMethodPath("InProgressFlow");
                        callback();
                    }                    
                });
        }

        /// <summary>
        /// Implements the base OnCancel call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Resetting IsMethodAborted here means the flag is false by the time CancelFlow is
            // queued.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            return;
        }
    }

}
