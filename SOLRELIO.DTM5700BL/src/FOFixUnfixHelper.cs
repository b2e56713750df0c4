/*
 * Fixes, releases and reads the state of a frequency output parameter on the device through the
 * controller's asynchronous I/O. FixFO writes a chosen double to the named parameter and UnFixFO
 * writes 0 to it. Both report through the caller's ResultCallback, which gets true only for a good
 * write status. On an error status each builds a localized message from the rejected item's name
 * and status text, shows it in a dialog and brings the parent window to the front before reporting
 * false. SetFOStatus reads a named boolean item and sets the status control of the same name to
 * "True" or "False", and unlike the analog helper this class takes no logger and returns silently
 * on missing data.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.UI;
using System.Windows;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Stateless apart from Controller; the parameter name is passed on each call, so the same
    /// instance serves both frequency outputs.
    /// </summary>
    public class FOFixUnfixHelper
    {
        public IWidgetController Controller { get; set; }

        public FOFixUnfixHelper(IWidgetController controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Fix the primary/secondary frequency output to a selected value
        /// </summary>
        /// <param name="fixValue"></param>
        /// <param name="paramName"></param>
        /// <param name="callback"></param>
        public void FixFO(string paramName, double fixValue, ResultCallback callback)
        {
            //Write the fix value to the parameter
            ItemValueCollection writeItemCollection = new ItemValueCollection();
            // The written item name is the caller's paramName, so the error loop below matches
            // rejected results against that same name.
            ItemValue item = new ItemValue()
            {
                Name = paramName,
                Value = fixValue
            };
            writeItemCollection.Add(item);

            // Writes use priority 0 and no session ID; only SetFOStatus sets SessionID.
            OperationContext optionsContext = new OperationContext();
            optionsContext.Priority = 0;
            Controller.AsyncIO.WriteAsync(optionsContext, writeItemCollection, delegate(WriteResponse writeResponse)
            {
                // A missing controller, device or response ends the handler without calling
                // callback, so the caller gets neither true nor false.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    return;

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    callback(true);
                }
                else
                {
                    // The null checks repeat the guard above; what decides the dialog is
                    // StatusCode.IsError, so a status that is neither good nor error goes straight
                    // to callback(false).
                    if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))//check the status code
                    {
                        //Item Response Codes may couple of lines and Re-edit content
                        //Get the Transmitter Response first time.
                        string errMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";

                        //Get the Transmitter Response second time for additional info.
                        foreach (ItemResult response in writeResponse.ResultCollection)
                        {
                            // Only results whose name equals paramName and that carry an error
                            // status add text, giving for example the rejection line followed by
                            // "Parameter : <name>" and "Response : <message>".
                            if (response.Name == paramName &&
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
                        // After the dialog, the parent popup is raised to the foreground if the
                        // controller has a parent window.
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr popupWindow = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(popupWindow);
                        }
                    }
                    // Reached for every status that is not good, whether or not the dialog was
                    // shown.
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Unfix the primary/secondary frequency output
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="callback"></param>
        public void UnFixFO(string paramName, ResultCallback callback)
        {
            //Write the Unfix Parameter to 0
            ItemValueCollection writeItemCollection = new ItemValueCollection();
            // Unfixing is a plain write of 0 to the same parameter FixFO writes, so FixFO with 0.0
            // sends the same numeric value.
            ItemValue item = new ItemValue()
            {
                Name = paramName,
                Value = 0
            };
            writeItemCollection.Add(item);

            OperationContext optionsContext = new OperationContext();
            optionsContext.Priority = 0;
            Controller.AsyncIO.WriteAsync(optionsContext, writeItemCollection, delegate(WriteResponse writeResponse)
            {
                // Same silent return as FixFO: no callback when the controller, device or response
                // is missing.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    return;

                if (StatusCode.IsGood(writeResponse.Status))
                {
                    callback(true);
                }
                else
                {
                    // Error handling matches FixFO: the dialog appears only on an error status,
                    // and callback(false) follows for any status that is not good.
                    if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))//check the status code
                    {
                        //Item Response Codes may couple of lines and Re-edit content
                        //Get the Transmitter Response first time.
                        string errMsg = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";

                        //Get the Transmitter Response second time for additional info.
                        foreach (ItemResult response in writeResponse.ResultCollection)
                        {
                            if (response.Name == paramName &&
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
        public void SetFOStatus(string Name)
        {
            // The status control is found under the same name as the item read, so the two must
            // share one name.
            IControl control = Controller.GetControl(Name);
            IStatusControl statusControl = control as IStatusControl;

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item(Name));
            OperationContext optionsContext = new OperationContext();
            // The read carries the controller's session ID, unlike the writes in this class.
            optionsContext.SessionID = Controller.SessionID;
            Controller.AsyncIO.ReadAsync(optionsContext, readItems, delegate(ReadResponse readResponse)
            {
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                    return;

                // A status that is not good, or a null value, leaves the control as it was, and no
                // message is logged.
                if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection[Name].Value != null)
                {
                    // Convert.ToBoolean turns the raw value into true or false, which becomes the
                    // text "True" or "False" on the control.
                    bool val = Convert.ToBoolean(readResponse.ResultCollection[Name].Value);
                    if (val == false)
                        statusControl.SetStatus("False");
                    else
                        statusControl.SetStatus("True");
                }
            });
        }
    }
}
