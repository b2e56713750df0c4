/*
 * Enables or disables fault-setting controls on a device widget from the current value of two
 * fault-code enum items, and shows or hides a note panel. Device changes and user changes both run
 * the base handler first and then reach HandleFaultAction. HandleFaultAction picks the target
 * control by item name, converts the enum value to an integer and hands it to one of two mapping
 * methods, each with its own code table. AfterSubscribe separately drives HandleNoteMessage from
 * the widget's stored SecondaryOutputFaultCode item. All work goes through the inherited
 * _DeviceWidget and _Log.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class FaultActionMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public FaultActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
                : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // _Log is set from the same logger that the base constructor receives, and the error
            // messages below are written through it.
            _Log = logger;
        }
        #endregion

        #region Overrided Method
        /// <summary>
        /// Executed when value changes in device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs before the enable/disable logic, and device changes and user
            // changes keep the same order.
            base.DeviceValueChanged(sender, eventArgs);
            SOLRELIO.Data.DataItem dataItem = eventArgs.Item;
            if (dataItem != null)
            {     
                // Items that are not an EnumDataItem become null after the cast, so
                // HandleFaultAction logs an error for them and returns.
                HandleFaultAction(dataItem as EnumDataItem);          
            }
        }

        /// <summary>
        /// Executed when value is changed by the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            SOLRELIO.Data.DataItem dataItem = eventArgs.Item;
            if (dataItem != null)
            {
                HandleFaultAction(dataItem as EnumDataItem);
            }
        }
        /// <summary>
        /// Handle the Item and enable/disable the controls
        /// </summary>
        /// <param name="item"></param>
        private void HandleFaultAction(EnumDataItem item)
        {
            // Name must be present because the switch keys on it. The same error text is used here
            // and in the missing-widget case, so the log alone does not show which check failed.
            if (item == null || item.Name == null)
            {
                _Log.Error("FaultActionMediator :: HandleFaultAction : Verification value is NULL");
                return;
            }
            if (_DeviceWidget == null)
            {
                _Log.Error("FaultActionMediator :: HandleFaultAction : Verification value is NULL");
                return;
            }
            // Only the two fault-code names below are handled. Any other enum item falls through
            // the switch and changes nothing.
            switch (item.Name)
            {

                case "SecondaryOutputFaultCode":
                    {
                        IControl secondaryMAOutputFaultSettingctl = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        if (secondaryMAOutputFaultSettingctl != null)
                        {
                            EnumDataItem secondaryMAOutputFaultSettingItem = item;
                            // The current entry and its value must both exist before conversion.
                            // If either is missing, the control keeps its present state.
                            if ((secondaryMAOutputFaultSettingItem != null) && (secondaryMAOutputFaultSettingItem.CurrentEnumDataValue != null) 
                                && (secondaryMAOutputFaultSettingItem.CurrentEnumDataValue.Value != null))
                            {
                                // The value goes through Convert.ToInt16, so it must convert to a
                                // 16-bit integer before it is widened back to int.
                                int secondaryMAOutputFaultSettingInt =
                                    System.Convert.ToInt16(secondaryMAOutputFaultSettingItem.CurrentEnumDataValue.Value);
                                EnableDisableControl(secondaryMAOutputFaultSettingInt, secondaryMAOutputFaultSettingctl);
                            }
                        }
                    }
                    break;
                case "FrequencyOutputFaultCode":
                   {
                       // The frequency output fault uses its own mapping, EnableDisableFOControl,
                       // and its codes differ from those of the secondary mA setting.
                       IControl FOFaultCtl = _DeviceWidget.GetControl("FrequencyOutputFault");
                        if (FOFaultCtl != null)
                        {
                            EnumDataItem FOFaultItem = item;
                            if ((FOFaultItem != null) && (FOFaultItem.CurrentEnumDataValue != null) && (FOFaultItem.CurrentEnumDataValue.Value != null))
                            {
                                int FOFault = System.Convert.ToInt16(FOFaultItem.CurrentEnumDataValue.Value);
                                EnableDisableFOControl(FOFault, FOFaultCtl);
                            }
                        }
                    } 
                    break;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Method to enable/disable custom controls
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="control"></param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // This method needs the widget's Device as well as the widget, while HandleFaultAction
            // checked only the widget. A widget with no device therefore gets this error logged
            // and the control is left alone.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
            // The mapping is: 3 or 4 disables, 0, 1 or 239 enables, and any other value leaves the
            // control as it was. For example, a current value of 4 disables
            // SecondaryMaOutputFaultSetting, and a later value of 1 enables it again.
            switch (eventType)
            {
                // disable the control
                case 3:
                    _DeviceWidget.DisableControl(control);
                    break;
                // disable the control
                case 4:
                    _DeviceWidget.DisableControl(control);
                    break;

                default:
                    if (eventType == 239)
                    {
                        _DeviceWidget.EnableControl(control);
                        break;
                    }
                    if (eventType == 0 || eventType == 1) 
                    {
                        _DeviceWidget.EnableControl(control);
                        break;
                    }
                    break;
            }
        }
        private void EnableDisableFOControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
            // The mapping is: 1, 240 or 251 disables, only 0 enables, and any other value leaves
            // the control unchanged. A value of 1 disables here but enables in
            // EnableDisableControl.
            switch (eventType)
            {
                // disable the control
                case 1:
                    _DeviceWidget.DisableControl(control);
                    break;
                // disable the control
                case 240:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 251:
                    _DeviceWidget.DisableControl(control);
                    break;
                    default:
                    if (eventType == 0)
                    {
                        _DeviceWidget.EnableControl(control);
                        break;
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Reads the named item's stored value from the widget, not from the response. NoteLayout
        /// becomes visible only when that value's string form is exactly "4", and any other value
        /// hides it. If the item, its value or the control is missing, visibility is not touched.
        /// </summary>
        private void HandleNoteMessage(string item)
        {
            SOLRELIO.Data.DataItem dataItem = _DeviceWidget.GetItem(item);
            if (dataItem != null && dataItem.Value != null)
            {
                IControl NoteLayout = _DeviceWidget.GetControl("NoteLayout");
                if (NoteLayout != null  )
                {
                    if (dataItem.Value.ToString() == "4")
                    {
                        NoteLayout.Visible = true;
                    }
                    else
                    {
                        NoteLayout.Visible = false;
                    }
                }
            }

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The Contains check guards the indexer on the next line. The response value only
            // triggers the update; the value that is tested comes from the widget item that
            // HandleNoteMessage reads.
            if (eventArgs != null && eventArgs.Response.ResultCollection.Contains("SecondaryOutputFaultCode"))
            {
                if (eventArgs.Response.ResultCollection["SecondaryOutputFaultCode"].Value != null)
                {
                    HandleNoteMessage("SecondaryOutputFaultCode");
                }
            }

        }
        #endregion
    }
}
