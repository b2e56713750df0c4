/*
 * Enables or disables the fault setting control that belongs to the primary or secondary output
 * fault code. HandleFaultAction maps PrimaryOutputFaultCode to the PrimaryMaOutputFaultSetting
 * control and SecondaryOutputFaultCode to the SecondaryMaOutputFaultSetting control. It reads the
 * item's current enum value and passes it to EnableDisableControl. UpdateRelatedItems asks the
 * widget to refresh the matching setting item after a fault code change, and FocusWindow brings
 * the parent window to the foreground.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTMOrion
{
    internal class FaultCodePostActionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Holds the same controller that is given to the base constructor; FocusWindow uses it to
        /// find the parent window.
        /// </summary>
        IWidgetController Controller;
        public FaultCodePostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }

        #region Private Method

        private void HandleFaultAction(EnumDataItem item)
        {

            // A null item, name, widget or device ends handling without a log entry; only a
            // missing control is logged.
            if (item == null || item.Name == null)
                return;

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    IControl primaryControl = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                    if (primaryControl == null)
                    {
                        _Log.Error("FaultActionMediator :: HandleFaultAction : PrimaryMaOutputFaultSetting control is NULL. return NULL");
                        return;
                    }
                    EnumDataItem primaryEnumItem = item as EnumDataItem;
                    // The enum value is converted to a number, so 251 leads to disabling the
                    // control; a value outside the Int16 range makes Convert.ToInt16 throw
                    // OverflowException.
                    int primaryEventType = Convert.ToInt16(primaryEnumItem.CurrentEnumDataValue.Value);
                    EnableDisableControl(primaryEventType, primaryControl);
                    break;
                case "SecondaryOutputFaultCode":
                    IControl secondaryControl = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                    if (secondaryControl == null)
                    {
                        _Log.Error("FaultActionMediator :: HandleFaultAction : SecondaryMaOutputFaultSetting control is NULL. return NULL");
                        return;
                    }
                    EnumDataItem secondaryEnumItem = item as EnumDataItem;
                    int secondaryEventType = Convert.ToInt16(secondaryEnumItem.CurrentEnumDataValue.Value);
                    EnableDisableControl(secondaryEventType, secondaryControl);
                    break;
            }
        }

        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
                // Values 240 and 251 disable the control and 0 and 1 enable it; any other value
                // leaves the control as it is.
                switch (eventType)
                {
                    case 240:
                    case 251:
                        _DeviceWidget.DisableControl(control);
                        break;
                    case 0:
                    case 1:
                        _DeviceWidget.EnableControl(control);
                        break;
                }
        }

        /// <summary>
        /// Only PrimaryOutputFaultCode and SecondaryOutputFaultCode trigger a refresh, each of its
        /// own setting item, and any other item name is ignored.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;
            
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                ItemCollection relatedItems = new ItemCollection();
                relatedItems.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(relatedItems, 0);
            }


            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                ItemCollection relatedItems = new ItemCollection();
                relatedItems.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(relatedItems, 0);
            }

        }

        private void FocusWindow()
        {
            // Without a parent window nothing is brought forward.
            if (Controller.ParentWindow != null)
            {
                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hwnd);
            }
        }
        #endregion  
    
    }
}
