/*
 * Drives a gas linearization table of up to ten flow-rate points, each paired with a correction
 * that the user sees as an Error percentage. InitializeItems, reached through
 * InitializeSubscription, numbers the rows, zeroes the fixed point-0 row and loads the device
 * corrections, showing each one scaled by -100 as an Error value. When the widget writes,
 * BeforeWriteItems sorts the hot items. Each flow rate is checked by CheckErrorStatus to rise
 * strictly from point to point, a zero flow rate ends the table and queues every later point for
 * reset to zero, and Error values reach SetErrorItems, which writes them back scaled by -0.01. The
 * flags IsError, IsEndofSequence, IsZeroExist, IsInvalidData and IsErrorOutofRange are shared
 * fields set during these checks and read afterwards to choose the write path and the dialogs
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using SOLRELIO.Common;
using SOLRELIO.Core;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;
using Microsoft.Win32;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;
using System.Threading;
using SOLRELIO.DTM;
using System.Text.RegularExpressions;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class GasLinearizationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set only after InitializeItems finishes; an early return there leaves it false, so the
        /// next call runs the whole setup again.
        /// </summary>
        private bool _IsInitialized;
        /// <summary>
        /// Shorthand for the base class Device, used for direct reads, writes and resource strings.
        /// </summary>
        private SOLRELIO.Network.IDevice _Device { get { return Device; } }
        /// <summary>
        /// Results of the latest read made by the parameterless SetErrorItems; InitializeItems uses
        /// locals of the same names instead.
        /// </summary>
        ItemValueResultCollection correctionItemResults;

        DiagnosticInfoCollection diagnosticResults;
        /// <summary>
        /// Device names of the ten corrections in point order; index i pairs with _ErrorItems[i].
        /// </summary>
        public string[] _LinearizationItems { get; set; }
        /// <summary>
        /// Filled once in InitializeItems with the ten correction items and reused for later reads.
        /// </summary>
        private ItemCollection CorrectionItemsCollection = new ItemCollection();
        /// <summary>
        /// Maps each Error item to the correction item it is written to, Error1 to
        /// PointLinearizationCorr1 and so on.
        /// </summary>
        public Dictionary<string, string> _LinearizationDictionary { get; set; }
        /// <summary>
        /// Eleven names with index 0 being point 0, so ResetFlowPoints can use a point number
        /// directly as index.
        /// </summary>
        public string[] _FlowRateItems { get; set; }
        /// <summary>
        /// Keys are the flow-rate items for points 0 to 9, all mapped to the same string value.
        /// </summary>
        public Dictionary<string, string> _FlowRateDictionary { get; set; }
        public string[] _ErrorItems { get; set; }
        /// <summary>
        /// Holds the result of the most recent CheckErrorStatus call; BeforeWriteItems reads it
        /// after its loop, so the last flow rate checked decides the branch.
        /// </summary>
        private bool IsError;
        /// <summary>
        /// True when the last checked flow rate neither matches the number pattern nor parses to a
        /// nonzero value.
        /// </summary>
        private bool IsInvalidData;
        /// <summary>
        /// Becomes true when a zero flow rate is met; it is reset only at the start of
        /// BeforeWriteItems, so it stays true for the rest of that pass.
        /// </summary>
        private bool IsEndofSequence;

        /// <summary>
        /// Zero values queued for the points after a zero flow rate; rebuilt each write pass and
        /// cleared once the zero-flow path finishes or is declined.
        /// </summary>
        private ItemValueCollection _ResetFlowPoints;
        /// <summary>
        /// Set when a point after point 1 follows a previous flow rate of zero; like
        /// IsEndofSequence it is reset only at the start of BeforeWriteItems.
        /// </summary>
        private bool IsZeroExist;
        /// <summary>
        /// Set by SetErrorItems when an Error value falls outside -20 to 20; the write paths read
        /// it afterwards to show the range message.
        /// </summary>
        private bool IsErrorOutofRange;
        /// <summary>
        /// Point-0 row items that InitializeItems sets to zero.
        /// </summary>
        public string[] _FixedItems { get; set; }


        public GasLinearizationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void InitializeSubscription()
        {
            // The base subscription runs first, then the one-time setup in InitializeItems.
            base.InitializeSubscription();
            InitializeItems();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Blocks the calling thread for 100 ms after each device value notification has been
            // handled by the base.
            System.Threading.Thread.Sleep(100);
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {

            base.BeforeWriteItems(source, eventArgs);

            // Hot items are the widget's pending values; those the device accepts are cleared from
            // that set after a write.
            ItemValueCollection _HotItems = _DeviceWidget.GetHotItems();
            // writeCollection gets items sent as they are; resetFlowPoints, despite its name, gets
            // the Error values for SetErrorItems; _ResetFlowPoints gets the zeros queued by
            // ResetFlowPoints.
            ItemValueCollection writeCollection = new ItemValueCollection();
            ItemValueCollection resetFlowPoints = new ItemValueCollection();
            _ResetFlowPoints = new ItemValueCollection();
            // Both flags restart each pass; CheckErrorStatus only ever sets them to true, so once
            // set they hold for the rest of the loop.
            IsEndofSequence = false;
            IsZeroExist = false;
            foreach (var item in _HotItems)
            {
                switch (item.Name)
                {
                    // Error values are not written directly; they go to SetErrorItems, which
                    // writes the matching corrections after range checks.
                    case "Error1":
                    case "Error2":
                    case "Error3":
                    case "Error4":
                    case "Error5":
                    case "Error6":
                    case "Error7":
                    case "Error8":
                    case "Error9":
                    case "Error10":
                        resetFlowPoints.Add(item);
                        break;
                    // Switches and the calibration pressure are written without checks.
                    case "GasLinearizationEnable":
                    case "PressureCompEnable":
                    case "FlowCalibPressure":
                        writeCollection.Add(item);
                        break;
                    // Each flow rate N is checked against point N-1 and written only if accepted;
                    // if it is zero, every later point is queued for reset, so a zero at point 3
                    // queues points 4 to 10.
                    case "PointLinearizationFlowRate1":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate0");
                        if (!IsError) { writeCollection.Add(item); }
                        // These numbers index _FlowRateItems, where index 0 is point 0, so they
                        // name points 2 to 10.
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate2":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate1");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 3, 4, 5, 6, 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate3":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate2");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 4, 5, 6, 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate4":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate3");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 5, 6, 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate5":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate4");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 6, 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate6":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate5");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 7, 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate7":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate6");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 8, 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate8":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate7");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 9, 10 }); }
                        break;
                    case "PointLinearizationFlowRate9":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate8");
                        if (!IsError) { writeCollection.Add(item); }
                        if (IsEndofSequence) { ResetFlowPoints(new int[] { 10 }); }
                        break;
                    // Point 10 is the last, so a zero here has nothing after it to reset.
                    case "PointLinearizationFlowRate10":
                        IsError = CheckErrorStatus(item, "PointLinearizationFlowRate9");
                        if (!IsError) { writeCollection.Add(item); }
                        break;
                }
            }
            // With no hot items nothing is written and no dialog is shown.
            if (_HotItems != null && _HotItems.Count > 0)
            {
                // A failed ordering check without a zero in this pass: accepted items and Error
                // values are still written; with nothing to write and no invalid text, only the
                // previous-value-high message appears.
                if (IsError && !IsEndofSequence)
                {
                    if (writeCollection.Count > 0 || resetFlowPoints.Count > 0 || IsInvalidData)
                    {
                        WriteCollectedDeviceItems(writeCollection, resetFlowPoints);
                    }
                    else
                    {
                        _DeviceWidget.Device.ShowUserDialog(_Device.ResourceProvider.GetString("res_PreviousValueHighMessage"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);
                        CompareAndDisplayMessage();
                    }
                }

                else if (IsEndofSequence)
                {
                    if (writeCollection.Count > 0)
                    {
                        WriteCollectedFlowPointsWhenZero(writeCollection, _ResetFlowPoints, resetFlowPoints);
                    }
                }
                else if (writeCollection.Count > 0 || resetFlowPoints.Count > 0)
                {
                    WriteCollectedDeviceItems(writeCollection, resetFlowPoints);
                }
            }

        }


        /// <summary>
        /// Validates one flow rate against the point before it, updates the shared flags and
        /// returns true when the value must not be written. Unreadable text is an error; zero ends
        /// the table and is accepted; a value not above the previous one is an error, e.g. previous
        /// 12 and current 10; a positive value after an empty earlier point is an error unless the
        /// table already ended in this pass.
        /// </summary>
        public bool CheckErrorStatus(ItemValue deviceParameter, string previousValue)
        {
            var previousFlowRate = 0d;
            // TryParse leaves 0 when the text does not parse, so an unreadable value on either
            // side counts as zero.
            double.TryParse(_DeviceWidget.GetItem(previousValue).Value.ToString(), out previousFlowRate);
            var currentFlowRate = 0d;
            double.TryParse(deviceParameter.Value.ToString(), out currentFlowRate);
            // Point 0 is fixed at zero, so only a zero at a later previous point marks a gap.
            if (previousFlowRate == 0 && previousValue != "PointLinearizationFlowRate0")
            {
                IsZeroExist = true;
            }

            // The pattern accepts up to ten digits, an optional dot with one to three decimals and
            // an optional percent sign. '0.00000' has five decimals, fails it and parses to 0, so
            // it would be invalid; rewriting the value to 0 turns its text into '0', which
            // matches.
            if (deviceParameter.Value.ToString() == "0.00000")
            {
                deviceParameter.Value = 0;
                IsInvalidData = !(Regex.IsMatch(deviceParameter.Value.ToString(), @"^[0-9]\d{0,9}(\.\d{1,3})?%?$") || currentFlowRate != 0) ? true : false;
            }
            else
            {
                // Text that fails the pattern still passes if it parses to a nonzero number, e.g.
                // '-3' or '12.3456'; 'abc' fails the pattern and parses to 0, so it is invalid.
                IsInvalidData = !(Regex.IsMatch(deviceParameter.Value.ToString(), @"^[0-9]\d{0,9}(\.\d{1,3})?%?$") || currentFlowRate != 0) ? true : false;
            }

            IsError = IsInvalidData;
            if (!IsInvalidData)
            {
                // A zero is accepted as the end of the table; BeforeWriteItems then queues the
                // later points for reset.
                if (currentFlowRate == 0)
                {
                    IsError = false;
                    IsEndofSequence = true;
                }
                else if (previousFlowRate >= currentFlowRate)
                {
                    IsError = true;
                }
                else if (IsZeroExist && !IsEndofSequence)
                {
                    IsError = true;
                }
                else IsError = false;
            }

            // A rejected item has its widget status set to Uninitialized.
            if (IsError) SetStatus(deviceParameter.Name);
            return IsError;
        }

        /// <summary>
        /// Resetflowpoint
        /// </summary>
        /// <param name="itemsArray"></param>
        private void ResetFlowPoints(int[] itemsArray)
        {
            // Builds a zero ItemValue for each listed point the widget knows, skipping names
            // already queued, so several zeros in one pass queue each later point once. An index
            // beyond _FlowRateItems throws and is only logged, keeping the points added before it.
            try
            {
                for (int i = 0; i < itemsArray.Length; i++)
                {
                    string name = _FlowRateItems[itemsArray[i]];
                    DataItem device = _DeviceWidget.GetItem(name);
                    if (device != null)
                    {
                        ItemValue item = new ItemValue();
                        item.Name = device.Name;
                        item.Value = 0;
                        if (_ResetFlowPoints != null && !_ResetFlowPoints.Contains(item.Name))
                        {
                            _ResetFlowPoints.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                _Log.Error("GasLinearizationGridWriteHotItemsOperation: ResetFlowPoints(): Failed to add reset flow points");
            }
        }


        /// <summary>
        /// Marks the named widget item Uninitialized; names unknown to the widget are ignored.
        /// </summary>
        public void SetStatus(string controlName)
        {
            var error = _DeviceWidget.GetItem(controlName);
            if (error != null)
            {
                error.Status = IOStatus.Uninitialized;
            }
        }

        /// <summary>
        /// Holds the Error values for the asynchronous write callback below.
        /// </summary>
        private ItemValueCollection _ErrorCollection;
        /// <summary>
        /// Sends the collected items, then writes the Error values through SetErrorItems and
        /// reports the outcome with dialogs. With items to send, the Error values are handled in
        /// the callback once the device write completes; with none, they are handled at once and
        /// the window is brought back to the front after any dialog.
        /// </summary>
        public void WriteCollectedDeviceItems(ItemValueCollection itemsCollection, ItemValueCollection errorCollection)
        {
            _ErrorCollection = errorCollection;
            if (itemsCollection != null && itemsCollection.Count > 0)
            {
                _DeviceWidget.Device.WriteAsync(new OperationContext(), itemsCollection, WriteResponse =>
                {

                    // A missing response is only logged; the items stay hot and the Error values
                    // are not written.
                    if (WriteResponse == null || WriteResponse.ResultCollection == null)
                    {
                        _Log.Info("GasLinearMediator :: AfterSubscribe : WriteResponse or WriteResponse.ResultCollection is null ");
                        return;
                    }

                    // Items in the result collection stop being hot.
                    _DeviceWidget.ClearHotItems(WriteResponse.ResultCollection);

                    bool isErrorFound = SetErrorItems(_ErrorCollection);

                    // A bad write status or a failed correction write shows the rejection message
                    // and skips the hot-state update and the range message.
                    if (!StatusCode.IsGood(WriteResponse.Status) || isErrorFound)
                    {
                        _DeviceWidget.Device.ShowUserDialog(_Device.ResourceProvider.GetString("res_TransmitterRejected"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);
                        return;
                    }

                    _DeviceWidget.OnWidgetHotStateChanged();
                    // Error values outside -20 to 20 were skipped by SetErrorItems; the user is
                    // told after the others have been written.
                    if(IsErrorOutofRange)
                    {
                        string CalibrationPointsErrorMessage = _DeviceWidget.Device.ResourceProvider.GetString("res_CalibrationPointsErrorMessage");
                        string Errorrange = _DeviceWidget.Device.ResourceProvider.GetString("res_ErrorRangeMessage");
                        _DeviceWidget.Device.ShowUserDialog(string.Format("{0} \n{1}", CalibrationPointsErrorMessage,Errorrange), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1);
                       
                    }
                });
            }
            else
            {
                bool isErrorFound = SetErrorItems(errorCollection);
                if (isErrorFound)
                {
                    _DeviceWidget.Device.ShowUserDialog(_Device.ResourceProvider.GetString("res_TransmitterRejected"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);
                    CompareAndDisplayMessage();
                }
                else if(IsErrorOutofRange)
                {
                    string CalibrationPointsErrorMessage = _DeviceWidget.Device.ResourceProvider.GetString("res_CalibrationPointsErrorMessage");
                    string Errorrange = _DeviceWidget.Device.ResourceProvider.GetString("res_ErrorRangeMessage");
                    _DeviceWidget.Device.ShowUserDialog(string.Format("{0} \n{1}", CalibrationPointsErrorMessage, Errorrange), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1);
                    CompareAndDisplayMessage();
                }
            }
        }

        /// <summary>
        /// Copies of the arguments kept for the write callback, and the user's answer to the reset
        /// warning.
        /// </summary>
        private ItemValueCollection _ResetPoints;
        private ItemValueCollection _ErrorCollectionWhenZero;
        SOLRELIOMessageBoxResults _MsgboxResult;
        /// <summary>
        /// Warns the user before writing when a zero has ended the table, with No as default. On
        /// Yes the flow points are written first, the later points are reset to zero only if that
        /// write succeeds, and then the Error values are written. On No nothing is written and the
        /// queued resets are dropped, while the items stay hot.
        /// </summary>
        private void WriteCollectedFlowPointsWhenZero(ItemValueCollection itemsCollection, ItemValueCollection resetPoints, ItemValueCollection errorCollection)
        {
            StatusCode statusCode;
            ItemResultCollection itemResults = null;
            _ResetPoints = resetPoints;
            _ErrorCollectionWhenZero = errorCollection;

            string CalibrationPointsErrorMessage = _DeviceWidget.Device.ResourceProvider.GetString("PWLResetWarningMessage");
            _MsgboxResult = _DeviceWidget.Device.ShowUserDialog(string.Format("{0}", CalibrationPointsErrorMessage), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button2);
            // Brings the parent window back to the front once the dialog has returned.
            CompareAndDisplayMessage();
            if (_MsgboxResult == SOLRELIOMessageBoxResults.Yes)
            {
                if (itemsCollection != null && itemsCollection.Count > 0)//writing in order
                {
                    // Starts as Good so that a skipped reset write does not count as a failure at
                    // the check below.
                    statusCode = StatusCode.Good;
                    _DeviceWidget.Device.WriteAsync(new OperationContext(), itemsCollection, WriteResponse =>
                    {

                        if (WriteResponse == null || WriteResponse.ResultCollection == null)
                        {
                            _Log.Info("GasLinearMediator :: AfterSubscribe : WriteResponse or WriteResponse.ResultCollection is null ");
                            _ResetFlowPoints.Clear();
                            return;
                        }

                        _DeviceWidget.ClearHotItems(WriteResponse.ResultCollection);

                        // The resets are written synchronously inside the callback after the flow
                        // points, so they are skipped when the flow points were not accepted.
                        if (StatusCode.IsGood(WriteResponse.Status) && _ResetPoints.Count > 0)
                        {
                            DiagnosticInfoCollection diagnostics = null;
                            statusCode = _Device.Write(new OperationContext(), _ResetPoints, out itemResults, out diagnostics);
                        }

                        bool isErrorFound = SetErrorItems(_ErrorCollectionWhenZero);
                        // The queue is emptied whatever the outcome.
                        _ResetFlowPoints.Clear();
                        // Any of the three failures shows the rejection message; the reset result
                        // matters only if the reset write ran.
                        if (!StatusCode.IsGood(WriteResponse.Status) || !StatusCode.IsGood(statusCode) || isErrorFound)
                        {
                            _DeviceWidget.Device.ShowUserDialog(_Device.ResourceProvider.GetString("res_TransmitterRejected"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);
                            return;
                        }

                        _DeviceWidget.OnWidgetHotStateChanged();
                        if (IsErrorOutofRange)
                        {
                            CalibrationPointsErrorMessage = _DeviceWidget.Device.ResourceProvider.GetString("res_CalibrationPointsErrorMessage");
                            string Errorrange = _DeviceWidget.Device.ResourceProvider.GetString("res_ErrorRangeMessage");
                            _DeviceWidget.Device.ShowUserDialog(string.Format("{0} \n{1}", CalibrationPointsErrorMessage, Errorrange), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1);
                        }
                    });
                }
                else
                {
                    // Reached with no flow points to write, so only the Error values are handled.
                    bool isErrorFound = SetErrorItems(errorCollection);
                    _ResetFlowPoints.Clear();
                    if (isErrorFound)
                    {
                        _DeviceWidget.Device.ShowUserDialog(_Device.ResourceProvider.GetString("res_TransmitterRejected"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1);
                        CompareAndDisplayMessage();
                    }
                    else if (IsErrorOutofRange)
                    {
                        CalibrationPointsErrorMessage = _DeviceWidget.Device.ResourceProvider.GetString("res_CalibrationPointsErrorMessage");
                        string Errorrange = _DeviceWidget.Device.ResourceProvider.GetString("res_ErrorRangeMessage");
                        _DeviceWidget.Device.ShowUserDialog(string.Format("{0} \n{1}", CalibrationPointsErrorMessage, Errorrange), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1);
                        CompareAndDisplayMessage();
                        
                    }
                }
            }
            else
            {
                // Declined: the queued resets are dropped and nothing is written.
                _ResetFlowPoints.Clear();
                return;
            }
        }
        /// <summary>
        /// Writes each Error value as its correction and returns true if any write failed,
        /// resetting and then setting IsErrorOutofRange. Values from -20 to 20 are written times
        /// -0.01, e.g. Error3 = 5 goes to PointLinearizationCorr3 as -0.05, the inverse of the -100
        /// scaling used when loading. A written item takes its shown text and stops being hot;
        /// values outside the range stay hot and only set the range flag.
        /// </summary>
        public bool SetErrorItems(ItemValueCollection errorItems)
        {
            bool isErrorFound = false;
            IsErrorOutofRange = false;
            foreach (var item in errorItems)
            {
                DataItem device = _DeviceWidget.GetItem(item.Name);

                if (device != null)
                {
                    float val = 0f;
                    // Text that does not parse gives 0 here.
                    float.TryParse(device.Value.ToString(), out val);
                    // This rejection applies only to items whose names do not contain 'Error'.
                    if (!Regex.IsMatch(device.Value.ToString(), @"^[0-9]\d{0,9}(\.\d{1,3})?%?$") && val == 0 && !device.Name.Contains("Error"))
                    {
                        isErrorFound = true;
                    }
                    else if (val <= 20 && val >= -20)
                    {
                        // Only items mapped in _LinearizationDictionary are written; other
                        // in-range items are left as they are.
                        if (device.Value != null && _LinearizationDictionary.ContainsKey(device.Name))
                        {
                            string itemName = _LinearizationDictionary[item.Name];
                            Single itemValue = val * (Single)(-.01);
                            if (StatusCode.IsError(_Device.Write(itemName, itemValue)))
                            {
                                isErrorFound = true;
                            }
                            else
                            {
                                _DeviceWidget.SetValue(device.Name, device.Text);
                                _DeviceWidget.ClearHotItem(device.Name);
                            }
                        }
                    }
                    else
                    {
                        IsErrorOutofRange = true;
                    }
                }
            }
            return isErrorFound;
        }

        /// <summary>
        /// Sets the visibility of a named control; does nothing when the widget or the control is
        /// missing.
        /// </summary>
        public void HideOrShowControl(string name, bool status)
        {
            if (_DeviceWidget == null)
            {
                return;
            }
            IControl control = _DeviceWidget.GetControl(name);

            if (control != null) control.Visible = status;

        }


        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_FlowRateDictionary != null && _FlowRateDictionary.ContainsKey(eventArgs.Item.Name))
            {
                double selectedValue = _Device.ReadValue<double>(eventArgs.Item.Name);
                bool isSameValue = false;
                try
                {
                    isSameValue = Convert.ToDouble(eventArgs.Item.Value) == selectedValue;
                }
                catch (FormatException)
                {
                }
                if (isSameValue)
                {
                    HideOrShowControl(_FlowRateDictionary[eventArgs.Item.Name], false);
                }
            }
        }

        /// <summary>
        /// Refreshes the Error values from the device corrections, scaled by -100, skipping Error
        /// items that are still hot so pending edits are kept. Nothing is read when no item is hot
        /// or the correction list is empty; each correction found fills the next Error slot in
        /// order.
        /// </summary>
        private void SetErrorItems()
        {

            ItemValueCollection _HotItems = _DeviceWidget.GetHotItems();
            // Replaces the shared result fields before the read.
            correctionItemResults = new ItemValueResultCollection();
            diagnosticResults = new DiagnosticInfoCollection();

            if (_HotItems.Count == 0 || CorrectionItemsCollection.Count == 0)
            {
                return;
            }

            if (StatusCode.IsGood(_Device.Read(new OperationContext(), CorrectionItemsCollection, out correctionItemResults, out diagnosticResults)))
            {
                int index = 0;
                foreach (string itemName in _LinearizationItems)
                {
                    if (correctionItemResults.Contains(itemName))
                    {
                        double itemValue = Convert.ToDouble(correctionItemResults[itemName].Value);
                        itemValue *= -100;
                        if (!_HotItems.Contains(_ErrorItems[index]))
                        {
                            _DeviceWidget.SetValue(_ErrorItems[index], itemValue);
                        }
                        index++;
                    }
                }
            }
        }


        /// <summary>
        /// One-time setup: names the items, numbers the rows, fixes point 0 at zero and loads the
        /// device corrections into the Error items.
        /// </summary>
        public void InitializeItems()
        {
            if (!_IsInitialized)
            {
                _ErrorItems = new string[] { "Error1", "Error2", "Error3", "Error4", "Error5", "Error6", "Error7", "Error8", "Error9", "Error10" };
                _LinearizationItems = new string[] 
                {
                    "PointLinearizationCorr1",
                    "PointLinearizationCorr2",
                    "PointLinearizationCorr3",
                    "PointLinearizationCorr4",
                    "PointLinearizationCorr5",
                    "PointLinearizationCorr6",
                    "PointLinearizationCorr7",
                    "PointLinearizationCorr8",
                    "PointLinearizationCorr9",
                    "PointLinearizationCorr10",
                 };
                _FlowRateItems = new string[] 
                { 
                    "PointLinearizationFlowRate0",
                    "PointLinearizationFlowRate1",
                    "PointLinearizationFlowRate2",
                    "PointLinearizationFlowRate3",
                    "PointLinearizationFlowRate4",
                    "PointLinearizationFlowRate5",
                    "PointLinearizationFlowRate6",
                    "PointLinearizationFlowRate7",
                    "PointLinearizationFlowRate8",
                    "PointLinearizationFlowRate9",
                    "PointLinearizationFlowRate10",
                };

                _FixedItems = new string[]
                {
                   "PointLinearizationFlowRate0",
                   "Error0",
                   "PointLinearizationCorr0",
                };

                _LinearizationDictionary = new Dictionary<string, string>();
                _FlowRateDictionary = new Dictionary<string, string>();
                // Point0 to Point10 get their own number as value, e.g. Point4 shows 4. A missing
                // one ends the setup early with the flag still false, so a later call starts over;
                // the dictionaries are then created anew, so the Add calls below meet no
                // duplicates.
                for (int i = 0; i <= 10; i++)
                {
                    var itemName = string.Format("{0}{1}", "Point", i);
                    var dataItem = _DeviceWidget.GetItem(itemName);
                    if (dataItem == null)
                    {
                        _Log.Error("GasLinearizationMediator :: AfterSubscribe : dataItem is null");
                        return;
                    }
                    dataItem.SetDeviceValue(new ItemValueResult { Name = itemName, Value = i });
                }
                // Only points 0 to 9 get an entry, all with the same value.
                for (int i = 0; i < 10; i++)
                {
                    _FlowRateDictionary.Add(_FlowRateItems[i], " false");

                }
                // Pairs Error1 to Error10 with PointLinearizationCorr1 to 10 by index.
                for (int i = 0; i < 10; i++)
                {
                    _LinearizationDictionary.Add(_ErrorItems[i], _LinearizationItems[i]);
                }

                // The point-0 row is shown as zero.
                for (int i = 0; i < _FixedItems.Length; i++)
                {
                    _DeviceWidget.SetValue(_FixedItems[i], 0);
                }

                // These locals shadow the fields of the same names; CorrectionItemsCollection is
                // filled here once for later reads by the parameterless SetErrorItems.
                var correctionItemResults = new ItemValueResultCollection();
                var diagnosticResults = new DiagnosticInfoCollection();
                ItemCollection temp = new ItemCollection();
                foreach (string itemName in _LinearizationItems)
                {
                    temp.Add(new Item(itemName));
                    CorrectionItemsCollection.Add(new Item(itemName));
                }
                if (StatusCode.IsGood(_Device.Read(new OperationContext(), temp, out correctionItemResults, out diagnosticResults)))
                {
                    int index = 0;
                    foreach (string itemName in _LinearizationItems)
                    {
                        if (correctionItemResults.Contains(itemName))
                        {
                            double itemValue = Convert.ToDouble(correctionItemResults[itemName].Value);
                            // A correction of 0.05 is shown as -5; index advances only for
                            // corrections found in the results.
                            itemValue *= -100;
                            _DeviceWidget.SetValue(_ErrorItems[index], itemValue);
                            index++;

                        }
                    }
                }
                else
                {
                    // If the read fails, every Error item shows 0.
                    foreach (string s in _ErrorItems)
                    {
                        _DeviceWidget.SetValue(s, 0);
                    }
                }
                _IsInitialized = true;
            }
        }

        /// <summary>
        /// Shows the resource text for unitValue in parentheses on the UserDefinedFlowRate control,
        /// when that control is a StaticTextBlock.
        /// </summary>
        private void SetLabel(string unitValue)
        {
            var control = _DeviceWidget.GetControl("UserDefinedFlowRate");
            if (control != null)
            {
                var statictxtblock = control as StaticTextBlock;
                if (statictxtblock != null)
                {
                    statictxtblock.SetLabelText("(" + _Device.ResourceProvider.GetString(unitValue) + ")");
                }
            }
        }
        /// <summary>
        /// After each subscription, shows the calibration pressure only when pressure compensation
        /// is off, pins point 0 of flow rate and correction at 0.0, and labels the FlowRate column
        /// with the mass flow unit. Each missing control or item is logged and ends the method,
        /// skipping the steps after it.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            bool isPressureCompEnabled = false;
            base.AfterSubscribe(sender, eventArgs);
            if (eventArgs.Response.ResultCollection.Contains("PressureCompEnable") && eventArgs.Response.ResultCollection["PressureCompEnable"].Value != null)
            {
                // A missing or unparsable value leaves compensation off, so the pressure control
                // is shown.
                bool.TryParse(eventArgs.Response.ResultCollection["PressureCompEnable"].Value.ToString(), out isPressureCompEnabled);
            }
            var flowCalibPress = _DeviceWidget.GetControl("FlowCalibPressure");
            if (flowCalibPress == null)
            {
                _Log.Error("GasLinearizationMediator :: AfterSubscribe : flowCalibPress Control is null");
                return;
            }
            flowCalibPress.Visible = !isPressureCompEnabled;

            var flowLinearCorr = _DeviceWidget.GetItem("PointLinearizationFlowRate0");
            var pointLinearCorr = _DeviceWidget.GetItem("PointLinearizationCorr0");
            if (flowLinearCorr == null || pointLinearCorr == null)
            {
                _Log.Error("GasLinearizationMediator :: AfterSubscribe : pointLinearCorr or pointLinearCorr or softwareVersion is null");
                return;
            }
            // CheckErrorStatus compares point 1 against this zero baseline.
            flowLinearCorr.SetDeviceValue(new ItemValueResult { Name = "PointLinearizationFlowRate0", Value = 0.0 });
            pointLinearCorr.SetDeviceValue(new ItemValueResult { Name = "PointLinearizationCorr0", Value = 0.0 });


            var massFlowRateUnit = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
            if (massFlowRateUnit == null || massFlowRateUnit.Text == null)
            {
                _Log.Error("GasLinearizationMediator :: AfterSubscribe : massFlowRateUnit is null");
                return;
            }
            string massFlowRateUnitValues = massFlowRateUnit.Text.ToString();

            if (_DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                _Log.Error("GasLinearizationMediator :: AfterSubscribe : _DeviceWidget or _DeviceWidget.ResourceProvider is null");
                return;
            }
            // The unit text fills the first placeholder of the res_FlowRateSecond format string.
            string lastResult = string.Format(_DeviceWidget.ResourceProvider.GetString("res_FlowRateSecond"), massFlowRateUnitValues);

            var flowRate = _DeviceWidget.GetControl("FlowRate");
            if (flowRate != null)
            {
                var statictxtblock = flowRate as StaticTextBlock;
                if (statictxtblock != null && !string.IsNullOrEmpty(lastResult))
                {
                    statictxtblock.SetLabelText(lastResult);
                }
            }
        }

        /// <summary>
        /// Brings the widget's parent window to the foreground after a dialog; does nothing when
        /// there is no parent window.
        /// </summary>
        private void CompareAndDisplayMessage()
        {
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr _ApplicationWindow = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(_ApplicationWindow);
            }
        }

    }
}
