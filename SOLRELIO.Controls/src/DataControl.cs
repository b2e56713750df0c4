/*
 * Binds a control to a named DataItem obtained from the Controller and turns that item's changes
 * into bindable properties; Text, Status, UnitText, DataItem and LabelText each raise
 * PropertyChanged when set. Initialize must run after Definition, Controller and Device are
 * assigned. It subscribes through the base class, binds the main data item, localizes the label,
 * and then optionally binds a unit item and a label item. Changes on the main item are marshalled
 * to the UI thread and routed by property name, and the displayed text comes from a formatter
 * chosen from the control or item definition. A bound item is unsubscribed before it is replaced
 * or disposed, so a released item no longer calls back into this control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Text;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    public class DataControl : Control
    {
        /// <summary>
        /// The log the product controls derived from this one write to (this part's NLog logger).
        /// </summary>
        protected SOLRELIO.Util.ILogger _Log = new SOLRELIO.Util.Logger(Log.Logger);

        #region PublicProperties
        /// <summary>
        /// Initializes a new instance of the DataControl class.
        /// </summary>
        public DataControl()
        {
        }
        #endregion PublicProperties

        #region ProtectedMethods

        public override void Initialize()
        {
            base.Initialize();
            // SetDataItem runs before the unit lookup below, which reads the bound DataItem's
            // definition for its unit name.
            SetDataItem(this.Definition.DataItem);
            ApplyLabels();
            if (this.Definition.ShowUnit)
            {
                try
                {
                    // The unit name comes from Definition.UnitItem when that is non-empty,
                    // otherwise from the bound data item's Definition.Unit, otherwise empty. For
                    // example, with no UnitItem and a data item whose Unit is set, that Unit names
                    // the item bound below; with neither, no unit item is bound.
                    string unitName = !string.IsNullOrEmpty(this.Definition.UnitItem) ? this.Definition.UnitItem : (this.DataItem != null ? this.DataItem.Definition.Unit : string.Empty);
                    if (!string.IsNullOrEmpty(unitName))
                    {
                        SetUnitDataItem(unitName);
                    }
                }
                catch (Exception exception)
                {
                    // A failure while resolving or binding the unit is logged and swallowed, so
                    // Initialize still goes on to bind the label item.
                    Log.Error("Failed to set Unit in SOLRELIODataControl for the definition" + this.Definition.Name + "Typeof" + this.Definition.TypeOf, exception);
                }
            }

            if (!string.IsNullOrEmpty(this.Definition.LabelItem))
            {
                SetLabelDataItem(this.Definition.LabelItem);
            }
        }

        #endregion ProtectedMethods


        #region Unit Methods

        #region Public  

        private string _UnitText;
        public string UnitText

        {
            get
            {
                return _UnitText;
            }
            protected set
            {
                _UnitText = value;
                OnPropertyChanged("UnitText");
            }
        }

        private DataItem _UnitDataItem;
        public DataItem UnitDataItem
        {
            get
            {
                return _UnitDataItem;
            }
            protected set
            {
                _UnitDataItem = value;
                OnPropertyChanged("UnitDataItem");
            }
        }

        /// <summary>
        /// Unlike DataItem_PropertyChanged, this handler is not marshalled to the UI thread, so
        /// UnitText is set on whatever thread the unit item raises its event from.
        /// </summary>
        private void _UnitDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string text = string.Empty;
            if (e.PropertyName == "Value")
            {
                DataItem dataItem = sender as DataItem;
                if(dataItem != null)
                {
                    IValueFormatter formatter = GetUnitFormatter();
                    // The unit formatter receives the item's Text, not its Value, together with an
                    // empty format string; blank text yields an empty UnitText.
                    if (formatter != null && !string.IsNullOrWhiteSpace(dataItem.Text))
                    {
                        text = formatter.Format(dataItem.Text, string.Empty);
                    }
                    else if (!string.IsNullOrWhiteSpace(dataItem.Text))
                    {
                        text = dataItem.Text;
                    }
                    else
                    {
                        text = string.Empty;
                    }

                    SetUnitText(text);
                }
            }
        }

        public void SetUnitText(string text)
        {
            UnitText = text;
        }

        public void SetUnitLabel(string stringLabel)
        {
            // Resolves the key through Controller.ResourceProvider, whereas SetLabel resolves it
            // through Device.ResourceProvider.
            SetUnitText(Controller.ResourceProvider.GetString(stringLabel));
        }


        public void SetUnitDataItem(
                                     string unitName)
        {
            // Detaching the previous unit item first stops a replaced item from still updating
            // UnitText; an exception while detaching is logged and the rebind continues.
            if (this._UnitDataItem != null)
            {
                try
                {
                    this._UnitDataItem.PropertyChanged -= this._UnitDataItem_PropertyChanged;
                }
                catch (Exception exception)
                {
                    Log.Error("Exception Captured", exception);
                }
            }
            UnitDataItem = Controller.GetOrCreateBindableDataItem(unitName);
            if (this._UnitDataItem != null)
            {
                this._UnitDataItem.PropertyChanged += this._UnitDataItem_PropertyChanged;
                // With a bound item whose Value is still null, UnitText keeps its previous text
                // until the first Value change arrives.
                if (this._UnitDataItem.Value != null)
                {
                    SetUnitText(this._UnitDataItem.Text);
                }
            }
            else
            {
                // When the Controller returns no item, UnitText is cleared.
                SetUnitText(string.Empty);
            }
        }

        #endregion Public  

        #endregion Unit Methods

        #region DataItem Methods

        protected DataValueConveter TextConveter;

        /// <summary>
        /// FindResource throws when the key cannot be found, and the as-cast yields null when the
        /// resource is not a DataValueConveter. Call this after SetDataItem so the converter
        /// receives the bound item rather than null.
        /// </summary>
        protected void InitializeConverter()
        {
            this.TextConveter = this.FindResource("TextConveter") as DataValueConveter;
            if (this.TextConveter != null)
            {
                this.TextConveter.Control = this;
                this.TextConveter.DataItem = this.DataItem;
                this.TextConveter.Controller = Controller;
                this.TextConveter.Initialize();
            }
        }

        #region Public

        DataItem _DataItem = null;
        public DataItem DataItem
        {
            get
            {
                return _DataItem;
            }
            protected set
            {
                _DataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        private string _Text;
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        protected virtual void DataItemHasChanged()
        {
        }

        /// <summary>
        /// The old item is detached even when Controller is null; in that case DataItem keeps the
        /// old reference but no longer receives its changes.
        /// </summary>
        public void SetDataItem(string dataItemName)
        {
            if (this.DataItem != null)
            {
                this.DataItem.PropertyChanged -= this.DataItem_PropertyChanged;
            }

            if (Controller != null)
            {
                DataItem = Controller.GetOrCreateBindableDataItem(dataItemName);
                if (this.DataItem != null)
                {
                    this.DataItem.PropertyChanged += this.DataItem_PropertyChanged;
                }
            }
        }

        #region DataItem MEthods

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                ProcessPropertyChanged(sender, e);
            }
            else
            {
                // Invoke is synchronous, so the thread that raised the change waits until
                // ProcessPropertyChanged has finished on the UI thread.
                this.Dispatcher.Invoke(new PropertyChangedEventHandler(this.ProcessPropertyChanged),
                    new object[] { sender, e });
            }
        }

        protected void UpdateText()
        {
            try 
            {
                IValueFormatter formatter = GetFormatter();
                string format = this.GetFormatString();
                // A formatter is used only when one is resolved and the item has a non-null Value.
                // Otherwise Text falls back to Value.ToString(), or to empty when there is no item
                // or no value.
                if (formatter != null && this.DataItem != null && this.DataItem.Value != null)
                {
                    this.Text = formatter.Format(this.DataItem.Value, format);
                }
                else
                {
                    this.Text = this.DataItem != null && this.DataItem.Value != null ? this.DataItem.Value.ToString() : string.Empty;
                }
            }
            catch (Exception exception)
            {
                // On a formatting exception, Text keeps its previous content and the error is only
                // logged.
                Log.Error("Exception Captured", exception);
            }
        }

        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataItem dataItem = sender as DataItem;
            if (dataItem == null)
            {
                return;
            }

            // The property-name checks are independent ifs, so each recognized name maps to
            // exactly one update.
            if (e.PropertyName == "Status")
            {
                SetStatus(dataItem.Status);
            }

            if (e.PropertyName == "Enabled")
            {
                this.Enabled = dataItem.Enabled;
            }

            if (e.PropertyName == "Visible")
            {
                this.Visible = dataItem.Visible;
            }

            if (e.PropertyName == "Value")
            {
                this.UpdateText();
            }

            // Runs for every change notification, including property names not handled above, so
            // overrides see all item changes.
            this.DataItemHasChanged();
        }

        /// <summary>
        /// The control definition's FormatString takes precedence over the data item definition's;
        /// when both are blank, an empty format is returned.
        /// </summary>
        public virtual string GetFormatString()
        {
            string format = string.Empty;
            if (this.Definition != null && !string.IsNullOrWhiteSpace(this.Definition.FormatString))
            {
                format = this.Definition.FormatString;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null && !string.IsNullOrWhiteSpace(this.DataItem.Definition.FormatString))
            {
                format = this.DataItem.Definition.FormatString;
            }
            return format;
        }


        public virtual IValueFormatter GetUnitFormatter()
        {
            string formatter;
            // Without a bound data item no formatter is returned. A
            // formatter is returned only when the unit variable names "UnitFormatter".
            if (this.Definition != null && this.DataItem != null && (this.DataItem.Definition.GetElement("Unit") as PropertyDefinition) != null && (this.DataItem.Definition.GetElement("Unit") as PropertyDefinition).Value != null)
            {
                // The variable definition is looked up through Device, while the formatter itself
                // comes from Controller.Device.
                VariableDefinition definition = Device.GetVariableDefinition((this.DataItem.Definition.GetElement("Unit") as PropertyDefinition).Value);
                if (definition != null && definition.Formatter != null && definition.Formatter == "UnitFormatter")
                {
                    formatter = definition.Formatter;
                    return Controller.Device.GetFormatter(formatter);
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the formatter key in this order: the control definition's Formatter, the item
        /// definition's Formatter, the item definition's DataType, and finally "Generic". For
        /// example, with no formatter configured but a DataType set, the DataType name is the key
        /// passed to GetFormatter.
        /// </summary>
        public virtual IValueFormatter GetFormatter()
        {
            string formatter = string.Empty;
            if (this.Definition != null && !string.IsNullOrWhiteSpace(this.Definition.Formatter))
            {
                formatter = this.Definition.Formatter;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null && !string.IsNullOrWhiteSpace(this.DataItem.Definition.Formatter))
            {
                formatter = this.DataItem.Definition.Formatter;
            }
            else if (this.DataItem != null && this.DataItem.Definition != null && !string.IsNullOrWhiteSpace(this.DataItem.Definition.DataType))
            {
                formatter = this.DataItem.Definition.DataType;
            }
            else
            {
                formatter = "Generic";
            }

            // Without a Controller or Controller.Device this returns null, and UpdateText then
            // falls back to Value.ToString().
            if (Controller == null || Controller.Device == null)
            {
                return null;
            }

            return Controller.Device.GetFormatter(formatter);
        }

        #endregion DataItemMethods


        #region Status Methods

        private IOStatus _Status;
        public IOStatus Status
        {
            get
            {
                return _Status;
            }

            protected set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Virtual so derived controls can react to status changes; the base only stores the value,
        /// which raises PropertyChanged for bindings.
        /// </summary>
        public virtual void SetStatus(IOStatus status)
        {
            this.Status = status;
        }


        #endregion Status Methods

        #endregion DataItemMethods

        #region Label Methods

        private string _LabelText;
        public string LabelText
        {
            get
            {
                return _LabelText;
            }
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        protected virtual void ApplyLabels()
        {
            // When the control definition has no label, LabelText is left unchanged; otherwise the
            // label is used as a resource key on Device.ResourceProvider.
            if (!string.IsNullOrEmpty(this.Definition.Label))
            {
                string label = !string.IsNullOrEmpty(Definition.Label) ? Definition.Label : DataItem.Definition.Label;
                LabelText = Device.ResourceProvider.GetString(label);
            }     
        }

        public virtual void SetLabel(string Label)
        {
            // Treats Label as a resource key and stores the localized string; SetLabelText stores
            // text as given.
            LabelText = Device.ResourceProvider.GetString(Label);
        }

        public void SetLabelText(string text)
        {
            LabelText = text;
        }

        protected DataItem _LabelDataItem;
        public DataItem LabelDataItem
        {
            get
            {
                return _LabelDataItem;
            }
            set
            {
                // Moves the Value subscription from the old item to the new one, so only the
                // current label item can change LabelText. Removal works because delegates with
                // the same target and method compare equal.
                if(_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged -= new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }
                _LabelDataItem = value;
                if(_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged += new PropertyChangedEventHandler(_LabelDataItem_PropertyChanged);
                }
            }
        }

        void _LabelDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                DataItem dataItem = sender as DataItem;
                if (dataItem != null)
                {
                    // LabelText follows only Value changes, so assigning LabelDataItem does not
                    // fill LabelText until the item's first Value notification.
                    LabelText = dataItem.Text;
                }
            }
        }

        public void SetLabelDataItem(string labelItemName)
        {
            LabelDataItem = Controller.GetOrCreateBindableDataItem(labelItemName);
        }

        #endregion Label Methods


        #region WidgetContoller Dispose

        protected override void Dispose(bool disposable)
        {
            // Each item is unsubscribed before it is disposed, so nothing raised during or after
            // disposal reaches this control, and each field is then cleared.
            if (disposable)
            {
                if (_UnitDataItem != null)
                {
                    _UnitDataItem.PropertyChanged -= _UnitDataItem_PropertyChanged;
                    _UnitDataItem.Dispose();
                    _UnitDataItem = null;
                }
                if (_DataItem != null)
                {
                    _DataItem.PropertyChanged -= this.DataItem_PropertyChanged;
                    if (_DataItem != null)
                    {
                        _DataItem.Dispose();
                    }
                    _DataItem = null;
                }
                if (_LabelDataItem != null)
                {
                    _LabelDataItem.PropertyChanged -= this._LabelDataItem_PropertyChanged;
                    _LabelDataItem.Dispose();
                    _LabelDataItem = null;
                }
            }
           
            // The base call runs last; it removes the language subscription and clears Device,
            // Definition and Controller.
            base.Dispose(disposable);
        }

        #endregion Widgetcontroller Dispose
        #endregion ProtectedMethods
    }
}
