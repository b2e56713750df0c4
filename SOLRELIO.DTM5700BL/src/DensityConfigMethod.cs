/*
 * Starts the low-density calibration step. Next writes the PerformLoDensityCal command and, once
 * the device answers, replaces the wizard's pages with either the in-progress path or the abort
 * path. Cancel runs the base handler, clears the abort flag and queues the cancel path. Each exit
 * switches the wizard path before it invokes the callback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Represents the low density calibration method page.
    /// </summary>
    class DensityConfigMethod : MethodPage
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DensityConfigMethod"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public DensityConfigMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Implements the base OnNext call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // The collection is built before the controller check; with no controller the method
            // returns without writing and without invoking the callback, so the page stays where
            // it is.
            var itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("PerformLoDensityCal", 1));
            if (null == Controller)
            {
                _Log.Error("DensityConfigMethod :: OnNext : Controller value is NULL.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection,
                delegate(WriteResponse writeResponse)
                {
                    // Only an error status leads to the abort path; a null response or any
                    // non-error status falls to the else branch and moves on to the in-progress
                    // page.
                    if (null != writeResponse && StatusCode.IsError(writeResponse.Status))
                    {
                        // An error response with no device or resource provider stops here,
                        // leaving the wizard on this page with no callback.
                        if (null == Controller || null == Controller.Device || null == Controller.Device.ResourceProvider)
                        {
                            _Log.Error("DensityConfigMethod :: OnNext : Verification value is NULL.");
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
                        
                        Wizard.RemoveAllPages();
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
            // IsMethodAborted is reset after the base cancel and before the path swap, so the flag
            // reads false when CancelFlow is queued.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            return;
        }
    }

}
