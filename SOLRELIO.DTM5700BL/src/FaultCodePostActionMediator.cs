/*
 * Holds private helpers around the three current-output fault codes. One enables or disables each
 * output's fault-setting control from its code, and another asks the widget to reload the setting
 * item that belongs to a changed fault code. A third brings the controller's parent window to the
 * foreground, and a fourth enables the method page button depending on the widget's hot items. The
 * constructor keeps the controller in Controller for the window helper; every other helper works
 * through _DeviceWidget.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM5700BL
{
    class FaultCodePostActionMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region Private Members

        /// <summary>
        /// Kept from the constructor because FocusWindow needs the controller's ParentWindow.
        /// </summary>
        private IWidgetController Controller;

        #endregion Private Members

        #region Constructor

        public FaultCodePostActionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Returns silently, without logging, on a null item, name, widget or device; item names
        /// other than the three fault codes are ignored.
        /// </summary>
        private void HandleFaultAction(EnumDataItem item)
        {
            if (item == null || item.Name == null)
                return;

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    IControl primarySetting = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                    if (primarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        // A value outside the Int16 range makes Convert.ToInt16 throw
                        // OverflowException.
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, primarySetting);
                    }
                    break;
                case "SecondaryOutputFaultCode":
                    IControl secondarySetting = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                    if (secondarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, secondarySetting);
                    }
                    break;
                case "TertiaryMAOFaultIndication":
                    IControl TertiarySetting = _DeviceWidget.GetControl("TertiaryMAOFaultSetting");
                    if (TertiarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, TertiarySetting);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This table has no case for 239, so in this class that code leaves the control's state as
        /// it was.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            // Example: code 1 enables the setting control and 251 disables it, while 239 or 2
            // leave it unchanged.
            switch (eventType)
            {
                case 0: //Primary Analog Output
                case 1: //Alternate Analog Output
                    _DeviceWidget.EnableControl(control);
                    break;
                case 240://Addr. II Alternate Analog Output
                case 251://Lube Oil Pressure Override
                    _DeviceWidget.DisableControl(control);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each fault-code name has one matching setting item; the three name tests are
        /// independent, but because the names differ, at most one refresh is queued per call.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // Both _DeviceWidget.Device and the base Device are required; if either is null,
            // nothing is refreshed.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;

             if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                // A new single-item collection is built for each call and handed to RefreshAsync
                // for that one setting item.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(items);
            }
            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                ItemCollection items = new ItemCollection();
                items.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(items);
            }
            if (eventArgs.Item.Name == "TertiaryMAOFaultIndication")
            {
                ItemCollection items = new ItemCollection();
                items.Add(new Item("TertiaryMAOFaultSetting"));
                _DeviceWidget.RefreshAsync(items);
            }
        }

        private void FocusWindow()
        {
            // With no parent window nothing happens; otherwise the window's native handle is
            // fetched and brought to the foreground.
            if (Controller.ParentWindow != null)
            {
                IntPtr popupWindowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(popupWindowHandle);
            }
        }

        private void SetMethodButtonState(string controlName)
        {
            // unit stays empty when the item is missing or its variable definition or unit is
            // null, which sends the method to the final else branch.
            string unit = string.Empty;
            EnumDataItem enumDataItem = _DeviceWidget.GetItem(controlName) as EnumDataItem;
            if (enumDataItem != null)
            {
                // The unit comes from the variable definition named by the current enum entry, not
                // from the item itself.
                VariableDefinition def = _DeviceWidget.Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
                if (def != null && def.Unit != null)
                {
                    unit = def.Unit.ToString();
                }
            }
            ItemValueCollection coll = _DeviceWidget.GetHotItems();
            // Example: with unit "kg" and hot items holding neither the control name nor "kg", the
            // button is enabled, and if either is present, the button state is left as it was.
            // With no hot items or no unit, the button is enabled without any further test.
            if (coll != null && !string.IsNullOrEmpty(unit))
            {
                if (!coll.Contains(controlName) && !coll.Contains(unit))
                    (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Enabled);
            }
            else
                (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Enabled);
        }

        #endregion Private Methods
    }
}
