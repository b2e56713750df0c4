/*
 * Keeps two display controls in step with the enumerated switches that govern them:
 * DisplayAutoScrollRate is enabled only while EnableDisplayAutoScroll converts to true, and
 * DisplayOfflinePassword only while EnableDisplayOfflinePassword does. The same switch runs in
 * both the device-value and the user-value handlers, so the control state follows a value reported
 * by the device as well as one the user picks. A missing control is logged and nothing is changed,
 * and every other item name is ignored.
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
    /// <summary>
    /// Widget Mediator for Display Configuration
    /// </summary>
    internal class DisplayConfigurationMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayConfigurationMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public DisplayConfigurationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The handlers below report missing controls through _Log.
            _Log = logger;
        }

        ///<inheritdoc/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first, before the control state is adjusted.
            base.DeviceValueChanged(sender, eventArgs);

            DataItem item = eventArgs.Item;

            switch (item.Name)
            {
                case "EnableDisplayAutoScroll":
                    // The switch value is read from the item's current enumeration entry.
                    // Convert.ToBoolean turns a numeric 0 into false and any other number into
                    // true, so a value of 1 enables the rate control and 0 disables it.
                    EnumDataItem enableDisplayAutoScroll = item as EnumDataItem;
                    IControl displayRate = this._DeviceWidget.GetControl("DisplayAutoScrollRate");
                    if (null == displayRate)
                    {
                        // The break leaves the switch, so nothing else is touched when the control
                        // is absent.
                        _Log.Error("DisplayConfigurationMediator :: Error to Enable/Disable DisplayAutoScrollRate control ");
                        break;
                    }

                    if (Convert.ToBoolean(enableDisplayAutoScroll.CurrentEnumDataValue.Value))
                    {
                        this._DeviceWidget.EnableControl(displayRate);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(displayRate);
                    }

                    break;
                case "EnableDisplayOfflinePassword":
                    // This case follows the same pattern as the auto-scroll case, applied to the
                    // offline password control.
                    EnumDataItem enableOfflinePassword = item as EnumDataItem;
                    IControl offlinePassword = this._DeviceWidget.GetControl("DisplayOfflinePassword");
                    if (null == offlinePassword)
                    {
                        _Log.Error("DisplayConfigurationMediator :: Error to Enable/Disable DisplayOfflinePassword control ");
                        break;
                    }

                    if (Convert.ToBoolean(enableOfflinePassword.CurrentEnumDataValue.Value))
                    {
                        this._DeviceWidget.EnableControl(offlinePassword);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(offlinePassword);
                    }

                    break;
                // Items other than the two switches need no control update.
                default:
                    break;
            }
        }

        ///<inheritdoc/>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Mirrors DeviceValueChanged so that a switch changed by the user enables or disables
            // the dependent control at once, without waiting for a device value.
            base.UserValueChanged(sender, eventArgs);

            DataItem item = eventArgs.Item;

            switch (item.Name)
            {
                case "EnableDisplayAutoScroll":
                    EnumDataItem enableDisplayAutoScroll = item as EnumDataItem;
                    IControl displayRate = this._DeviceWidget.GetControl("DisplayAutoScrollRate");
                    if (null == displayRate)
                    {
                        // Logged with the same message as the device handler, so the log does not
                        // show which handler found the control missing.
                        _Log.Error("DisplayConfigurationMediator :: Error to Enable/Disable DisplayAutoScrollRate control ");
                        break;
                    }

                    if (Convert.ToBoolean(enableDisplayAutoScroll.CurrentEnumDataValue.Value))
                    {
                        this._DeviceWidget.EnableControl(displayRate);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(displayRate);
                    }
                    break;
                case "EnableDisplayOfflinePassword":
                    // As in the device handler, the password control is enabled only while the
                    // switch converts to true.
                    EnumDataItem enableOfflinePassword = item as EnumDataItem;
                    IControl offlinePassword = this._DeviceWidget.GetControl("DisplayOfflinePassword");
                    if (null == offlinePassword)
                    {
                        _Log.Error("DisplayConfigurationMediator :: Error to Enable/Disable DisplayOfflinePassword control ");
                        break;
                    }

                    if (Convert.ToBoolean(enableOfflinePassword.CurrentEnumDataValue.Value))
                    {
                        this._DeviceWidget.EnableControl(offlinePassword);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(offlinePassword);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
