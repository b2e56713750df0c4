using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// PostActionMediator class
    /// </summary>
    class PostActionMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Holds the same controller that was passed to the base constructor.
        /// </summary>
        IWidgetController Controller;
        /// <summary>
        /// Initializes a new instance of the <see cref="PostActionMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="dataConfiguration">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public PostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition,logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }

        /// <summary>
        /// Updates all the relevant data items after the provided data item has changed.
        /// </summary>
        /// <param name="eventArgs">The data item event args of the data item that has been changed</param>
        private void UpdateRelatedItems(Client.DataItemEventArgs eventArgs)
        {
            // Nothing is refreshed unless the widget and both device references are present.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("PostActionMediator :: UpdateRelatedItems : Verification value is NULL");
                return;
            }
            // A density unit change re-reads the cutoff and offset, so their values are shown in
            // the new unit.
            if (eventArgs.Item.Name == "DensityUnitCode")
            {
                ItemCollection enumItemsToGet = new ItemCollection();
                enumItemsToGet.Add(new Item("SNS_LowDensityCutoff"));
                enumItemsToGet.Add(new Item("DEN_DensityOffset"));
                _DeviceWidget.RefreshAsync(enumItemsToGet);
            }

            //re-setting AO fault mA range based on current AO Filtering Algorithm selected
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                ItemCollection enumItemsToGet = new ItemCollection();
                enumItemsToGet.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(enumItemsToGet);
            }
            //re-setting AO fault mA range based on current AO Filtering Algorithm selected
            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                ItemCollection enumItemsToGet = new ItemCollection();
                enumItemsToGet.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(enumItemsToGet);
            }

        }

        /// <summary>
        /// Updates Units
        /// </summary>
        /// <param name="eventArgs">The data item event args</param>
        private void UpdateUnits(Client.DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("PostActionMediator :: UpdateUnits : Verification value is NULL");
                return;
            }
            if (eventArgs != null && eventArgs.Item != null)
            {
                if (eventArgs.Item.Name == "DensityUnitCode")
                {
                    // Assumes the density unit item is an enum item; any other item type makes
                    // enumItem null and the next line throws.
                    EnumDataItem enumItem = eventArgs.Item as EnumDataItem;
                    if (enumItem.CurrentEnumDataValue != null)
                    {
                        // The variable linked to the selected enum entry supplies the unit text
                        // for both density fields.
                        VariableDefinition varDefEnum = Device.GetVariableDefinition(enumItem.CurrentEnumDataValue.Name);
                        if (varDefEnum != null)
                        {
                            SetUnitDataItemForItem("SNS_LowDensityCutoff", varDefEnum.Unit);
                            SetUnitDataItemForItem("DEN_DensityOffset", varDefEnum.Unit);
                            // Redraws at once so the new units appear together with the changed
                            // selection.
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets unit data item for item.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="unit">The unit.</param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("PostActionMediator :: SetUnitDataItemForItem : Verification value is NULL");
                return;
            }
            IControl ctrl = _DeviceWidget.GetControl(itemName);
            // Units are set only on text controls; any other control type is skipped without
            // logging.
            if (ctrl is TextControl)
            {
                TextControl textCtrl = ctrl as TextControl;
                if (textCtrl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textCtrl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Info(String.Format("PostActionMediator :: SetUnitDataItemForItem : {0} unit is empty", itemName) ); 
                        textCtrl.SetUnitDataItem("");//default ""
                    }
                }
            }
        }
    }
}
