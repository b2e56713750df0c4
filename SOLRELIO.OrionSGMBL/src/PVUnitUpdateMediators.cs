/*
 * Converts range and limit values between Celsius and Fahrenheit when the user changes the
 * temperature unit system, and holds helpers for unit handling. On a TemperatureUnitCode change,
 * UserValueChanged turns off widget monitoring and reads the 4 mA, 20 mA, sensor limit and minimum
 * span values of both outputs. The read callback converts each result and hands the collection
 * back to the widget as hot items. The private helpers pick the viscosity unit variable from the
 * referred method and data unit, apply a unit string to text controls, and refresh the range items
 * after a unit code change.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    class PVUnitUpdateMediators : WidgetMediatorBase
    {
        #region Fields


        #endregion

        #region Constructors

        public PVUnitUpdateMediators(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
            
        }
        #endregion

        #region Properties

        #endregion

        #region Methods


        /// <summary>
        /// Get Viscosity Unit.
        /// </summary>
        /// <returns> ItemValue</returns>
        private ItemValue GetViscosityUnit()
        {
            // Returns null whenever the widget or its device is absent, so any caller must handle
            // a null ItemValue.
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return null;
            }
            ItemValue returnValue = null;
            EnumDataItem viscosityUnit = this._DeviceWidget.GetItem("SpecialViscosityUnit") as EnumDataItem;
            // Only a hot SpecialViscosityUnit can produce a result. A missing item, a non-enum
            // item or an item that is not hot returns null.
            if (viscosityUnit != null && viscosityUnit.IsHot)
            {
                // The value -1 marks a variable that is missing or has no value. If either one is
                // still -1 after the lookups, the mapping is skipped and null is returned.
                int visCalcMethod = -1;
                int dataUnit = -1;
                string referTo = string.Empty;
                IVariable viscMethod = this._DeviceWidget.Device.GetVariable("DEN_ReferredViscMethod");
                if (viscMethod != null && viscMethod.Value != null)
                {
                    // Convert.ToInt16 throws OverflowException for device values outside -32768 to
                    // 32767.
                    visCalcMethod = System.Convert.ToInt16(viscMethod.Value);
                }

                IVariable dataUnitVariable = this._DeviceWidget.Device.GetVariable("MatrixDataUnit");
                if (dataUnitVariable != null && dataUnitVariable.Value != null)
                {
                    dataUnit = System.Convert.ToInt16(dataUnitVariable.Value);
                }
                if (visCalcMethod != -1 && dataUnit != -1)
                {
                    // Method 2 chooses by data unit: 163 maps to kinematic units and any other
                    // data unit maps to dynamic units. Every other method maps to kinematic units.
                    // Example: method 2 with data unit 170 gives DEN_DynamicViscosityUnits, and
                    // method 1 with any data unit gives DEN_KinematicViscosityUnits.
                    if (visCalcMethod == 2)
                    {
                        if (dataUnit == 163)
                        {
                            referTo = "DEN_KinematicViscosityUnits";
                        }
                        else
                        {
                            referTo = "DEN_DynamicViscosityUnits";
                        }
                    }
                    else
                        referTo = "DEN_KinematicViscosityUnits";

                    // The result pairs the chosen unit variable name with the selected viscosity
                    // unit value.
                    returnValue = new ItemValue(referTo, viscosityUnit.Value);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Update ofr Output Unit Codes Changes.
        /// </summary>
        /// <param name="eventArgs">DataItemEventArgs</param>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                return;
            }

            // Reacts to the temperature, density and pressure unit codes. For each of them, the
            // selected enum entry supplies the unit string.
            if ((eventArgs != null && eventArgs.Item != null && !string.IsNullOrEmpty(eventArgs.Item.Name)
                && (eventArgs.Item.Name == "TemperatureUnitCode")) || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode")
            {
                // The item is treated as an enum. The name of its current enum entry is looked up
                // as a device variable definition, whose Unit gives the text.
                EnumDataItem TempUnitCode = eventArgs.Item as EnumDataItem;
                if (TempUnitCode.CurrentEnumDataValue != null)
                {
                    VariableDefinition selectedUnit = base.Device.GetVariableDefinition(TempUnitCode.CurrentEnumDataValue.Name);
                    if (selectedUnit != null)
                    {
                        // The same unit goes to all five primary range controls. Secondary
                        // controls are not touched here.
                        SetUnitDataItemForItem("PrimaryVariableAt4mA", selectedUnit.Unit);
                        SetUnitDataItemForItem("PrimaryVariableAt20mA", selectedUnit.Unit);
                        SetUnitDataItemForItem("PrimaryLowerSensorLimit", selectedUnit.Unit);
                        SetUnitDataItemForItem("PrimaryUpperSensorLimit", selectedUnit.Unit);
                        SetUnitDataItemForItem("PrimaryMinimumSpan", selectedUnit.Unit);
                    }
                }
            }
        }

        /// <summary>
        /// update Related Items.
        /// </summary>
        /// <param name="eventArgs">DataItemEventArgs</param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            // Both blocks test the same three unit codes. A matching change therefore issues two
            // separate async refreshes, one for the primary group and one for the secondary group,
            // and each includes its damping item.
            if ((eventArgs.Item.Name == "TemperatureUnitCode") || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode")
            {
                ItemCollection fetchallTemperatureVariables = new ItemCollection();
                fetchallTemperatureVariables.Add(new Item("PrimaryVariableAt4mA"));
                fetchallTemperatureVariables.Add(new Item("PrimaryVariableAt20mA"));
                fetchallTemperatureVariables.Add(new Item("PrimaryLowerSensorLimit"));
                fetchallTemperatureVariables.Add(new Item("PrimaryUpperSensorLimit"));
                fetchallTemperatureVariables.Add(new Item("PrimaryMinimumSpan"));
                fetchallTemperatureVariables.Add(new Item("AddedDampingOnPrimaryMaOutput"));
                _DeviceWidget.RefreshAsync(fetchallTemperatureVariables);
            }

            if ((eventArgs.Item.Name == "TemperatureUnitCode") || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode")
            {
                ItemCollection fetchallTemperatureVariables = new ItemCollection();
                fetchallTemperatureVariables.Add(new Item("SecondaryVariableAt4mA"));
                fetchallTemperatureVariables.Add(new Item("SecondaryVariableAt20mA"));
                fetchallTemperatureVariables.Add(new Item("SecondaryLowerSensorLimit"));
                fetchallTemperatureVariables.Add(new Item("SecondaryUpperSensorLimit"));
                fetchallTemperatureVariables.Add(new Item("SecondaryMinimumSpan"));
                fetchallTemperatureVariables.Add(new Item("AddedDampingOnSecondaryMaOutput"));
                _DeviceWidget.RefreshAsync(fetchallTemperatureVariables);
            }
        }

        /// <summary>
        /// Set Unit.
        /// </summary>
        /// <param name="itemName">item Name</param>
        /// <param name="unit">unit</param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                return;
            }
            // Controls that are missing or are not a TextControl are skipped without logging.
            IControl control = this._DeviceWidget.GetControl(itemName);

            //Set the DataItem unit as that of Engineering Unit Code
            if (control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    // A null or empty unit clears the unit display by passing an empty string.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                        textControl.SetUnitDataItem("");
                }
            }
        }

        /// <summary>
        /// Value Changed
        /// </summary>
        /// <param name="sender">source</param>
        /// <param name="eventArgs">event</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }

            // Only TemperatureUnitCode starts the conversion. The density and pressure codes are
            // not handled in this override.
            if (eventArgs != null && eventArgs.Item != null && (eventArgs.Item.Name == "TemperatureUnitCode"))
            {
                // Monitoring is turned off before the read and is not turned back on in this
                // method.
                this._DeviceWidget.MonitoringEnabled = false;
                DeviceReadCallback callback;
                // Ten items, a primary and a secondary for each of five values, go into one read.
                // Both callbacks below convert every result returned.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("PrimaryVariableAt4mA"));
                itemCollection.Add(new Item("SecondaryVariableAt4mA"));
                itemCollection.Add(new Item("PrimaryVariableAt20mA"));
                itemCollection.Add(new Item("SecondaryVariableAt20mA"));
                itemCollection.Add(new Item("PrimaryLowerSensorLimit"));
                itemCollection.Add(new Item("SecondaryLowerSensorLimit"));
                itemCollection.Add(new Item("PrimaryUpperSensorLimit"));
                itemCollection.Add(new Item("SecondaryUpperSensorLimit"));
                itemCollection.Add(new Item("PrimaryMinimumSpan"));
                itemCollection.Add(new Item("SecondaryMinimumSpan"));
                // UserValue must be a boxed int, or the cast throws InvalidCastException. A value
                // of 0 converts to Fahrenheit and 1 converts to Celsius. Any other value issues no
                // read, although monitoring has already been turned off.
                switch ((int)eventArgs.Item.UserValue)
                {
                    case 0://U.S. Customary
                        callback = new DeviceReadCallback(delegate(ReadResponse readResponse)
                        {
                            // The callback runs after the read completes, when the widget may
                            // already be gone, so it checks again before touching the widget.
                            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
                            {
                                return;
                            }

                            // A bad status, missing results or a null PrimaryVariableAt4mA value
                            // causes the whole response to be dropped without conversion.
                            if (readResponse != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null
                                && readResponse.ResultCollection["PrimaryVariableAt4mA"].Value != null)
                            {
                                _Log.Debug("PVUnitUpdateMediators : UserValueChanged ");
                                //Fahrenheit conversion
                                foreach (ItemValueResult itemValueResult in readResponse.ResultCollection)
                                {
                                    // Celsius to Fahrenheit: 100 becomes 100 * 1.8 + 32 = 212.
                                    // Every value in the result is converted; spans are differences and are only scaled.
                                    bool isSpan = itemValueResult.Name == "PrimaryMinimumSpan" || itemValueResult.Name == "SecondaryMinimumSpan";
                                    // Each value must be a boxed float for the cast, and the
                                    // double result replaces it in place. Example: a minimum span
                                    // of 10 becomes 10 * 1.8 = 18.
                                    itemValueResult.Value = (float)itemValueResult.Value * 1.8 + (isSpan ? 0 : 32);
                                }
                                // The converted collection is passed to the widget with
                                // SetHotItems.
                                _DeviceWidget.SetHotItems(readResponse.ResultCollection);
                            }
                        });

                        this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, callback);

                        break;
                    case 1://SI
                        callback = new DeviceReadCallback(delegate(ReadResponse readResponse)
                        {
                            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
                            {
                                return;
                            }

                            if (readResponse != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null
                                && readResponse.ResultCollection["PrimaryVariableAt4mA"].Value != null)
                            {

                                _Log.Debug("PVUnitUpdateMediators : UserValueChanged ");
                                foreach (ItemValueResult itemValueResult in readResponse.ResultCollection)
                                {
                                    // Fahrenheit to Celsius: 212 becomes (212 - 32) / 1.8 = 100; spans are differences and are only scaled.
                                    bool isSpan = itemValueResult.Name == "PrimaryMinimumSpan" || itemValueResult.Name == "SecondaryMinimumSpan";
                                    // Example: a span of 18 becomes 18 / 1.8 = 10, and an ordinary
                                    // value of 50 becomes (50 - 32) / 1.8 = 10.
                                    itemValueResult.Value = ((float)itemValueResult.Value - (isSpan ? 0 : 32)) / 1.8;
                                }

                                _DeviceWidget.SetHotItems(readResponse.ResultCollection);
                            }
                        });
                        // Both cases send the same ten items. Only the conversion in the callback
                        // differs.
                        this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, callback);

                        break;
                }

            }
        }

        #endregion

    }
}
