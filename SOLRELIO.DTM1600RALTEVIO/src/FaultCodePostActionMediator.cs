/*
 * Reacts to the secondary output fault code by enabling or disabling the
 * SecondaryMaOutputFaultSetting control. It can also ask the widget to re-read that setting and
 * bring the parent window to the front. HandleFaultAction picks the control by item name and
 * passes the enum value, converted to an integer, to EnableDisableControl, while
 * UpdateRelatedItems and FocusWindow work on their own. Unlike FaultActionMediator, every guard
 * here returns without logging.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System.Windows;


namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Class to Handle post actions for fault codes.
    /// </summary>
    class FaultCodePostActionMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Kept from the constructor argument so that FocusWindow can reach the controller's
        /// ParentWindow. The base class receives the same instance.
        /// </summary>
        IWidgetController Controller;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public FaultCodePostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
                : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }
        #endregion

        #region FaultCode methods

        /// <summary>
        /// Handle the item and enable/disable the controls
        /// </summary>
        /// <param name="item"></param>
        private void HandleFaultAction(EnumDataItem item)
        {
            if (item == null || item.Name == null)
            {
                return;
            }
            // Device must be present as well, so a widget without a device leaves controls
            // unchanged.
            if (_DeviceWidget == null || _DeviceWidget.Device == null )
            {
                return;
            }
            // Only SecondaryOutputFaultCode is handled here, and any other name does nothing.
            switch (item.Name)
            {
              
                case "SecondaryOutputFaultCode":
                    {
                        IControl secondaryMAOutputFaultSettingctl = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        if (secondaryMAOutputFaultSettingctl != null)
                        {
                            EnumDataItem secondaryMAOutputFaultSettingItem = item;
                            if (secondaryMAOutputFaultSettingItem != null && secondaryMAOutputFaultSettingItem.CurrentEnumDataValue != null && secondaryMAOutputFaultSettingItem.CurrentEnumDataValue.Value != null)
                            {
                                // The value goes through Convert.ToInt16, so it must fit a 16-bit
                                // integer.
                                int secondaryMAOutputFaultSettingInt = System.Convert.ToInt16(secondaryMAOutputFaultSettingItem.CurrentEnumDataValue.Value);
                                EnableDisableControl(secondaryMAOutputFaultSettingInt, secondaryMAOutputFaultSettingctl);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to enable/disable controls
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="control"></param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null )
            {
                return;
            }
            // The mapping is: 0, 1 or 240 enables, 251 disables, and other values leave the
            // control unchanged. For example, a value of 251 disables the setting and a later 240
            // enables it again.
            switch (eventType)
            
            {
                // Enable control
                case 240:
                    _DeviceWidget.EnableControl(control);
                    break;

                //Disable control
                case 251:
                    _DeviceWidget.DisableControl(control);
                    break;

              default:
                    // Valid value enable the control
                    if (eventType == 0 || eventType == 1)
                    {
                        _DeviceWidget.EnableControl(control);
                    }
                    break;
            }
        }
        

        /// <summary>
        /// Update related items
        /// </summary>
        /// <param name="eventArgs"></param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // Both the widget's device and the inherited Device must exist before a refresh is
            // requested.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                return;
            }
            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                // A fresh single-item collection is built so that only
                // SecondaryMaOutputFaultSetting is re-read when the fault code changes.
                ItemCollection secondaryMAOutputFaultSettingItem = new ItemCollection();
                secondaryMAOutputFaultSettingItem.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(secondaryMAOutputFaultSettingItem, 0);
            }
        }

        /// <summary>
        /// Focus on the widow
        /// </summary>
        private void FocusWindow()
        {
            // Without a parent window nothing happens. Otherwise the window's handle is looked up
            // and handed to DTMPopupWindow to bring that window to the foreground.
            if (Controller.ParentWindow != null)
            {
                IntPtr hndl = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hndl);
            }
        }

        #endregion
    }
}
