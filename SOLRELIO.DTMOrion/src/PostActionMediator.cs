/*
 * Keeps dependent items on a device widget in step with the item that changed. A density unit
 * change refreshes the low-density cutoff and density offset and assigns them the unit of the
 * selected enum value. A primary or secondary output fault code change refreshes the matching mA
 * fault setting. Each helper returns early when the widget, its device or the mediator's device is
 * missing.
 */
namespace SOLRELIO.DTMOrion
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System.Windows;
    using System.Windows.Forms;

    internal class PostActionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The widget controller passed to the constructor, kept under its own name.
        /// </summary>
        private IWidgetController Controller;

        public PostActionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
        }

        /// <summary>
        /// Only a DTMPopupWindow is brought to the foreground. Any other window type, or null, is
        /// ignored.
        /// </summary>
        private void SetForegroundWindow(Window window)
        {
            if (window != null)
            {
                DTMPopupWindow dtmPopupParent = window as DTMPopupWindow;
                if (dtmPopupParent != null)
                {
                    DTMPopupWindow.SetForegroundWindow(DTMPopupWindow.GetWindowHandle(dtmPopupParent));
                }
            }
        }

        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;

            // The three item names are checked independently, and each match issues its own
            // asynchronous refresh.
            if (eventArgs.Item.Name == "DensityUnitCode")
            {
                //Update the special unit items
                ItemCollection items = new ItemCollection();
                items.Add(new Item("SNS_LowDensityCutoff"));
                items.Add(new Item("DEN_DensityOffset"));
                _DeviceWidget.RefreshAsync(items);
            }

            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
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
        }

        /// <summary>
        /// Rebinds the unit shown on the two density-related text controls to the unit defined for
        /// the newly selected density unit value.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "DensityUnitCode")
            {
                EnumDataItem currentItem = eventArgs.Item as EnumDataItem;
                // The item is assumed to be an EnumDataItem for this name.
                if (currentItem.CurrentEnumDataValue != null)
                {
                    VariableDefinition variableDef = Device.GetVariableDefinition(currentItem.CurrentEnumDataValue.Name);
                    if (variableDef != null)
                    {
                        SetUnitDataItemForItem("SNS_LowDensityCutoff", variableDef.Unit);
                        SetUnitDataItemForItem("DEN_DensityOffset", variableDef.Unit);
                        // A synchronous refresh follows the unit rebinding, so the controls show
                        // values in the new unit.
                        _DeviceWidget.RefreshSync();
                    }
                    else
                    {
                        _Log.Error("PostActionMediator :: UpdateUnits : VariableDefinition is NULL. Returning NULL");
                    }
                }
            }
        }

        /// <summary>
        /// Only text controls take a unit. Controls of any other type, or a missing control, are
        /// left unchanged.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;

            IControl control = _DeviceWidget.GetControl(itemName);
            if (control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Debug("PostActionMediator :: SetUnitDataItemForItem : " + textControl.Name + " unit is empty");
                        // An empty unit still clears the control's unit binding rather than
                        // leaving the old one in place.
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }
    }
}
