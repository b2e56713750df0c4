/*
 * Keeps the units shown beside two flow-rate text controls in step with the output-variable
 * selections they depend on. AfterSubscribe checks which of the two selection names the
 * subscription response carries, fetches the matching data item from the widget and passes it to
 * UpdateUnits. UpdateUnits reads the item's current enum choice and looks up that variable's
 * definition on the device. It hands the definition's unit to SetUnitDataItemForItem, which
 * applies it to the target text control. Each selection drives one target, and both can be handled
 * in the same call.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700BL
{
    public class RateFactorMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public RateFactorMediator(string name, IWidgetController dataConfiguration,
           WidgetDefinition widgetDefinition, ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(GetType().Name + " :: AfterReadItems : _WidgetController or _WidgetController.Device is Null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || eventArgs.Response.ResultCollection.Count < 0)
            {
                _Log.Error(GetType().Name + " :: AfterReadItems : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.");
                return;
            }

            // The response only decides which names to act on; the value used comes from the
            // widget's own data item, read through GetItem.
            if (eventArgs.Response.ResultCollection.Contains("SecondaryfrequencyOutputSource"))
            {
                DataItem item = _DeviceWidget.GetItem("SecondaryfrequencyOutputSource");

                if (item != null)
                {
                    // Wrapping the item in DataItemEventArgs lets UpdateUnits route on the item's
                    // name, so the two blocks differ only in the name they fetch.
                    DataItemEventArgs dataItemEventArgs = new DataItemEventArgs(item);
                    UpdateUnits(dataItemEventArgs);
                }
            }

            if (eventArgs.Response.ResultCollection.Contains("FreqPulseOutputVariableCode"))
            {
                DataItem item = _DeviceWidget.GetItem("FreqPulseOutputVariableCode");

                if (item != null)
                {
                    DataItemEventArgs dataItemEventArgs = new DataItemEventArgs(item);
                    UpdateUnits(dataItemEventArgs);
                }
            }


        }

        /// <summary>
        /// Dispatches on the item name. SecondaryfrequencyOutputSource sets the unit of
        /// FO2FlowRateFactor, FreqPulseOutputVariableCode sets the unit of FrequencyOutputFlowrate,
        /// and any other name only writes a debug message.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error(GetType().Name + " :: UpdateUnits : _DeviceWidget or Device is Null");
                return;
            }

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                // An item that is not an EnumDataItem, or that has no current choice, is logged at
                // debug level and leaves the unit untouched.
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;

                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    // The current choice's name is used as the variable name. If the device has no
                    // definition for it, nothing changes and nothing is logged.
                    VariableDefinition variableDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);

                    if (variableDefinition != null)
                    {
                        SetUnitDataItemForItem("FO2FlowRateFactor", variableDefinition.Unit);
                    }
                }
                else
                {
                    _Log.Debug(GetType().Name + " :: UpdateUnits : enumDataItem value is null");
                }
            }
            else if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "FreqPulseOutputVariableCode")
            {
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;

                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    VariableDefinition variableDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);

                    if (variableDefinition != null)
                    {
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", variableDefinition.Unit);
                    }
                }
                else
                {
                    _Log.Debug(GetType().Name + " :: UpdateUnits : enumDataItem value is null");
                }
            }
            else
            {
                _Log.Debug(GetType().Name + " :: UpdateUnits : Failed to get FreqPulseOutputVariableCode value");
            }
        }

        /// <summary>
        /// Applies a unit string to the named control when that control is a TextControl. A missing
        /// control or any other control type is skipped without logging.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || Device == null)
            {
                _Log.Error(GetType().Name + " :: SetUnitDataItemForItem : _DeviceWidget or Device is Null");
                return;
            }

            IControl itemControl = _DeviceWidget.GetControl(itemName);

            if (itemControl != null && itemControl is TextControl)
            {
                TextControl textControl = itemControl as TextControl;

                if (textControl != null)
                {
                    // A null or empty unit still calls SetUnitDataItem with string.Empty after an
                    // info message, so a unit from an earlier selection does not remain.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Info(string.Format(GetType().Name + " :: SetUnitDataItemForItem : {0} unit is Empty", textControl.Name));
                        textControl.SetUnitDataItem(string.Empty);
                    }

                }
            }
        }
    }
}
