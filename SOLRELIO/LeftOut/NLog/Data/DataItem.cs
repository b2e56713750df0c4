/*
 * Wraps one device variable for UI binding and keeps the value read from the device apart from the
 * value the user edits. Device reads arrive through SetDeviceValue or ForceSetDeviceValue, which
 * update the device value and also the displayed Value unless an unsent user edit is pending. User
 * input arrives through Text, UserValue or SetUserValue, which convert it to the definition's data
 * type and mark the item hot when it differs from the device value. A keyed collection groups
 * items by name and disposes them together.
 */
using System;
using System.Linq;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Client;
using NLog;
using SOLRELIO.Data;
using System.ComponentModel;
using SOLRELIO.Localization;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class DataItem : DataItemBase, IDataItem
    {
        /// <summary>
        /// Each event below keeps its handlers in a private delegate field, so the matching
        /// protected On... method can check for subscribers and invoke them directly.
        /// </summary>
        private DataItemEventArgs.DataItemHiddenEventDelegate _DataItemHidden;
        public event DataItemEventArgs.DataItemHiddenEventDelegate DataItemHidden
        {
            add { _DataItemHidden += value; }
            remove { _DataItemHidden -= value; }
        }

        private DataItemEventArgs.DataItemVisibleEventDelegate _DataItemVisible;
        public event DataItemEventArgs.DataItemVisibleEventDelegate DataItemVisible
        {
            add { _DataItemVisible += value; }
            remove { _DataItemVisible -= value; }
        }

        private DataItemEventArgs.DataItemEnabledEventDelegate _DataItemEnabled;
        public event DataItemEventArgs.DataItemEnabledEventDelegate DataItemEnabled
        {
            add { _DataItemEnabled += value; }
            remove { _DataItemEnabled -= value; }
        }

        private DataItemEventArgs.DataItemDisabledEventDelegate _DataItemDisabled;
        public event DataItemEventArgs.DataItemDisabledEventDelegate DataItemDisabled
        {
            add { _DataItemDisabled += value; }
            remove { _DataItemDisabled -= value; }
        }

        public DataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Gets and sets Text representation of DataItem so that can be set to controls UI. 
        /// It is a derived property of Value
        /// </summary>
        public virtual string Text
        {
            // An exception from GetFormatedText, including a derived override, is logged here, and
            // the getter then returns an empty string, so a formatting failure shows as empty
            // text.
            get
            {
                try
                {
                    return GetFormatedText();
                }
                catch (Exception ex)
                {
                    _logger.Error("error while format text" + ex.ToString());
                }
                return string.Empty;
            }

            set
            {
                try
                {
                    // In this class _TextChangeNotify is cleared only while SetValue raises its
                    // notifications, so a Text write-back caused by those notifications is not
                    // treated as user input.
                    if (_TextChangeNotify)
                    {
                        SetUserValue(value);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Error in set user value " + ex.ToString());
                }
            }
        }

        public object UserValue
        {

            get
            {
                return _UserValue;
            }
            // The raw input is stored first and then goes through the full conversion and
            // hot-state logic. The getter keeps returning this raw object even after SetUserValue
            // replaces Value with a converted one.
            set
            {
                _UserValue = value;
                SetUserValue(_UserValue);

            }
        }

       /// <summary>
        /// Gets and sets OldValue
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// Gets a formatted text representation of the DataItem
        /// based on the DataType of the DataItem.
        /// </summary>
        /// <returns>Constructed string</returns>
        public virtual string GetFormatedText()
        {
            if (Value == null)
            {
                return string.Empty;
            }
            // With IsAvoidNaN set, a value whose text is exactly "NaN" is shown as an empty string
            // instead of the literal.
            if (Definition.IsAvoidNaN)
            {
                if (Value.ToString() == "NaN")
                {
                    try
                    {
                        return Value.ToString().Replace("NaN", string.Empty);
                    }
                    catch (Exception er)
                    {
                        _logger.Error("Error while formatting text" + er);
                    }
                }
            }
            // Float values of 100000 or more are shown in exponential form, so 123456 becomes
            // "1.234560000e+005". The 0.00000 pattern has no effect on that already formatted
            // string. Smaller values are rounded to five decimals, so 12.3456789 becomes
            // "12.34568", using the current culture's separator.
            if (Definition.DataType == "Float")
            {

                try
                {
                    double used = Convert.ToDouble(Value);
                    if (used >= 100000)
                    {
                        return String.Format("{0:0.00000}", used.ToString("e9").Trim('\x0'));
                    }
                    else
                    {
                        return String.Format("{0:0.00000}", Convert.ToDouble(Value));
                    }
                }
                catch (Exception er)
                {
                    // A conversion failure is only logged, and control falls through to the
                    // general rules below.
                    _logger.Error("Error while formatting text" + er);
                }
                
            }
            double compare = 0;
            try
            {
                // Other values that parse as numbers, unless declared as String, use the same
                // 100000 threshold, but values below it keep their original text. NUL characters
                // at either end are trimmed from the texts returned here.
                bool c = double.TryParse(Value.ToString(), out compare);
                if (c && Definition.DataType != "String")
                {
                    double res = Convert.ToDouble(Value);
                    if (res >= 100000)
                    {
                        return res.ToString("e9").Trim('\x0');
                    }
                    else
                    {
                        return Value.ToString().Trim('\x0');
                    }
                }
                else
                {
                    return Value.ToString().Trim('\x0');
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error while formatting text " + e);
            }
            return string.Empty;
        }
        /// <summary>
        /// Sets the UserValue which is a input value. This method takes 
        /// an input and converts it to the native type represented by DataType
        /// and sets the Value. IsHot is set when it differs from the device value.
        /// </summary>
        /// <param name="value">Parsed source value</param>
        public virtual void SetUserValue(object value)
        {
            try
            {
                Guard.ArgumentNotNull(value, "value");
                // Empty input is ignored for every type except String, and this return skips the
                // UserValueChanged notification raised at the end.
                if ((string.IsNullOrEmpty(value.ToString()) && Definition.DataType != "String") || Definition == null)
                {
                    return;
                }
                // Value first takes the raw input and OldValue records the current device value,
                // so the earlier device state is still available after the conversion below
                // overwrites Value.
                Value = value;
                OldValue = this._DeviceValue;
                object sendvalue = null;
                double result;
                // A failed parse leaves result at 0, but result is only used when the native
                // conversion for Float or Double has succeeded.
                double.TryParse(value.ToString(), out result);
                if (SystemLanguageConvertor.ConvertValueToNativeType(Definition.DataType, value, out sendvalue))
                {
                    // Float and Double go through SetDataItemValue with the parsed double, so a
                    // device formatter can reshape them. Other types take the converted value
                    // directly.
                    if (Definition.DataType.Equals("Float") || Definition.DataType.Equals("Double"))
                    {
                        SetDataItemValue(result);
                    }
                    else
                    {
                        Value = sendvalue;
                    }
                    ValueComparer comp = new ValueComparer(Definition.DataType,_logger);
                    // IsHot marks an edit that differs from the device value. While it is set,
                    // SetDeviceValue stops overwriting Value with device reads.
                    IsHot = comp.Comapre(_DeviceValue, Value) != 0;
                    IsInvalidData = false;
                    ValidationError = null;
                }
                else
                {
                    // A failed conversion keeps the raw input in Value, records the error resource
                    // key and forces IsHot, so the IDataErrorInfo indexer exposes the error for
                    // UserValue.
                    IsInvalidData = true;
                    ValidationError = "res_InputStringNotCorrectFormat";
                    IsHot = true;
                } 
            }
            catch (Exception e)
            {
                _logger.Error("Exception Occured while setting the UserValue to the DataItem" + e);
            }
            // This is raised after the try block, so listeners are notified even when conversion
            // failed or threw, but not after the early return above.
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }
        /// <summary>
        /// Raises the UserValueChanged notification without changing the value
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetUserChangedValue(object value)
        {
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }

        /// <summary>
        /// Set values to DataItem if given IValueFormatter. If not, user input value will be assigned
        /// </summary>
        /// <param name="userValue">input value</param>
        private void SetDataItemValue(double userValue)
        {
            // A formatter is looked up only when the definition has a format string. With no
            // format string, or no formatter found for Definition.Formatter, the plain double is
            // stored.
            if (!string.IsNullOrEmpty(Definition.FormatString))
            {
                var formatter = _Device.GetFormatter(Definition.Formatter);
                if (formatter != null)
                {
                    Value = formatter.Format(userValue, Definition.FormatString);
                }
                else
                {
                    Value = userValue;
                }
            }
            else
            {
                Value = userValue;
            }
        }
        /// <summary>
        /// Each raiser below sends a new DataItemEventArgs wrapping this item and does nothing when
        /// no handler is attached.
        /// </summary>
        protected void OnDataItemHidden()
        {
            if (_DataItemHidden != null)
            {
                _DataItemHidden(this, new DataItemEventArgs(this));
            }
        }


        protected void OnDataItemVisible()
        {
            if (_DataItemVisible != null)
            {
                _DataItemVisible(this, new DataItemEventArgs(this));
            }
        }

        protected void OnDataItemEnabled()
        {
            if (_DataItemEnabled != null)
            {
                _DataItemEnabled(this, new DataItemEventArgs(this));
            }
        }

        protected void OnDataItemDisabled()
        {
            if (_DataItemDisabled != null)
            {
                _DataItemDisabled(this, new DataItemEventArgs(this));
            }
        }

        public override void SetValue(object value)
        {
            if (value == null)
            {
                return;
            }
            try
            {
                // Text writes are muted while the Value, Text and UserValue notifications go out,
                // so controls refreshing from them do not re-enter SetUserValue. _UserValue is
                // replaced directly, so IsHot and the validation state are left unchanged.
                _TextChangeNotify = false;
                _UserValue = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("Text");
                OnPropertyChanged("UserValue");
                _TextChangeNotify = true;
            }
            catch (Exception e)
            {
                _logger.Error("Error while setting value" + e);
            }
        }
        public override string ToString()
        {
            return Name + " = " + Text;
        }

        public virtual void SetDeviceValue(ItemValueResult itemValueResult)
        {
                    try
                    {

                        // The device value and its events are updated first. The displayed Value
                        // follows only when no hot user edit is pending, so a read that arrives
                        // mid-edit does not overwrite the user's input.
                        SetDeviceValueInternal(itemValueResult.Value);


                        if (IsHot)
                        {
                            return;
                        }

                        Value = itemValueResult.Value;

                    }
                    catch (Exception e)
                    {
                        _logger.Error("Error while setting device value " + e);
                    }
        }
        /// <summary>
        /// Changes the DeviceValue and raises DeviceValueChanged if the
        /// new value is not equal to the current device value
        /// </summary>
        /// <param name="value"></param>
        protected void SetDeviceValueInternal(object value)
        {
            if (Definition == null)
                return;
            try
            {
                // DeviceValueChanged fires only when the type-aware comparison finds a difference.
                // ReadCompleted fires on every read that gets this far, whether the value changed
                // or not.
                ValueComparer comp = new ValueComparer(Definition.DataType, _logger);
                if (comp.Comapre(this._DeviceValue, value) != 0)
                {
                    DeviceValue = value;
                    OnDeviceValueChanged(this, new DataItemEventArgs(this));
                }
                OnReadCompleted(this, new DataItemEventArgs(this));
            }
            catch (Exception e)
            {
                _logger.Error("Error on setting device value" + e);
            }
        }
        public virtual void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            try
            {
                // Unlike SetDeviceValue, this overwrites Value and clears IsHot before updating
                // the device value, which discards any pending user edit.
                Value = itemValueResult.Value;
                IsHot = false;
                SetDeviceValueInternal(itemValueResult.Value);
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in ForceSetDeviceValue" + ex);
            }
        }
        public virtual void ForceSetDeviceValue(object itemValueResult)
        {
            try
            {
                Value = itemValueResult;
                IsHot = false;
                SetDeviceValueInternal(itemValueResult);
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in ForceSetDeviceValue" + ex);
            }
        }
        public virtual ItemValue GetWritableValue()
        {
            // Packages the current Value, converted or raw, under the definition's name for a
            // device write.
            ItemValue ivalue = new ItemValue(new ItemIdentifier(Definition.Name));
            ivalue.Value = Value;
            return ivalue;
        }
        public virtual Item GetItemToRead()
        {
            Item item = new Item(new ItemIdentifier(Definition.Name));
            return item;
        }

        #region IDataErrorInfo Members

        public string Error
        {
            // No object-level error is reported. Validation errors are exposed per property
            // through the indexer below.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only UserValue reports an error, and only while the item is hot, which a failed
                // conversion in SetUserValue always sets.
                if (columnName == "UserValue" && IsHot)
                {
                    result = ValidationError;
                }

                return result;
            }
        }
        public string ValidationError { get; set; }
        #endregion


    }
    public class DataItemCollection : System.Collections.ObjectModel.KeyedCollection<string, IDataItem>, IDisposable
    {
        /// <summary>
        /// Items are keyed by Name, so adding a second item with the same name throws
        /// ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(IDataItem item)
        {
            return item.Name;
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only items that are DataItem instances are disposed. Other IDataItem
                // implementations are just removed by the final clear.
                foreach (IDataItem current in this)
                {
                    DataItem item = current as DataItem;
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
                this.Items.Clear();
            }
        }
        #endregion
    }
}
