using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls;
using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Localization;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Interaction for PVTextControl.xaml
    /// </summary>
    public partial class PVTextControl : DataControl
    {
        /// <summary>
        /// Initlaizer, to use in XAML.
        /// </summary>
        public PVTextControl()
        {
            InitializeComponent();
            // Make sure Text starts off as an empty string rather than null.
            base.Text = string.Empty;
        }

        SOLRELIO.Client.EnumItem _OldPV = null;


        /// <summary>
        /// Called when the client culture has changed (ie. localization).
        /// </summary>
        /// <param name="culture">The culture that is the client application culture.</param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();
        }
        /// <summary>
        /// Called when the data item has changed.
        /// </summary>
        protected override void DataItemHasChanged()
        {
            // localization should be setup by now (done in Device.SetupCommands(), before calling
            // DataItemHasChanged())

            EnumDataItem EnumDataItem = DataItem as EnumDataItem;
            if (EnumDataItem != null && EnumDataItem.CurrentEnumDataValue != null && Definition != null)
            {
                VariableDefinition VariableDefinition = Device.GetVariableDefinition(EnumDataItem.CurrentEnumDataValue.Name);

                if ((this.Definition is PVWaveTextDefinition) && (VariableDefinition != null)
                    && (this.Controller != null) && (this.Controller.ResourceProvider != null))
                {
                    Text.ToolTip = this.Controller.ResourceProvider.GetString(VariableDefinition.Description);

                    if ((EnumDataItem != null) && (EnumDataItem.CurrentEnumDataValue != null))
                    {
                        // Reference comparison against the last value handled, so the label lookup
                        // and device read run only once per new PV value rather than on every data
                        // item notification.
                        if (EnumDataItem.CurrentEnumDataValue != _OldPV) // then we know that we've changed, so lets reflect those changes
                        {
                            // Stored before the read is issued, so a repeat notification for the
                            // same value does not start a second read while the first is pending.
                            _OldPV = EnumDataItem.CurrentEnumDataValue; // for next round of changes
                            SetLabelDataItem(EnumDataItem.CurrentEnumDataValue.Name);
                            // With no label item or no definition there is no name to read or unit
                            // to resolve, so nothing below can run; _OldPV is already updated, so
                            // the same value will not be retried.
                            if ((_LabelDataItem == null) || (_LabelDataItem.Definition == null))
                                return;
                            // we're fully clear, and we can get the units for this
                            SOLRELIO.Data.ItemCollection Items = new SOLRELIO.Data.ItemCollection();
                            // always include PV in our list
                            Items.Add(new Item(_LabelDataItem.Name));
                            // do we have an item?
                            if (!String.IsNullOrEmpty(_LabelDataItem.Definition.Unit))
                            {
                                // The unit name is looked up as a variable: a fixed unit is shown
                                // straight from its resource label, while any other unit variable
                                // must be read from the device with the PV.
                                VariableDefinition unitDefinition = Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);
                                if (unitDefinition != null)
                                {
                                    if (unitDefinition.TypeOf == "FixedUnitVariable")
                                    {
                                        // we've got a fixed unit definition, so we can just append it to our text
                                        UnitText = Device.ResourceProvider.GetString(unitDefinition.Label);
                                    }
                                    else
                                    {
                                        Items.Add(new Item(_LabelDataItem.Definition.Unit));
                                    }
                                }
                            }
                            // Actually do our read...
                            Device.ReadAsync(new OperationContext(), Items, delegate(ReadResponse readResponse)
                            {
                                // The callback may run after the control has lost its device, so
                                // both checks guard the lookups below.
                                if (Device == null) return;
                                if (Device.ResourceProvider == null) return;

                                // The label value is left unchanged when the response lacks the PV
                                // or returns a null value.
                                if ((readResponse.ResultCollection != null) && (readResponse.ResultCollection.Contains(_LabelDataItem.Name))
                                    && (readResponse.ResultCollection[_LabelDataItem.Name].Value != null))
                                    _LabelDataItem.Value = readResponse.ResultCollection[_LabelDataItem.Name].Value;

                                // I also really hate doing this... but in this case, we can special case it, because
                                // we know what units are supposed to use this particular text box
                                if ((!String.IsNullOrEmpty(_LabelDataItem.Definition.Unit)) && (readResponse.ResultCollection != null)
                                    && (readResponse.ResultCollection.Contains(_LabelDataItem.Definition.Unit))
                                    && (readResponse.ResultCollection[_LabelDataItem.Definition.Unit].Value != null))
                                {
                                    object result = readResponse.ResultCollection[_LabelDataItem.Definition.Unit].Value;
                                    // if we have a result, and it System.Type string...
                                    if (result != null)
                                    {
                                        // A string result is shown as is; any other result is
                                        // turned into an int and mapped through the device
                                        // configuration to a resource key.
                                        if (result is string)
                                        {
                                            UnitText = Convert.ToString(result);
                                        }
                                        else
                                        {
                                            // if it's not a string, then we know it's USUALLY an index into our FDA unit table
                                            string key = Device.FDADeviceConfiguration.GetUnitText(_LabelDataItem.Name, Convert.ToInt32(result));
                                            UnitText = Device.ResourceProvider.GetString(key);
                                        }
                                    }
                                }
                            });
                            // Hidden once the read has been issued, not when it completes.
                            StatusIcon.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initialize the control.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            LabelText = string.Empty;

            // Set the DataContext
            this.DataContext = this;

            // Only a PVWaveTextDefinition carries the width; with any other definition the base
            // setup above is all that applies.
            PVWaveTextDefinition textDefinition = this.Definition as PVWaveTextDefinition;

            if (textDefinition == null)
                return;

            // -1 means no width is set, and the text box keeps its own sizing.
            if (textDefinition.Width != -1)
                Text.Width = textDefinition.Width;
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_OldPV != null)
                {
                    _OldPV = null;
                }
            }
            base.Dispose(disposable);
        }

    }
}
