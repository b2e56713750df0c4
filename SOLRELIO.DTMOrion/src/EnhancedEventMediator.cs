/*
 * Enables or disables the setpoint B control of each of five process-comparator events according
 * to the event's selected action. It also refreshes the comparator variable lists when measurement
 * features change. Device and user value changes both pass enumerated items to
 * HandleEnhancedEvent, which maps ProcessComparatorXActionEventN to
 * ProcessComparatorXSetpointBEventN and hands the action value to EnableDisableControl. When
 * PetroleumMeasurementFeature_Hart or ConcentrationMeasurementFeature_Hart changes, the five
 * ProcessComparatorXVarCodeEvent items get their enumerations reattached from the device
 * configuration.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using System;
using WinForms = System.Windows.Forms;
using SOLRELIO.Controls;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// EnhancedEventMediator - As it extend WidgetMediatorBase it has customwrite and user valuechanged functionality.
    /// </summary>
    internal class EnhancedEventMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="DTMOrion.EnhancedEventMediator"/> class.
        /// </summary>
        /// <param name="name"> Name.</param>
        /// <param name = "dataConfiguration" > DataConfiguration.</param>
        /// <param name = "logger" > Logger.</param>
        public EnhancedEventMediator(
          string name,
          IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition,
          ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The logger is kept in _Log because HandleEnhancedEvent writes to it when an expected
            // control is missing.
            _Log = logger;
        }

        #region Method

        /// <summary>
        /// Device Value changed event used to track all the variable device value changed event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="eventArgs">Data Item event arguments.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only enumerated items can carry an action; other item types skip straight to the
            // feature check below.
            var item = eventArgs.Item as EnumDataItem;

            if (item != null)
            {
                this.HandleEnhancedEvent(item);
            }

            if (eventArgs.Item.Name == "PetroleumMeasurementFeature_Hart" ||
                eventArgs.Item.Name == "ConcentrationMeasurementFeature_Hart")
            {
                // The refresh runs only when both the edited value and the device value exist and
                // compare as different. Otherwise the five lists are left as they are.
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null &&
                    eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                {
                    this.RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                    this.RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                    this.RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                    this.RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                    this.RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
                }
            }
        }

        /// <summary>
        /// Refreshes the enum items.
        /// </summary>
        /// <param name="name">The name.</param>
        private void RefreshEnumItems(string name)
        {
            // Re-reads the enumeration named by the item's definition from the device
            // configuration and attaches it to the item, which rebuilds its list of choices.
            // Nothing happens if the widget, device, item, definition or enumeration is missing.
            if (_DeviceWidget is not null && Device is not null)
            {
                // The item is created on demand if the widget does not yet hold it. An item that
                // is not an enum yields null and is skipped.
                EnumDataItem item = _DeviceWidget.GetOrCreateBindableDataItem(name) as EnumDataItem;
                if (item is not null && item.Definition is not null)
                {
                    var en = Device.FDADeviceConfiguration.GetEnumeration(item.Definition.Enum);

                    if (en is not null)
                    {
                        item.AttachEnumeration(en);

                        // The item's current value is set back on the widget after the new
                        // enumeration is attached, so the selection is shown against the refreshed
                        // list.
                        if (!string.IsNullOrEmpty(item.Name) && item.Value is not null)
                        {
                            _DeviceWidget.SetValue(item.Name, item.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// User value changed used to track all the variable user value changed event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="eventArgs">Data Item event arguments.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            var item = eventArgs.Item;
            // A user selection takes the same path as a device update. An item that is not an enum
            // becomes null here, and HandleEnhancedEvent ignores it.
            this.HandleEnhancedEvent(item as EnumDataItem);
        }

        private void HandleEnhancedEvent(EnumDataItem item)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null || item is null)
            {
                return;
            }

            // Each of the five cases pairs an action item with the setpoint B control of the same
            // event number. Items with any other name are ignored.
            switch (item.Name)
            {
                case "ProcessComparatorXActionEvent1":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent1");
                        // A missing control is logged and the method returns, leaving the
                        // control's state unchanged.
                        if (control is null)
                        {
                            this._Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent1 control is NULL. return NULL ");
                            return;
                        }
                        EnumDataItem actionType = item as EnumDataItem;
                        // The action comes from the enum's current selection and is converted
                        // through Int16 before EnableDisableControl interprets it.
                        int evenType = Convert.ToInt16(actionType.CurrentEnumDataValue.Value);
                        this.EnableDisableControl(evenType, control);
                    }
                    break;
                case "ProcessComparatorXActionEvent2":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent2");
                        if (control is null)
                        {
                            this._Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent2 control is NULL. return NULL ");
                            return;
                        }
                        EnumDataItem actionType = item as EnumDataItem;
                        int evenType = Convert.ToInt16(actionType.CurrentEnumDataValue.Value);
                        this.EnableDisableControl(evenType, control);
                    }
                    break;
                case "ProcessComparatorXActionEvent3":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent3");
                        if (control is null)
                        {
                            this._Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent3 control is NULL. return NULL ");
                            return;
                        }
                        EnumDataItem actionType = item as EnumDataItem;
                        int evenType = Convert.ToInt16(actionType.CurrentEnumDataValue.Value);
                        this.EnableDisableControl(evenType, control);
                    }

                    break;
                case "ProcessComparatorXActionEvent4":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent4");
                        if (control is null)
                        {
                            this._Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent4 control is NULL. return NULL ");
                            return;
                        }
                        EnumDataItem actionType = item as EnumDataItem;
                        int evenType = Convert.ToInt16(actionType.CurrentEnumDataValue.Value);
                        this.EnableDisableControl(evenType, control);
                    }
                    break;
                case "ProcessComparatorXActionEvent5":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent5");
                        if (control is null)
                        {
                            this._Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent5 control is NULL. return NULL ");
                            return;
                        }
                        EnumDataItem actionType = item as EnumDataItem;
                        int evenType = Convert.ToInt16(actionType.CurrentEnumDataValue.Value);
                        this.EnableDisableControl(evenType, control);
                    }
                    break;
            }
        }

        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }
            // Actions 0 and 1 disable the setpoint B control, and 2 and 3 enable it. For example,
            // choosing action 3 on event 4 enables ProcessComparatorXSetpointBEvent4. Any other
            // value leaves the control as it is.
            switch (eventType)
            {
                case 0://Deactive
                case 1://Reset
                    _DeviceWidget.DisableControl(control);
                    break;
                case 2://Toggle
                case 3://Increment
                    _DeviceWidget.EnableControl(control);
                    break;
            }

        }

        #endregion
    }
}
