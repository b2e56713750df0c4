namespace SOLRELIO.DTMOrion
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;

    /// <summary>
    /// Class to unfix and fix the DO Values
    /// </summary>
    public class DOUnfixHelper
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log;
                        
        /// <summary>
        /// Gets or sets Controller associated with this wizard page.
        /// </summary>
        /// <value>Controller instance</value>
        public IWidgetController Controller { get; set; }

        /// <summary>
        /// Constructor to accept IWidgetController to get the Device
        /// </summary>
        /// <param name="controller">Reference for IWidgetController</param>
        /// <param name="logger">logger reference</param>
        public DOUnfixHelper(IWidgetController controller, SOLRELIO.Util.ILogger logger)
        {
            this.Controller = controller;
            this._Log = logger;
        }

        /// <summary>
        /// Fix/Unfix Call function to write the input and wait for the unfix value 
        /// </summary>
        /// <param name="DOValue">Value of the Discrete Output</param>
        /// <param name="DOState">State of the Discrete Output</param>
        /// <param name="callback">Result Call back</param>
        public void FixUnFixDO(int DOValue, int DOState, ResultCallback callback)
        {
            // Both items go in one write request, so the fixed value and the fix state reach the
            // device together and are judged by one overall status.
            ItemValueCollection ItemValues = new ItemValueCollection();
            ItemValues.Add(new ItemValue { Name = "DO1FixedValue", Value = DOValue });
            ItemValues.Add(new ItemValue { Name = "FixDiscreteOutput1", Value = DOState });

            // The callback runs after the write completes, so the controller or its device may
            // already be gone; the first check covers that.
            this.Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, ItemValues, delegate(SOLRELIO.Client.WriteResponse writeResponse)
                {
                    // A response without a result collection ends here without calling the
                    // callback, so the caller hears nothing in that case.
                    if (this.Controller == null || this.Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        return;
                    }

                    // If fix/Unfix written successfully
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        // An overall good status is taken as success without looking at the
                        // individual item results.
                        callback.Invoke(true);
                        return;
                    }

                    // Fix/Unfix is unsuccessful
                    if (writeResponse != null && writeResponse.ResultCollection != null)
                    {
                        // Only an error status shows the dialog; a status that is neither good nor
                        // error still falls through and reports false.
                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            // Get the error message, and display on the device.
                            string FinalMessage = this.Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";
                            foreach (ItemResult ItemResult in writeResponse.ResultCollection)
                            {
                                // Only the fix-state item is listed in the dialog; a failure on
                                // "DO1FixedValue" alone adds no line beyond the header.
                                if (ItemResult.Name == "FixDiscreteOutput1" && StatusCode.IsError(ItemResult.StatusCode))
                                {
                                    string MethodLabelName = this.Controller.Device.GetLabelForItem(ItemResult.Name);
                                    string ResponseMessage = this.Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + MethodLabelName + " \n" + this.Controller.Device.ResourceProvider.GetString("res_Response") + " : " + this.Controller.Device.ResourceProvider.GetString(ItemResult.StatusCode.Message);
                                    FinalMessage = FinalMessage + ResponseMessage;
                                }
                            }

                            this.Controller.Device.ShowUserDialog(FinalMessage, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Default, true);
                            // The dialog can leave the parent window behind other windows, so it
                            // is brought back to the front.
                            if (this.Controller.ParentWindow != null)
                            {
                                IntPtr hWin = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWin);
                            }
                        }
                    }

                    // Every path that did not return on success reaches here, so the callback gets
                    // false exactly once.
                    this._Log.Info("DOUnfixHelper :: FixUnFixDO : Fix is Unsucessful.");
                    callback.Invoke(false);
                });
        }

        /// <summary>
        /// Method to set the Discrete Output value and state respectively
        /// </summary>
        /// <param name="FixOutputTo">Name value for Discrete output value</param>
        /// <param name="PresentOutput">Name value for Discrete output present state</param>
        public void SetFixedDOValues(string FixOutputTo, string PresentOutput)
        {
            // Either item may be absent from the controller; each missing item is skipped on its
            // own and the status read still runs.
            DataItem FixOutput = this.Controller.GetItem(FixOutputTo);
            if (FixOutput != null)
            {
                FixOutput.SetValue(0);
            }
            
            DataItem PresentState = this.Controller.GetItem(PresentOutput);
            if (PresentState != null)
            {
                PresentState.SetValue(false);
            }

            // The status control is refreshed from the device, not from the values set just above.
            this.setDOStatus();
        }

        /// <summary>
        /// Method to get the Present Discrerte output state and display the state accordingly
        /// </summary>
        public void setDOStatus()
        {
            // The cast gives null if the control is missing or is not an IStatusControl, and the
            // callback uses it without a check.
            IControl statusControl = this.Controller.GetControl("2_D01Fixed");
            IStatusControl control = statusControl as IStatusControl;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("2_D01Fixed"));
           
            // The read is asynchronous, so the status updates later on the callback, not before
            // this method returns.
            this.Controller.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                if (this.Controller == null || this.Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                {
                    return;
                }

                // A good read with a null value leaves the status control unchanged.
                if (readResponse != null && StatusCode.IsGood(readResponse.Status) &&  readResponse.ResultCollection["2_D01Fixed"].Value != null)
                {
                    // Any non-null value that Convert.ToBoolean accepts is used, e.g. 0 maps to
                    // "False" and 1 maps to "True".
                    bool discreteOpState = Convert.ToBoolean(readResponse.ResultCollection["2_D01Fixed"].Value);
                    if (!discreteOpState)
                    {
                        this._Log.Info("DOUnfixHelper :: setDOStatus : Setting the Discrete Output to " + discreteOpState);
                        control.SetStatus("False");
                    }
                    else
                    {
                        this._Log.Info("DOUnfixHelper :: setDOStatus : Setting the Discrete Output to " + discreteOpState);
                        control.SetStatus("True");
                    }
                }
            });
        }
    }
}
