/*
 * Wraps one device variable as a bindable item that keeps the value shown and edited in the UI
 * apart from the last value read from the device. User input comes in through the Text and
 * UserValue setters and SetUserValue, which convert it to the definition's data type, record
 * validation state and set IsHot when it differs from the device value. Device reads come in
 * through SetDeviceValue or ForceSetDeviceValue and all go through SetDeviceValueInternal, which
 * updates DeviceValue and raises notifications. GetWritableValue and GetItemToRead package the
 * item under its definition name, and the IDataErrorInfo members expose validation errors to
 * bindings.
 */
using System;
using System.ComponentModel;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class DataItem : DataItemBase, IDataErrorInfo, IDataItem
    {
        #region Fields

        #endregion

        #region EventHandlers

        #region Events

        #region DataItemHidden

        /// <summary>
        /// Each event keeps its subscribers in a private delegate field below, and the matching
        /// protected OnDataItem method invokes it only when a handler is attached.
        /// </summary>
        public event DataItemEventArgs.DataItemHiddenEventDelegate DataItemHidden
        {
            add { _DataItemHidden += value; }
            remove { _DataItemHidden -= value; }
        }

        #endregion

        #region DataItemVisible

        public event DataItemEventArgs.DataItemVisibleEventDelegate DataItemVisible
        {
            add { _DataItemVisible += value; }
            remove { _DataItemVisible -= value; }
        }

        #endregion

        #region DataItemEnabled

        public event DataItemEventArgs.DataItemEnabledEventDelegate DataItemEnabled
        {
            add { _DataItemEnabled += value; }
            remove { _DataItemEnabled -= value; }
        }

        #endregion

        #region DataItemDisabled

        public event DataItemEventArgs.DataItemDisabledEventDelegate DataItemDisabled
        {
            add { _DataItemDisabled += value; }
            remove { _DataItemDisabled -= value; }
        }

        #endregion
        #endregion

        #region Handlers

        #region DataItemHidden

        private DataItemEventArgs.DataItemHiddenEventDelegate _DataItemHidden;

        #endregion

        #region DataItemVisible

        private DataItemEventArgs.DataItemVisibleEventDelegate _DataItemVisible;

        #endregion

        #region DataItemEnabled

        private DataItemEventArgs.DataItemEnabledEventDelegate _DataItemEnabled;

        #endregion

        #region DataItemDisabled

        private DataItemEventArgs.DataItemDisabledEventDelegate _DataItemDisabled;

        #endregion
        #endregion

        #endregion

        #region Constructor

        public DataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this.Logger = logger;
            
        }

        #endregion

        #region Overriden Properties

        /// <summary>
        /// Display text for bindings. Reading it never throws: formatting errors are logged and
        /// give an empty string.
        /// </summary>
        public virtual string Text
        {
            get
            {
                try
                {
                    return GetFormatedText();

                }
                catch (Exception ex)
                {
                    Logger.Exception("error while format text", ex);

                }

                return string.Empty;
            }
            set
            {
                try
                {
                    // This is false only while SetValue raises its property notifications, so text
                    // a binding pushes back during that refresh is not treated as user input.
                    if (this._TextChangeNotify)
                    {
                        SetUserValue(value);
                    }

                }
                catch (Exception ex)
                {

                    Logger.Exception("Error in set user value ", ex);
                }
            }
        }

        /// <summary>
        /// Reads the current Value. Writes go through SetUserValue, so they are converted and
        /// validated like typed text.
        /// </summary>
        public object UserValue
        {
            get
            {
                return Value;
            }
            set
            {
                SetUserValue(value);
            }
        }

        /// <summary>
        /// Holds the device value captured by the last SetUserValue call, before the new input was
        /// applied.
        /// </summary>
        public object OldValue
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Returns formated value
        /// </summary>
        public virtual string GetFormatedText()
        {
            // A null value shows as empty.
            if (Value == null)
            {
                return string.Empty;
            }
            //Added to avoid NaN in Data item text
            if (Definition.IsAvoidNaN && Value.ToString() == "NaN")
            {
                try
                {
                    // The value's text is exactly "NaN" here, so this yields an empty string.
                    return Value.ToString().Replace("NaN", string.Empty);
                }
                catch (Exception ex)
                {
                    Logger.Exception("Error while formatting text", ex);
                }
            }
            if (Definition.DataType == "Float")
            {
                try
                {
                    Double data = Convert.ToDouble(Value);
                    // Values of 100000 and above use exponential notation with nine decimals:
                    // 123456 gives "1.234560000e+005". The outer numeric format has no effect on
                    // that string argument. Negative values always take the fixed branch.
                    if (data >= 100000)
                    {
                        return string.Format("{0:0.00000}", data.ToString("e9").Trim('\0'));
                    }

                    else
                    {
                        // Five decimals: 3.14159265 gives "3.14159".
                        return string.Format("{0:0.00000}", Convert.ToDouble(Value));
                    }
                }
                catch (Exception ex)
                {
                    // After a logged failure, execution falls through to the general formatting
                    // below.
                    Logger.Exception("Error while formatting text", ex);
                }
            }
            try
            {
                double temp;
                // A numeric-looking value of any type other than String gets the same large-value
                // exponential rule as Float. Smaller values keep their own text instead of five
                // decimals.
                bool parseResult = Double.TryParse(Value.ToString(), out temp);
                if (parseResult && Definition.DataType != "String")
                {
                    Double data = Convert.ToDouble(Value);
                    if (data >= 100000)
                    {
                        return data.ToString("e9").Trim('\0');
                    }

                    else
                    {
                        return Value.ToString().Trim('\0');
                    }
                }
                else
                {
                    // Strings and non-numeric values are shown as they are, with leading and
                    // trailing NUL characters removed.
                    return Value.ToString().Trim('\0');
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("Error while formatting text ", ex);
            }
            return string.Empty;
        }


        /// <summary>
        /// Set User Value
        /// </summary>
        public virtual void SetUserValue(object value)
        {
            try
            {
                Guard.ArgumentNotNull(value, "value");
                
                // Empty input is ignored for every type except String. This return comes before
                // the user-value-changed event at the end, so no event is raised.
                if (String.IsNullOrEmpty(value.ToString()) && Definition.DataType != "String" )
                {
                    return;
                }

                // The raw input is stored first. It remains the value when conversion fails, or
                // when SetDataItemValue lacks a definition or device.
                Value = value;
                OldValue = _DeviceValue;
                object convertedValue = null;
                //parsing user value as double since client obj def will contain 
                //data coversion similar to this
                double result;
                // A failed parse leaves result at 0. This number is used only for Float and Double
                // below.
                double.TryParse(value.ToString(), out result);
             
                    bool converted = SystemLanguageConvertor.ConvertValueToNativeType(Definition.DataType, value, out convertedValue);
                    if (converted)
                    {
                        IsInvalidData = false;
                        ValidationError = null;

                        // Float and Double are stored through the definition's formatter instead
                        // of as the converted object. The type names are compared
                        // case-sensitively.
                        if (Definition.DataType.Equals("Float") || Definition.DataType.Equals("Double"))
                        {
                            SetDataItemValue(result);
                        }
                        else
                        {
                            Value = convertedValue;
                        }
                        // IsHot marks a pending edit. Typing 12 while the device holds 10 sets it
                        // true; a value equal to the device value sets it false.
                        IsHot = (new ValueComparer(Definition.DataType, Logger).Comapre(_DeviceValue, Value) != 0) ? true : false;

                    }
                    else
                    {
                        IsInvalidData = true;
                        // This is a resource key, not display text. IsHot is forced true so the
                        // indexer below reports the error.
                        ValidationError = "res_InputStringNotCorrectFormat";
                        IsHot = true;
                    }
                }
            
              catch (Exception ex)
            {
                Logger.Exception("Exception Occured while setting the UserValue to the DataItem", ex);
            }

            // Raised after success, after failed conversion, and after a logged exception alike,
            // but not after the early return for empty input.
            OnUserValueChanged(this, new DataItemEventArgs(this));
        }
       



        public virtual void SetUserChangedValue(object value)
        {
            OnUserValueChanged(this, new DataItemEventArgs(this));
            
        }

        /// <summary>
        /// A format string takes precedence over dynamic precision; with neither, the parsed double
        /// is stored as is.
        /// </summary>
        private void SetDataItemValue(double userValue)
        {
            if (Definition == null || _Device == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Definition.FormatString))
            {
                Value = _Device.GetFormattedText(Definition.Formatter, userValue, Definition.FormatString);
            }
            else if (!string.IsNullOrEmpty(Definition.DynamicPrecision))
            {
                Value = _Device.GetFormattedText(Definition.Formatter, userValue, Definition.DynamicPrecision);
            }
            else
            {
                Value = userValue;
            }
        }


        /// <summary>
        /// Each raiser passes this item both as the sender and in the event arguments.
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



        /// <summary>
        /// Null is ignored. Other values bypass conversion and validation: the backing field is
        /// written and only the Value, Text and UserValue notifications are raised.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value == null)
            {
                return;
            }

            try
            {

                _TextChangeNotify = false;
                _UserValue = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("Text");
                OnPropertyChanged("UserValue");
                _TextChangeNotify = true;
            }
            catch (Exception ex)
            {
                Logger.Exception("Error while setting value", ex);
            }

        }

        /// <summary>
        /// Produces "name = text" from the formatted Text, for example "Level = 3.14159".
        /// </summary>
        public override string ToString()
        {
            return base.Name + " = " + this.Text;
        }


        public virtual void SetDeviceValue(ItemValueResult itemValueResult)
        {
            try
            {
                // While a user edit is pending, the shown value is kept so the edit is not
                // overwritten. The device value is still recorded below.
                if (IsHot == false)
                {
                    Value = itemValueResult.Value;
                }
                SetDeviceValueInternal(itemValueResult.Value);
            }

            catch (Exception ex)
            {
                Logger.Exception("Error while setting device value ", ex);
            }
        }


        /// <summary>
        /// Does nothing without a definition. If the data-type comparer finds the values equal, the
        /// device-changed event is skipped, but read-completed is raised on every call that gets
        /// this far.
        /// </summary>
        protected void SetDeviceValueInternal(object value)
        {
            if (Definition == null)
            {
                return;
            }
            
            try
            {
                SOLRELIO.Core.ValueComparer valueComparer = new SOLRELIO.Core.ValueComparer(Definition.DataType, Logger);
                // DeviceValue is stored before the device-changed event, so handlers see the new value.
                if (valueComparer.Comapre(_DeviceValue, value) != 0)
                {
                    DeviceValue = value;
                    OnDeviceValueChanged(this, new DataItemEventArgs(this));
                }
                OnReadCompleted(this, new DataItemEventArgs(this));
            }
            catch (Exception exception)
            {
                Logger.Exception("Error on setting device value", exception);
            }
        }


        /// <summary>
        /// Discards any pending edit: the device value replaces the shown value and IsHot is
        /// cleared before the device value is recorded.
        /// </summary>
        public virtual void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            try
            {
                Value = itemValueResult.Value;
                IsHot = false;
                SetDeviceValueInternal(itemValueResult.Value);

            }
            catch (Exception ex)
            {
                Logger.Exception("Exception in ForceSetDeviceValue", ex);
            }
        }
        /// <summary>
        /// Same as the overload above, for a bare value.
        /// </summary>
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
                Logger.Exception("Exception in ForceSetDeviceValue", ex);
            }
        }
        /// <summary>
        /// Packages the current shown value under the definition's name. For Float and Double this
        /// may be formatter output.
        /// </summary>
        public virtual ItemValue GetWritableValue()
        {
            ItemValue itemValue = new ItemValue(new ItemIdentifier(Definition.Name));
            itemValue.Value = this.Value;

            return itemValue;
        }

        /// <summary>
        /// A read request carries only the identifier built from the definition's name.
        /// </summary>
        public virtual Item GetItemToRead()
        {
            Item itemToRead = new Item(new ItemIdentifier(base.Definition.Name));
            return itemToRead;
        }

        /// <summary>
        /// Applies the same format-string-then-dynamic-precision choice as SetDataItemValue to any
        /// value. It does not touch IsHot or validation state and raises no events.
        /// </summary>
        public void SetFormattedValue(object userValue)
        {
            if (_Device == null || Definition == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(Definition.FormatString))
            {
                Value = _Device.GetFormattedText(Definition.Formatter, userValue, Definition.FormatString);
            }
            else if (!string.IsNullOrEmpty(Definition.DynamicPrecision))
            {
                Value = _Device.GetFormattedText(Definition.Formatter, userValue, Definition.DynamicPrecision);
            }
            else
            {
                Value = userValue;
            }
        }

        #region IDataErrorInfo Members

        public string Error
        {
            // No object-level error is reported; validation is per property.
            get { return null; }
        }

        public string this[string columnName]
        {
            get 
            {
                string result = null;

                // Only UserValue is validated, and its error shows only while IsHot is set. A
                // successful conversion clears ValidationError to null.
                if (columnName == "UserValue")
                {
                    if (IsHot == true)
                    {
                        result = ValidationError;
                    }
                    
                }
                
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the validation error message rendered when an invalid user value is entered in the text box bound to the UserValue property
        /// </summary>
        public string ValidationError { get; set; }

        #endregion
    }
}
