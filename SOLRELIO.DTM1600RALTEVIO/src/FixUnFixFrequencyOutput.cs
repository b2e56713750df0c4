/*
 * Fixes or releases frequency output 1. Execute reads the operation name, takes the requested
 * value from FixFO1OutputTo and passes it to FOFixUnfixHelper, which writes FixedFrequency and the
 * FixFrequencyOutput flag in one asynchronous request. The helper reports through a
 * ResultCallback. On an error status it shows a dialog naming a rejected FixedFrequency entry and
 * raises the parent window. The operation sets its result flag only from that callback and clears
 * the hot FixFO1OutputTo item after a successful fix.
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
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Operation to Fix Frequency and Unfix Frequency values to FO
    /// </summary>
    class FixUnfixFrequencyOutput : OperationBase, IOperation
    {

        /// <summary>
        /// One helper per operation, sharing the operation's controller and logger.
        /// </summary>
        private FOFixUnfixHelper _loopHelper;
        /// <summary>
        /// True only after a successful write callback; it is never set back to false here.
        /// </summary>
        private bool result = false;

        public FixUnfixFrequencyOutput(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            _loopHelper = new FOFixUnfixHelper(deviceDataConfiguration, logger);
            _Log = logger;
        }

        public bool Execute()
        {
            string tagName = this.OperationDefinition.Value;
            // Names other than FixFO1Operation and UnFixFO1Operation skip every case and return
            // the flag as it is.
            switch (tagName)
            {
                case "FixFO1Operation":
                    {
                        DataItem fixValueItem = this._DeviceWidget.GetItem("FixFO1OutputTo");
                        // With no item or no value the method returns false and writes nothing.
                        if (fixValueItem == null || fixValueItem.Value == null)
                        {
                            return false;
                        }
                        // "0" skips parsing and fixes at 0.0.
                        if (fixValueItem.Value.ToString() == "0")
                        {
                            _loopHelper.FixUnFixFO(0.0, delegate(bool callback)
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixFO1OutputTo");
                                    result = true;
                                }
                            });
                        }
                        else
                        {
                            double value;
                            // Parsed with the current culture; text such as "12a" fails, and break
                            // exits with no write and no dialog.
                            if (!Double.TryParse(fixValueItem.Value.ToString(), out value))
                            {
                                break;
                            }
                            // The mode argument stays at its default of true, so this fixes the
                            // output at the parsed value.
                            _loopHelper.FixUnFixFO(value, delegate(bool callback)
                            {
                                if (callback)
                                {
                                    _DeviceWidget.ClearHotItem("FixFO1OutputTo");
                                    result = true;
                                }
                            });
                        }
                        break;
                    }
                case "UnFixFO1Operation":
                    // Unfix writes 0.0 together with FixFrequencyOutput set to false.
                    _loopHelper.FixUnFixFO(0.0, delegate(bool callback)
                    {
                        if (callback)
                        {
                            result = true;
                        }
                    }, false);
                    break;
            }
            // Returned as soon as the write has been started; the write's delegate may set the
            // flag later.
            return result;
        }
    }

    /// <summary>
    /// Builds the FixedFrequency and FixFrequencyOutput write, sends it, and turns the device reply
    /// into a boolean callback and, on error, a dialog.
    /// </summary>
    public class FOFixUnfixHelper
    {
        public IWidgetController Controller { get; set; }
        /// <summary>
        /// Public and set by the constructor; used for the null-controller and null-response
        /// errors.
        /// </summary>
        public Logger _Log;

        public FOFixUnfixHelper(IWidgetController controller, Logger log)
        {
            Controller = controller;
            _Log = log;
        }

        public void FixUnFixFO(double fixValue, ResultCallback callback, bool fixedMode = true)
        {
            ItemValueCollection writeItems = new ItemValueCollection();
            ItemValue fixItem = new ItemValue { Name = "FixedFrequency", Value = fixValue };
            writeItems.Add(fixItem);
            // The mode is written as true unless fixedMode says false (unfix).
            ItemValue fixControlItem = new ItemValue { Name = "FixFrequencyOutput", Value = fixedMode };
            writeItems.Add(fixControlItem);
            // Checked only after the items are built; a null controller logs and returns without
            // calling callback.
            if (Controller == null)
            {
                _Log.Error("FOFixUnfixHelper :: FixUnFixFO : Controller is Null.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, writeItems, delegate(WriteResponse writeResponse)
            {
                // The controller is checked again because the delegate runs later; if any piece is
                // missing, callback is not called.
                if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("FOFixUnfixHelper :: FixUnFixFO : Verification value is Null");
                    return;
                }
                if (StatusCode.IsGood(writeResponse.Status))
                {
                    callback(true);
                    return;
                }
                // The dialog is built only for an error status; any other non-good status reaches
                // callback(false) without a message.
                if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))
                {
                    string errorMessages = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n";
                    foreach (ItemResult item in writeResponse.ResultCollection)
                    {
                        // Only a failing FixedFrequency entry adds a Parameter/Response block with
                        // its localized name and message; a failure on FixFrequencyOutput adds
                        // nothing.
                        if (item.Name == "FixedFrequency" && StatusCode.IsError(item.StatusCode))
                        {
                            string feedBack = Controller.Device.ResourceProvider.GetString("res_Parameter") + " : "
                                                         + Controller.Device.ResourceProvider.GetString(item.Name) + " \n"
                                                         + Controller.Device.ResourceProvider.GetString("res_Response") + " : "
                                                         + Controller.Device.ResourceProvider.GetString(item.StatusCode.Message);
                            errorMessages += feedBack;
                        }
                    }
                    // Shown with an error icon and an OK button; afterwards the parent window,
                    // when present, is brought forward by its handle.
                    Controller.Device.ShowUserDialog(errorMessages, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr parentHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(parentHandle);
                    }
                }
                // All non-good statuses end here with false.
                callback(false);
            });
        }
    }
}
