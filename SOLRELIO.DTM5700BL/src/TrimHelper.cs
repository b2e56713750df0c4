/*
 * Sends fix/unfix requests for three analog outputs and reads a loop-current-mode flag through the
 * controller's asynchronous IO, reporting each outcome through a ResultCallback. Each fix method
 * builds a two-item write: an AnalogOutValue index (0, 1 or 2) followed by a fix item carrying the
 * caller's value. The response lambda runs later and first re-checks the controller, device and
 * response, because Dispose may have cleared Controller in the meantime. On success it reports
 * true; on an error status it shows a localized rejection dialog, brings the parent window forward
 * and reports false. The controller is the only shared state, so the methods must be called before
 * Dispose.
 */
using System;
using System.Windows;
using System.Text;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Holds only the controller and logger passed to the constructor; disposing it just drops the
    /// controller reference.
    /// </summary>
    public class TrimHelper : IDisposable
    {

        #region Private Fields

        /// <summary>
        /// Receives the null-response and failed-read messages; it is protected so derived classes
        /// log through the same logger.
        /// </summary>
        protected ILogger _Log;

        #endregion Private Fields
        #region Private Properties
        /// <summary>
        /// Supplies AsyncIO, Device (resources, dialogs, configuration), SessionID and
        /// ParentWindow; Dispose sets it to null.
        /// </summary>
        private IWidgetController Controller { get; set; }

        #endregion Private Properties

        #region Constructor
        /// <summary>
        /// Neither argument is checked, so a null controller only fails when a method first uses
        /// it.
        /// </summary>
        public TrimHelper(IWidgetController controller, ILogger logger)
        {
            this.Controller = controller;
            this._Log = logger;
        }

        #endregion Constructor

        /// <summary>
        /// For Fix/Unfix Primary Milliamp
        /// </summary>
        /// <param name="fixValue"></param>
        /// <param name="callback"></param>
        public void FixUnFixPrimaryMA(object fixValue, ResultCallback callback)
        {

            // Index 0 selects the primary output; it is added before the fix item, so it is first
            // in the collection.
            int analogOutIndex = 0;
            ItemValueCollection itemWriteValues = new ItemValueCollection();

            ItemValue analogOutValue = new ItemValue { Name = "AnalogOutValue", Value = analogOutIndex };
            itemWriteValues.Add(analogOutValue);

            // The primary output writes DoPrimaryMaOutputFix, while the secondary and tertiary
            // methods write FixCurrentFromPrimaryMAO.
            analogOutValue = new ItemValue { Name = "DoPrimaryMaOutputFix", Value = fixValue };
            itemWriteValues.Add(analogOutValue);


            // Writes at priority 0 and, unlike the read below, without a SessionID.
            Controller.AsyncIO.WriteAsync(
                new OperationContext { Priority = 0 },
                itemWriteValues,
                (writeResponse) =>
                {
                    // On any null here the method logs and returns without invoking the callback,
                    // so the caller gets no result at all.
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("TrimHelper :: FixUnFixPrimaryMA : Verification value is Null");
                        return;
                    }


                    // Success needs only a good overall status; the ResultCollection test always
                    // holds after the guard above.
                    if (StatusCode.IsGood(writeResponse.Status) &&
                       writeResponse.ResultCollection != null)
                    {
                        callback(true);
                    }
                    else
                    {
                        // A status that is neither good nor an error skips the dialog but still
                        // reaches callback(false) below.
                        if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                        {
                            if (Controller == null || Controller.Device == null)
                            {

                                _Log.Error("TrimHelper :: FixUnFixPrimaryMA : Verification value is Null");
                                return;

                            }
                            // Every failed item gets its own dialog here, so two rejected items
                            // show two dialogs in turn.
                            foreach (ItemResult result in writeResponse.ResultCollection)
                            {
                                if (StatusCode.IsError(result.StatusCode))
                                {
                                    // Builds the text from localized strings: the rejection
                                    // header, the item name looked up as a resource key and the
                                    // status message looked up the same way.
                                    string strOkString = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" +
                        Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + Controller.Device.ResourceProvider.GetString(result.Name) + " \n" +
                        Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                                    Controller.Device.ShowUserDialog(strOkString, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button2, true);
                                    //Resolve DTM content persistent on top after popup.
                                    if (Controller.ParentWindow != null)
                                    {
                                        // Runs after each dialog, so the parent window is brought
                                        // forward once per failed item.
                                        IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                        DTMPopupWindow.SetForegroundWindow(ptr);
                                    }
                                }

                            }

                        }

                        // Reported for every non-good status, whether or not any dialog was shown.
                        callback(false);
                    }
                }
                );
        }

        /// <summary>
        /// For Fix/UnFix Secondary Milliamp
        /// </summary>
        /// <param name="fixValue"></param>
        /// <param name="callback"></param>
        public void FixUnfixSecondaryMA(object fixValue, ResultCallback callback)
        {

            // Index 1 selects the secondary output.
            int analogOutIndex = 1;
            ItemValueCollection itemWriteValues = new ItemValueCollection();

            ItemValue analogOutValue = new ItemValue { Name = "AnalogOutValue", Value = analogOutIndex };
            itemWriteValues.Add(analogOutValue);

            // Uses the same fix item name as the tertiary method; only the index differs.
            ItemValue itemValue = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixValue };
            itemWriteValues.Add(itemValue);


            Controller.AsyncIO.WriteAsync(
                new OperationContext { Priority = 0 },
                itemWriteValues,
                (writeResponse) =>
                {
                    // Logs and returns without invoking the callback, as in the primary method.
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("TrimHelper :: FixUnfixSecondaryMA : writeResponse value is Null");
                        return;
                    }

                    if (StatusCode.IsGood(writeResponse.Status) &&
                        writeResponse.ResultCollection != null)
                    {
                        callback(true);
                    }
                    else
                    {
                        if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                        {
                            // The header is added once, and a parameter/response pair is appended
                            // for each matching failed item, giving a single combined dialog.
                            string strOkString = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";

                            foreach (ItemResult result in writeResponse.ResultCollection)
                            {

                                // Only the fix item's error is listed; if only AnalogOutValue
                                // failed, the dialog holds just the header line.
                                if (result.Name == "FixCurrentFromPrimaryMAO" && StatusCode.IsError(result.StatusCode))
                                {
                                    string strTemp = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + Controller.Device.ResourceProvider.GetString(result.Name) + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                                    strOkString += strTemp;
                                }


                            }

                            // Shown once for any error status, even when no item line was
                            // appended.
                            Controller.Device.ShowUserDialog(strOkString, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button2, true);
                            //Resolve DTM content persistent on top after popup.
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }
                        }

                        // Reached after the dialog, or directly when the status is neither good
                        // nor an error.
                        callback(false);
                    }
                }
            );

        }

        /// <summary>
        /// For Fix/Unfix Tertiary Milliamp
        /// </summary>
        /// <param name="fixValue"></param>
        /// <param name="callback"></param>
        public void FixUnfixTertiaryMA(object fixValue, ResultCallback callback)
        {
            // Index 2 selects the tertiary output; apart from this index the method matches the
            // secondary one.
            int analogOutIndex = 2;
            ItemValueCollection itemWriteValues = new ItemValueCollection();
            ItemValue analogOutValue = new ItemValue { Name = "AnalogOutValue", Value = analogOutIndex };
            itemWriteValues.Add(analogOutValue);

            ItemValue itemValue = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixValue };
            itemWriteValues.Add(itemValue);


            Controller.AsyncIO.WriteAsync(
                new OperationContext { Priority = 0 },
                itemWriteValues,
                (writeResponse) =>
                {
                    // Same guard as the other writes; a null response or disposed controller means
                    // the callback never runs.
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("TrimHelper :: FixUnfixTertiaryMA : writeResponse value is Null");
                        return;
                    }

                    if (StatusCode.IsGood(writeResponse.Status) &&
                        writeResponse.ResultCollection != null)
                    {
                        callback(true);
                    }
                    else
                    {
                        if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                        {
                            // Errors are gathered into one message, as in the secondary method.
                            string strOkString = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";

                            foreach (ItemResult result in writeResponse.ResultCollection)
                            {

                                // Filters on FixCurrentFromPrimaryMAO, the item this method writes
                                // as its fix value.
                                if (result.Name == "FixCurrentFromPrimaryMAO" && StatusCode.IsError(result.StatusCode))
                                {
                                    string strTemp = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + Controller.Device.ResourceProvider.GetString(result.Name) + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(result.StatusCode.Message);
                                    strOkString += strTemp;
                                }
                            }

                            Controller.Device.ShowUserDialog(strOkString, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button2, true);
                            //Resolve DTM content persistent on top after popup.
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }
                        }

                        // Reports failure after any dialog has been shown.
                        callback(false);
                    }
                }
            );

        }

        /// <summary>
        /// To check whether Loop current mode is enabled or not
        /// </summary>
        /// <param name="callback"></param>
        public void IsLoopCurrentEnabled(ResultCallback callback)
        {
            // Captured by the read callback below and assigned there.
            Object value = null;
            // If the device configuration has no tag for this item, no read is issued and the
            // callback is never invoked.
            if (Controller.Device.FDADeviceConfiguration.GetDataItemTag("Bell202HARTLoopCurrentMode") != null)
            {
                ItemCollection itemReadCollection = new ItemCollection();
                itemReadCollection.Add(new Item("Bell202HARTLoopCurrentMode"));
                // Reads at priority 1 and, unlike the writes, passes the controller's SessionID.
                Controller.AsyncIO.ReadAsync(
                    new OperationContext { Priority = 1, SessionID = Controller.SessionID },
                    itemReadCollection,
                    (readResponse) =>
                    {

                        // A null response or a cleared controller or device ends here with only a
                        // log entry and no callback.
                        if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                        {
                            _Log.Error("TrimHelper :: IsLoopCurrentEnabled : readResponse value is Null");
                            return;
                        }
                        // Also requires the item in the results, so a good response without it
                        // takes the failure branch.
                        if (StatusCode.IsGood(readResponse.Status) &&
                        readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("Bell202HARTLoopCurrentMode"))
                        {
                            value = readResponse.ResultCollection["Bell202HARTLoopCurrentMode"].Value;

                            // A null value falls through with no callback at all.
                            if (value != null)
                            {
                                // Compares the text form, so only a value that prints as "0" means
                                // disabled; for example 0 gives false, while 1 or 2 gives true.
                                if (value.ToString() == "0")
                                {
                                    _Log.Debug("IsLoopCurrentEnabled value is 0");
                                    callback(false);
                                }
                                else
                                {
                                    _Log.Debug("IsLoopCurrentEnabled value is " + value.ToString());
                                    callback(true);
                                }
                            }
                        }
                        else
                        {
                            // The callback runs before the failure is logged.
                            callback(false);
                            _Log.Error(" FAILED reading IsLoopCurrentEnabled ");                            
                        }
                    }
                );
            }
        }
        # region IDisposable Members

        /// <summary>
        /// Releases the controller through Dispose(true), then stops finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the controller reference is cleared and the logger is kept; a write or read
        /// response arriving afterwards hits the Controller null guard and just logs.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (Controller != null)
                {
                    Controller = null;
                }
            }
        }

        #endregion
    }
}
