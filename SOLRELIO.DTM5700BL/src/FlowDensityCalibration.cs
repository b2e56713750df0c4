/*
 * Sends the user-entered high density value to the device and routes the wizard by the write
 * result. Next reads the user value of HIGH_DENSITY_VALUE and writes it asynchronously; the
 * completion delegate then queues the in-progress path, reports the error and queues the abort
 * path, or does nothing. Cancel flags a custom abort and queues the cancel path.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Represents the flow density calibration method page.
    /// </summary>
    class FlowDensityCalibration : MethodPage
    {
        /// <summary>
        /// Creates a new instance of the <see cref="FlowDensityCalibration"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public FlowDensityCalibration(ILogger logger)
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
            // A missing controller or device returns without writing or invoking the callback.
            if (null == Controller || null == Controller.Device)
            {
                _Log.Error("FlowDensityCalibration :: OnNext : Controller is Null");
                return;
            }
                    DataItem highDensityValue = Controller.GetItem("HIGH_DENSITY_VALUE");
                    // Only the user value is sent; if it is null the method stops here and the
                    // page does not advance.
                    if (null == highDensityValue || null == highDensityValue.UserValue)
                    {
                        _Log.Error("FlowDensityCalibration :: OnNext : Verification value is NULL.");
                        return;
                    }
                   ItemValueCollection inputParamCollection = new ItemValueCollection();
                    inputParamCollection.Add(new ItemValue("HIGH_DENSITY_VALUE", highDensityValue.UserValue));

                    // The callback is invoked only inside this completion delegate, never directly
                    // from OnNext.
                    Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, inputParamCollection,
                      delegate(WriteResponse writeResponse)
                      {
                          // A good status advances, an error status aborts, and a null response
                          // matches neither branch, so nothing is queued and the callback is not
                          // invoked.
                          if (null != writeResponse && StatusCode.IsGood(writeResponse.Status))
                          {
                              _Log.Debug("FlowDensityCalibration :: OnNext : Write value is Successful");
                              // With a custom abort flagged, a good write is only logged and the
                              // callback is not invoked, so the page does not advance.
                              if (Wizard.IsCustomMethodAbort)
                              {
                                  _Log.Debug("FlowDensityCalibration :: OnNext : IsMethodAborted is false");
                              }
                              else
                              {
                                  Wizard.RemoveAllPages();
                                  Wizard.AddMethodPath("InProgressFlow");
                                  callback();
                              }
                          }
                          else if (null != writeResponse && StatusCode.IsError(writeResponse.Status))
                          {
                              if (null == Controller || null == Controller.Device || null == Controller.Device.ResourceProvider)
                              {
                                  _Log.Error("FlowDensityCalibration :: OnNext : Verification value is NULL.");
                                  return;
                              }
                              // The controller handles the error and warning messages from the
                              // response first; only then is the window raised and the abort path
                              // queued.
                              Controller.HandleErrorWarningMessages(writeResponse);
                              if (null != Controller.ParentWindow)
                              {
                                  // The parent window's native handle is needed to bring it to the
                                  // foreground after the error has been reported.
                                  IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                  SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                              }
                              // Display Exit of while progreesing 
                              if (null != Wizard)
                              {
                                  Wizard.RemoveAllPages();
                                  Wizard.AddMethodPath("Process_Abort_Flow");
                                  callback();
                              }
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
            // Unlike the point-calibration pages, cancel here sets IsCustomMethodAbort instead of
            // clearing IsMethodAborted.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            return;
        }
    }
}
