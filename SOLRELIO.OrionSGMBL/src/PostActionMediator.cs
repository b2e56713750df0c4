/*
 * Holds helpers that update a device page after density or output fault codes change. One helper
 * refreshes either the density cutoff and offset or the mA fault setting of the matching output,
 * depending on which code item changed. Another applies the selected density unit to two text
 * controls and then refreshes the whole widget synchronously. A third brings a DTM popup window to
 * the foreground through its window handle.
 */
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    class PostActionMediator : WidgetMediatorBase
    {
        #region Fields
        IWidgetController Controller;
        #endregion Fields

        #region Constructors
        public PostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
        }
        #endregion Constructors

        #region Methods
        private void SetForegroundWindow(Window window)
        {
            if (window != null)
            {
                // Any window that is not a DTMPopupWindow is ignored. Only the popup type supplies
                // the handle used to bring it forward.
                DTMPopupWindow dtmPopupWindow = window as DTMPopupWindow;
                if (dtmPopupWindow != null)
                    DTMPopupWindow.SetForegroundWindow(DTMPopupWindow.GetWindowHandle(dtmPopupWindow));
            }
        }

        /// <summary>
        /// update Related Items.
        /// </summary>
        /// <param name="eventArgs">DataItemEventArgs</param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                return;
            }
            // The three checks are independent, but each compares a different name, so at most one
            // refresh runs per change.
            if (eventArgs.Item.Name == "DensityUnitCode")
            {
                ItemCollection fetchallDensityVariables = new ItemCollection();
                // Both density items are refreshed together in one async call.
                fetchallDensityVariables.Add(new Item("SNS_LowDensityCutoff"));
                fetchallDensityVariables.Add(new Item("DEN_DensityOffset"));
                _DeviceWidget.RefreshAsync(fetchallDensityVariables);
            }
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                ItemCollection fetchallupdateMAValue = new ItemCollection();
                fetchallupdateMAValue.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(fetchallupdateMAValue);
            }
            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                ItemCollection fetchallupdateMAValue = new ItemCollection();
                fetchallupdateMAValue.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(fetchallupdateMAValue);
            }
        }
        #endregion Methods

        #region Properties
        #endregion Properties

        #region Private Methods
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

            if ((eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "DensityUnitCode"))
            {
                // The density unit item is treated as an enum. The name of its current entry is
                // looked up as a variable definition, whose Unit supplies the text.
                EnumDataItem TempUnitCode = eventArgs.Item as EnumDataItem;
                if (TempUnitCode.CurrentEnumDataValue != null)
                {
                    VariableDefinition selectedUnit = base.Device.GetVariableDefinition(TempUnitCode.CurrentEnumDataValue.Name);
                    if (selectedUnit != null)
                    {
                        SetUnitDataItemForItem("SNS_LowDensityCutoff", selectedUnit.Unit);
                        SetUnitDataItemForItem("DEN_DensityOffset", selectedUnit.Unit);
                        // The whole widget is refreshed synchronously, and only after both units
                        // have been set.
                        this._DeviceWidget.RefreshSync();
                    }
                    else
                    {
                        // A missing definition is logged, and both controls keep their previous
                        // unit.
                        _Log.Error("PostActionMediator :: UpdateUnits : VariableDefinition is NULL. Returning NULL");
                        return;
                    }
                }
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
            // Only TextControl instances take a unit. Controls of other types, and missing
            // controls, are skipped.
            IControl control = this._DeviceWidget.GetControl(itemName);

            //Set the DataItem unit as that of Engineering Unit Code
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
                        // An empty unit is logged at debug level and then cleared by passing an
                        // empty string.
                        _Log.Debug("PostActionMediator :: SetUnitDataItemForItem : " + textControl.Name + " unit is empty");
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }
        #endregion Private Methods
    }
}
