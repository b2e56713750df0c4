/*
 * Shows the device variable named by an enum data item's current value, together with that
 * variable's value and unit. Each time the data item changes, the variable's localized description
 * becomes the tooltip. When the selected value differs from the last one handled, the label item
 * is rebound to that name. A single async read then fetches its value and, when needed, its unit.
 * Unit text comes from one of three places: a fixed-unit variable's label, a string unit value, or
 * a numeric unit value mapped through the device configuration.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for PVTextControl.xaml
    /// </summary>
    public partial class PVTextControl : DataControl, IControl, IDisposable, ILocalizable
    {
        /// <summary>
        /// The last enum value handled; a notification carrying the same value updates only the
        /// tooltip and skips the rebind and read.
        /// </summary>
        private EnumItem _OldPV;

        public PVTextControl()
        {
            InitializeComponent();

            // This clears the base class Text; the Text whose ToolTip and Width are set later is a
            // different member.
            base.Text = String.Empty;
        }

        #region DataControl implementation

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);

            // Labels are reapplied after the base has handled the culture, so they pick up the new
            // culture.
            ApplyLabels();
        }


        protected override void DataItemHasChanged()
        {
            var item = DataItem as EnumDataItem;
            // Returns quietly when the item is not an EnumDataItem or has no current value.
            if (item == null || item.CurrentEnumDataValue == null) return;

            var pv = Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

            // Without a PVWaveTextDefinition nothing more happens, not even the tooltip, although
            // the variable was already looked up.
            var pvWave = Definition as PVWaveTextDefinition;
            if (pvWave == null) return;

            Text.ToolTip = Controller.ResourceProvider.GetString(pv.Description);

            if (item != null && item.CurrentEnumDataValue != _OldPV )
            {
                // Recorded before the label item is checked, so if that item is missing the same
                // value is not retried.
                _OldPV = item.CurrentEnumDataValue;

                SetLabelDataItem(item.CurrentEnumDataValue.Name);

                if (_LabelDataItem == null || _LabelDataItem.Definition == null)
                    return;

                // Batches the variable and, if needed, its unit variable into one ReadAsync call.
                var dc = new ItemCollection();
                dc.Add(new Item(_LabelDataItem.Name));

                // Unit holds the name of another device variable.
                if (!String.IsNullOrEmpty(_LabelDataItem.Definition.Unit))
                {
                    var varDef = Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);
                    // A fixed unit is taken from its localized label right away and is not read;
                    // otherwise the unit variable joins the read.
                    if (varDef.TypeOf == "FixedUnitVariable")
                    {
                        UnitText = Device.ResourceProvider.GetString(varDef.Label);
                    }
                    else
                    {
                        // get the units as well.
                        dc.Add(new Item(_LabelDataItem.Definition.Unit));
                    }
                }

                // read
                Device.ReadAsync(new OperationContext(), dc,
                                     (readResponse =>
                                          {
                                              // The response arrives later, so Device may have
                                              // been cleared by then.
                                              if (Device == null) return;

                                              // If the response lacks the name, the previous value
                                              // stays.
                                              if (readResponse.ResultCollection != null &&
                                                  readResponse.ResultCollection.Contains(_LabelDataItem.Name))
                                              {
                                                  _LabelDataItem.Value = readResponse.ResultCollection[_LabelDataItem.Name].Value;
                                              }

                                              // get the unit text
                                              if (!String.IsNullOrEmpty(_LabelDataItem.Definition.Unit) &&
                                                  readResponse.ResultCollection != null &&
                                                  readResponse.ResultCollection.Contains(_LabelDataItem.Definition.Unit))
                                              {
                                                  var unitValue = readResponse.ResultCollection[_LabelDataItem.Definition.Unit].Value;
                                                  // A null unit value leaves UnitText as it was.
                                                  if (unitValue != null)
                                                  {
                                                      if (unitValue is string)
                                                      {
                                                          UnitText = System.Convert.ToString(unitValue);
                                                      }
                                                      else
                                                      {
                                                          // A non-string value is converted to an int and
                                                          // mapped to a resource key; for example, value 3
                                                          // gives GetUnitText(name, 3), whose result is
                                                          // localized.
                                                          var resource = Device.FDADeviceConfiguration.GetUnitText(
                                                              _LabelDataItem.Name, System.Convert.ToInt32(unitValue));

                                                          UnitText = Device.ResourceProvider.GetString(resource);

                                                      }
                                                  }

                                              }
                                          }));

                // Warning
                StatusIcon.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region IControl implementation

        public override void Initialize()
        {
            base.Initialize();

            LabelText = string.Empty;

            // Bindings in the XAML resolve against the control's own properties, such as UnitText
            // and LabelText.
            DataContext = this;

            var definition = Definition as PVWaveTextDefinition;
            if (definition == null) return;

            // A width of -1 keeps the width the XAML gives.
            if (definition.Width != -1)
            {
                Text.Width = definition.Width;
            }
        }

        #endregion

        #region Disposable

        protected override void Dispose(bool disposable)
        {
            // The cached value is cleared only on a disposing call, then the base class disposes.
            if (disposable && _OldPV != null)
            {
                _OldPV = null;
            }


            base.Dispose(disposable);
        }

        #endregion


    }
}
