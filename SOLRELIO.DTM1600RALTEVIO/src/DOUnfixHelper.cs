/*
 * Writes a discrete output state to the device and reports the outcome through a callback.
 * FixUnFixDO builds a two-item write: one item carries the requested state and one is set to true.
 * It sends both through the controller's asynchronous I/O. The completion handler either reports
 * success, or builds a localized rejection message from the per-item results, shows it, refocuses
 * the parent window and reports failure. The controller and the logger are both supplied through
 * the constructor.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using System;
using System.Windows;
using SOLRELIO.DTM;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// OUtput Window Unfix Do
    /// </summary>	
    public class DOUnfixHelper
    {
        /// <summary>
        /// Get and Set Device Widget Controller
        /// </summary>
        public IWidgetController Controller { get; set; }

        /// <summary>
        /// Logger 
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the DOUnfixHelper class.
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="logger"></param>
        public DOUnfixHelper(IWidgetController controller, Logger logger)
        {
            Controller = controller;
            // Replaces the logger created by the field initializer with the one passed in.
            _Log = logger;
        }

        /// <summary>
        /// Fix And Unfixed DO1
        /// </summary>
        /// <param name="DOState"></param>
        /// <param name="callback"></param>
        public void FixUnFixDO(int DOState, ResultCallback callback)
        {
            // Both items go out in one write request, in this order. DOState is written as given,
            // with no range check.
            ItemValueCollection valuesToWrite = new ItemValueCollection();
            ItemValue writeDOItem = new ItemValue();
            writeDOItem.Name = SOLRELIO.DTM1600RALTEVIO.ItemName.DO1FixedValue;
            writeDOItem.Value = DOState;
            valuesToWrite.Add(writeDOItem);

            ItemValue changeDOState = new ItemValue();
            changeDOState.Name = SOLRELIO.DTM1600RALTEVIO.ItemName.FixDiscreteOutput2;
            changeDOState.Value = true;
            valuesToWrite.Add(changeDOState);

            // This check runs after the items are built. With no controller the method logs and
            // returns without ever calling callback.
            if (Controller == null)
            {
                _Log.Error("DOUnfixHelper :: FixUnFixDO : Controller is Null.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = SOLRELIOServicePriority.Normal }, valuesToWrite, writeResponse =>
            {
                // The handler runs when the write completes, so the controller and device are
                // checked again. On this path callback is not invoked.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("DOUnfixHelper :: FixUnFixDO : Verification value is Null");
                    return;
                }

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    callback(true);
                }
                else
                {
                    // A status that is neither good nor an error skips the dialog but still
                    // reaches callback(false) below.
                    if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))
                    {
                        String strMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " " + "\n";
                        // Only results for the FixDiscreteOutput2 item that carry an error status
                        // are appended, each as a parameter line and a response line resolved
                        // through the resource provider. If none match, the dialog shows only the
                        // rejection heading.
                        foreach (ItemResult itemResult in writeResponse.ResultCollection)
                        {
                            if (itemResult.Name == SOLRELIO.DTM1600RALTEVIO.ItemName.FixDiscreteOutput2)
                            {
                                if (StatusCode.IsError(itemResult.StatusCode))
                                {
                                    string returnStatus =
                                    Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + Controller.Device.ResourceProvider.GetString(itemResult.Name) + " " + "\n" +
                                    Controller.Device.ResourceProvider.GetString("res_Response") + " : " +
                                    Controller.Device.ResourceProvider.GetString(itemResult.StatusCode.Message);
                                    strMsg += returnStatus;
                                }
                            }
                        }
                        Controller.Device.ShowUserDialog(strMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Default, true);
                        // After the dialog is shown, the parent window handle is looked up and
                        // that window is brought back to the foreground.
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(parentHandle);
                        }
                    }
                    callback(false);
                }
            });
        }
    }
}
