/*
 * Drives discrete output 1 through the widget controller. FixUnFixDO sends the fixed value and the
 * fix state in one write at the highest priority. It reports the outcome through a boolean
 * callback, and when the device rejects the fix-state item it shows a dialog. SetFixedDOValues
 * resets two named data items in the controller to 0 and false without starting a device
 * operation. setDOStatus reads one named item and copies its boolean value, as "True" or "False",
 * into the status control that has the same name. Every method logs and returns early when
 * Controller is null.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Keeps no state of its own beyond the controller and logger passed to the constructor; the
    /// controller can be replaced through the public property between calls.
    /// </summary>
    public class DOUnfixHelper
    {
     

        #region Properties

        /// <summary>
        /// Receives error and debug messages from all three operations; it is assigned only in the
        /// constructor.
        /// </summary>
        protected ILogger _Log;

        /// <summary>
        /// controller
        /// </summary>
        public IWidgetController Controller { get; set; }
        
        #endregion

        #region Methods

        #region Public Methods

        public DOUnfixHelper(IWidgetController controller, ILogger logger)
        {
            Controller = controller;
            _Log = logger;
        }
        /// <summary>
        /// Fix/Unfix DO
        /// </summary>
        /// <param name="PresentOutput"></param>
        /// <param name="callback"></param>
        public void FixUnFixDO(string PresentOutput, int DOValue, int DOState, ResultCallback callback)
        {         
            // The fixed value is added before the fix state, and both go into one collection, so
            // they reach the device in a single write request.
            ItemValueCollection hotItem = new ItemValueCollection();
            ItemValue tempItemValue = new ItemValue { Name = "DO1FixedValue", Value = DOValue };
            hotItem.Add(tempItemValue);
            tempItemValue = new ItemValue { Name = "FixDiscreteOutput1", Value = DOState };
            hotItem.Add(tempItemValue);
            // The collection is built before this check; with a null controller the method logs
            // and returns without calling callback.
            if (Controller == null)
            {
                _Log.Error("DOUnfixHelper :: FixUnFixDO : Controller is Null.");
                return;
            }
            // The write uses Highest priority and, unlike the read in setDOStatus, does not pass a
            // session ID.
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = OperationPriority.Highest }, hotItem, (writeResponse) =>
                {
                    // These guards also return without calling callback, so the caller gets no
                    // result in these cases.
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("DOUnfixHelper :: FixUnFixDO : Verification value is Null");
                        return;

                    }
                    // A good status reports true and returns here, so the false call at the end of
                    // the lambda is not reached.
                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        callback(true);
                        return;
                    }
                    else if (writeResponse != null && writeResponse.ResultCollection != null &&  StatusCode.IsError(writeResponse.Status))
                    {
                        // Only an error status builds the dialog. A status that is neither good
                        // nor error skips it and goes straight to callback(false).
                        string message = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";
                        // Only the result for FixDiscreteOutput1 is appended. Each entry reads
                        // "Parameter : name", then "Response : " followed by the localized status
                        // message, so an error on DO1FixedValue shows only the header line.
                        foreach (ItemResult aResult in writeResponse.ResultCollection)
                        {
                            if (aResult.Name == "FixDiscreteOutput1" && StatusCode.IsError(aResult.StatusCode))
                            {
                                string result = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + aResult.Name + " \n" + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(aResult.StatusCode.Message);
                                message = message + result;
                            }
                        }
                        // The title is passed as the resource key "res_ApplicationTitle", and the
                        // dialog offers only an OK button.
                        Controller.Device.ShowUserDialog(message, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                        // After the dialog closes, the parent window is brought back to the
                        // foreground through its native handle.
                        if (Controller.ParentWindow != null)
                        {
                            var window = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(window);
                        }
                    }
                    // Reached for every status that is not good, whether or not a dialog was
                    // shown.
                    callback(false);
                } );
        }

        /// <summary>
        /// Set Fix Values
        /// </summary>
        /// <param name="FixOutputTo"></param>
        /// <param name="PresentOutput"></param>
        public void SetFixedDOValues(string FixOutputTo, string PresentOutput)
        {


            // Only changes the controller's data items; no write to the device is started here.
            if(Controller == null)
            {
                _Log.Error("DOUnfixHelper :: SetFixedDOValues : Controller is Null.");
                return;
            }    
            // Each item is looked up on its own, so a missing name skips only that reset.
            DataItem fixOutputToItem = Controller.GetItem(FixOutputTo);
            if (fixOutputToItem != null)
            {
                // The FixOutputTo item is set to the number 0, while the PresentOutput item is set
                // to the boolean false.
                fixOutputToItem.SetValue(0);
            }

            DataItem presentOutputItem = Controller.GetItem(PresentOutput);
            if (presentOutputItem != null)
            {
                presentOutputItem.SetValue(false);
            }
        }

        public void setDOStatus(string Name)
        {
            if (Controller == null)
            {
                _Log.Error("DOUnfixHelper :: SetFixedDOValues : Controller is Null.");
                return;
            }
            // The control is looked up once, before the read starts, and the lambda below reuses
            // it.
            IControl control = Controller.GetControl(Name);
            IStatusControl statusControl = control as IStatusControl;

            ItemCollection hotitems = new ItemCollection();
            hotitems.Add(new Item(Name));
            // The read passes the controller's session ID, and the result is looked up under the
            // same Name it was requested with.
            Controller.AsyncIO.ReadAsync(new OperationContext { SessionID = Controller.SessionID }, hotitems, (readResponse) =>
            {
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("DOUnfixHelper :: setDOStatus : readResponse value is Null");
                    return;

                }
                if (StatusCode.IsGood(readResponse.Status))
                {
                    // A null value leaves the control unchanged, and so does a status that is not
                    // good.
                    if (readResponse.ResultCollection[Name].Value != null)
                    {
                        bool ItemvalueSelected = System.Convert.ToBoolean(readResponse.ResultCollection[Name].Value);
                        // Convert.ToBoolean maps numbers as 0 to false and any other number to
                        // true, and maps "True"/"False" strings directly; the status control gets
                        // the text "True" or "False".
                        if (!ItemvalueSelected)
                        {
                            _Log.Debug("Setting the Discrete Output to " + ItemvalueSelected.ToString());
                            statusControl.SetStatus("False");
                        }
                        else
                        {
                            _Log.Debug("Setting the Discrete Output to " + ItemvalueSelected.ToString());
                            statusControl.SetStatus("True");
                        }
                    }
                }
            });
        }

        #endregion

        #endregion
    }
}
