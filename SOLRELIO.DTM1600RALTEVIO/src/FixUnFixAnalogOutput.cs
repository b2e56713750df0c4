/*
 * Fixes or releases the tertiary analog output. Execute reads the operation name from its
 * definition, takes the requested value from the FixmA3OutputTo item and hands it to
 * AOFixUnfixHelper. The helper sends the value and a fixed-mode flag together in one asynchronous
 * write, then turns the reply into a true/false callback. When the device rejects the write, the
 * helper shows a dialog listing the rejected fixed-mode entry and brings the parent window
 * forward. The result flag is set only inside that callback, so Execute returns whatever the flag
 * holds when the switch ends.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Client;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Operation to Fix AnalogOutput and Unfix 
    /// </summary>
    class FixUnfixAnalogOutput : OperationBase, IOperation
    {

        /// <summary>
        /// Created once in the constructor from the same controller and logger, and used by both
        /// the fix and unfix cases.
        /// </summary>
        private AOFixUnfixHelper _loopHelper;
        /// <summary>
        /// Set to true only by a successful write callback; nothing here sets it back to false.
        /// </summary>
        private bool result = false;
        const int primaryOutput = 0;
        const int secondaryOutput = 1;
        const int tertiaryOutput = 2;
        const int unfix = 0;
        public FixUnfixAnalogOutput(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            _loopHelper = new AOFixUnfixHelper(deviceDataConfiguration, logger);
            _Log = logger;
        }

        /// <summary>
        /// Any operation name other than the two cases falls through the switch and returns the
        /// flag unchanged.
        /// </summary>
        public bool Execute()
        {
            string tagName = this.OperationDefinition.Value;
            switch (tagName)
            {
                case "FixmA3Operation":
                    {
                        DataItem fixValueItem = this._DeviceWidget.GetItem("FixmA3OutputTo");
                        // A missing item or a null value returns false before any write is
                        // started.
                        if (fixValueItem == null || fixValueItem.Value == null)
                        {
                            return false;
                        }
                        // "0" fixes at 0.0 without parsing.
                        if (fixValueItem.Value.ToString() == "0")
                        {
                            _loopHelper.FixAnalogOutput(0.0, delegate(bool callback)
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixmA3OutputTo");
                                    result = true;
                                }
                            });
                        }
                        else
                        {
                            double value;
                            // Other text is parsed with the current culture; if it does not parse,
                            // for example "abc", break leaves the switch with no write and no
                            // dialog.
                            if (!Double.TryParse(fixValueItem.Value.ToString(), out value))
                            {
                                break;
                            }
                            // Fixed mode is left at its default of true here; on success the hot
                            // FixmA3OutputTo entry is cleared.
                            _loopHelper.FixAnalogOutput(value, delegate(bool callback)
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixmA3OutputTo");
                                    result = true;
                                }
                            });
                        }
                        break;
                    }
                case "UnFixmA3Operation":
                    // Unfix sends 0.0 and mode false, which releases the fixed output.
                    _loopHelper.FixAnalogOutput(0.0, delegate(bool callback)
                    {
                        if (callback)
                        {
                            result = true;
                        }
                    }, false);
                    break;
            }
            // WriteAsync reports through a delegate, so this value reflects only callbacks that
            // have already run.
            return result;
        }
    }

    /// <summary>
    /// Writes TertiaryMAOFixedValue and TertiaryMAO3FixedMode through the controller's AsyncIO and
    /// maps the reply onto a ResultCallback.
    /// </summary>
    public class AOFixUnfixHelper
    {
        public IWidgetController Controller { get; set; }
        /// <summary>
        /// Starts as the class logger; the constructor replaces it with the logger passed in.
        /// </summary>
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        public AOFixUnfixHelper(IWidgetController controller, Logger logger)
        {
            Controller = controller;
            _Log = logger;
        }

        /// <summary>
        /// The fixed mode is written as true unless fixedMode says false (unfix).
        /// </summary>
        public void FixAnalogOutput(double fixingValue, ResultCallback callback, bool fixedMode = true)
        {
            // Both items go in one collection so a single request carries value and mode; for
            // unfix the pair is 0.0 and false.
            ItemValueCollection writeItems = new ItemValueCollection()
            {
                new ItemValue{Name="TertiaryMAOFixedValue",Value=fixingValue},
                new ItemValue{Name="TertiaryMAO3FixedMode",Value=fixedMode},

            };
            _Log.Info(String.Format("Write Fixing value {0} to register# 4959 and  Mode {1} to register# 354", fixingValue, fixedMode));
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, writeItems, delegate(WriteResponse writeResponse)
                {
                    // If any of these is missing the helper only logs; callback is not invoked, so
                    // the caller's flag keeps its old value.
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("AOFixUnfixHelper :: FixAnalogOutput : writeResponse TertiaryMAO3FixedMode value is Null");
                        return;
                    }
                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        callback(true);
                        return;
                    }
                    // Only an error status builds the dialog; any other non-good status goes
                    // straight to callback(false).
                    if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))
                    {
                        string errorMessages = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";
                        foreach (ItemResult item in writeResponse.ResultCollection)
                        {
                            // Only a failing TertiaryMAO3FixedMode entry is listed; an error on
                            // the value item alone leaves just the rejection header in the dialog.
                            if (item.Name == "TertiaryMAO3FixedMode" && StatusCode.IsError(item.StatusCode))
                            {
                                string feedBack = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : "
                                                             + Controller.Device.ResourceProvider.GetString(item.Name) + " \n"
                                                             + Controller.Device.ResourceProvider.GetString("res_Response") + " : "
                                                             + Controller.Device.ResourceProvider.GetString(item.StatusCode.Message);
                                errorMessages += feedBack;
                            }
                        }
                        ShowErrorMessage(errorMessages);
                    }
                    // Every non-good status ends here, after the dialog when the status was an
                    // error.
                    callback(false);
                });
        }

        /// <summary>
        /// Shows the text with an error icon and an OK button, then puts the parent window, if
        /// there is one, back in the foreground through its native handle.
        /// </summary>
        private void ShowErrorMessage(string errorMessage)
        {
            Controller.Device.ShowUserDialog(errorMessage, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
            if (Controller.ParentWindow != null)
            {
                IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(parentHandle);
            }
        }
    }
}
