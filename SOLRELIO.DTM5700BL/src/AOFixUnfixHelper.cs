/*
 * Sends fix and status requests for an analog output to the device through the controller's
 * asynchronous I/O and reports the outcome. FixAnalogOutput writes the output number and the
 * fixing current value together in one write and reports success or failure to the caller's
 * callback. When the device returns an error, it first shows a dialog listing the rejected item.
 * SetAOStatus reads one named boolean item and pushes "True" or "False" text to the status control
 * registered under the same name. Both work only through the Controller set at construction, which
 * the completion handlers check again because they run later.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.UI;
using System.Windows;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Holds only the controller and logger; each call builds its own write or read request, so one
    /// instance can serve several outputs.
    /// </summary>
    public class AOFixUnfixHelper
    {
        protected ILogger _Log;

        public IWidgetController Controller { get; set; }

        public AOFixUnfixHelper(IWidgetController controller, ILogger logger)
        {
            Controller = controller;
            _Log = logger;
        }

        /// <summary>
        /// Fix the selected analog output to an amperage value
        /// </summary>
        /// <param name="analogOutputNumber"></param>
        /// <param name="fixingValue"></param>
        /// <param name="callback"></param>
        public void FixAnalogOutput(int analogOutputNumber, double fixingValue, ResultCallback callback)
        {
            // Both items travel in one write collection, so the device receives the output
            // selector and the fixing value together; only the FixCurrentFromPrimaryMAO result
            // feeds the error text below.
            ItemValueCollection writeItemCollection = new ItemValueCollection();
            ItemValue analogNumberItem = new ItemValue()
            {
                Name = "AnalogOutValue",
                Value = analogOutputNumber
            };
            writeItemCollection.Add(analogNumberItem);

            ItemValue fixMAItem = new ItemValue()
            {
                Name = "FixCurrentFromPrimaryMAO",
                Value = fixingValue
            };
            writeItemCollection.Add(fixMAItem);


            // Priority 0 is set on the context; no session ID is set here, unlike the read in
            // SetAOStatus.
            OperationContext optionsContext = new OperationContext();
            optionsContext.Priority = 0;
            Controller.AsyncIO.WriteAsync(optionsContext, writeItemCollection, delegate(WriteResponse writeResponse)
            {
                // When the controller, its device or the response is missing, only an error is
                // logged and callback is never invoked, so a caller waiting on it gets no answer.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("AOFixUnfixHelper :: FixAnalogOutput : writeResponse value is Null");
                    return;
                }

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    callback(true);
                }
                else
                {
                    // A status that is neither good nor error skips the dialog but still reaches
                    // callback(false) below.
                    if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))//check the status code
                    {
                        //Item Response Codes may couple of lines and Re-edit content
                        //Get the Transmitter Response first time.
                        string errMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";

                        //Get the Transmitter Response second time for additional info.
                        foreach (ItemResult response in writeResponse.ResultCollection)
                        {
                            // Example: if both written items come back with errors, only the
                            // FixCurrentFromPrimaryMAO entry adds a "Parameter : ... Response :
                            // ..." block; the item name and the status message are themselves
                            // passed as resource keys.
                            if (response.Name == "FixCurrentFromPrimaryMAO" &&
                                StatusCode.IsError(response.StatusCode))
                            {
                                string secMsg = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " +
                                    Controller.Device.ResourceProvider.GetString(response.Name)
                                     + " \n" + Controller.Device.ResourceProvider.GetString("res_Response")
                                      + " : " + Controller.Device.ResourceProvider.GetString(response.StatusCode.Message);
                                errMsg += secMsg;
                            }
                        }

                        //Show Error info through dialog box since, provision in place for both single and multiple errors.
                        Controller.Device.ShowUserDialog(errMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                        // Brings the parent popup window back to the foreground after the dialog,
                        // when a parent window exists.
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr popupWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(popupWindow);
                        }
                    }
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Set the status based on the value read from the device
        /// </summary>
        public void SetAOStatus(string name)
        {
            // The control is looked up by the same name as the device item, so the item name must
            // match a status control's name on the widget.
            IControl control = Controller.GetControl(name);
            IStatusControl statusControl = control as IStatusControl;

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item(name));
            OperationContext optionsContext = new OperationContext();
            optionsContext.SessionID = Controller.SessionID;

            Controller.AsyncIO.ReadAsync(optionsContext, readItems, delegate(ReadResponse readResponse)
            {
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("AOFixUnfixHelper :: SetAOStatus : readResponse value is Null");
                    return;
                }

                // A read whose status is not good, or whose value is null, leaves the control
                // unchanged.
                if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection[name].Value != null)
                {
                    // Convert.ToBoolean maps the raw value, for example numeric 1 to true and 0 to
                    // false, and the control then receives the text "True" or "False".
                    bool val = Convert.ToBoolean(readResponse.ResultCollection[name].Value);
                    if (!val)
                    {
                        _Log.Debug("Setting Analog Output to " + val.ToString());
                        statusControl.SetStatus("False");
                    }
                    else
                    {
                        _Log.Debug("Setting Analog Output to " + val.ToString());
                        statusControl.SetStatus("True");
                    }
                }
            });
        }
    }
}
