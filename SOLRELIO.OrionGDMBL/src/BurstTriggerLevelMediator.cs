/*
 * Asks the user to confirm a change to PrimaryMAOVariableCode and writes it, then updates the
 * three burst trigger value items that depend on it. When the user changes that item, a Yes/No
 * dialog is shown. Yes sends an asynchronous write of that item alone. Only when the write
 * callback reports a good status and lists the item is its hot flag cleared, the trigger value
 * units set and the trigger values refreshed. No puts the item back to its device value and clears
 * the hot flag, so nothing is written. The unit shown comes from the variable definition named by
 * the item's current enum entry.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionGDMBL
{
    internal class BurstTriggerLevelMediator : WidgetMediatorBase, IWidgetMediator
    {
        public BurstTriggerLevelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            
            // Only this item gets the confirm-and-write handling; any other user change goes to
            // the base class only.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // The second button is the default, so an accidental Enter does not confirm the
                // write.
                SOLRELIOMessageBoxResults result = _DeviceWidget.Device.ShowUserDialog("res_ParameterWriteConfirmation", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button2, false);
                // Brings the parent window back to the foreground once the modal dialog has
                // closed.
                if (_DeviceWidget.ParentWindow != null)
                {
                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(hWnd);
                }
                if (result == SOLRELIOMessageBoxResults.Yes)
                {
                    ItemValueCollection dataToWrite = new ItemValueCollection();
                    // Item.Value holds the value the user just entered, and it is the only item in
                    // this write.
                    dataToWrite.Add(new ItemValue(eventArgs.Item.Name, eventArgs.Item.Value));
                    this.Device.WriteAsync(new OperationContext() { Priority = 1}, dataToWrite,(writeCallback) =>
                        {
                            // The callback runs later, so the widget is checked again before it is
                            // used.
                            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                                return;

                            // A failed write, or a result that does not list the item, leaves the
                            // item hot and the units and trigger values unchanged.
                            if (writeCallback != null && StatusCode.IsGood(writeCallback.Status.Code) && writeCallback.ResultCollection != null &&
                            writeCallback.ResultCollection.Contains("PrimaryMAOVariableCode"))
                            {
                                this._Log.Debug("BurstTriggerLevelMediator :: PrimaryMAOVariableCode. Write is successful");
                                this._DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
                                this.UpdateUnits(eventArgs);
                                this.UpdateRelatedItems(eventArgs);
                            }
                        }
                    );
                    
                }
                else
                {
                    DataItem eventDataItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode") as DataItem;
                    if (eventDataItem != null)
                    {
                        // Setting the value back to DeviceValue discards the user's entry, so the
                        // page again shows what the device holds.
                        eventDataItem.SetValue(eventDataItem.DeviceValue);
                    }
                    this._DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
                }

            }
        }

        /// <summary>
        /// Asks the device again for the three trigger value items, because they depend on the
        /// variable just written.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                ItemCollection collection = new ItemCollection();
                collection.Add(new Item("BurstMessageTriggerValueIndex0"));
                collection.Add(new Item("BurstMessageTriggerValueIndex1"));
                collection.Add(new Item("BurstMessageTriggerValueIndex2"));

                this._DeviceWidget.RefreshAsync(collection, 0);
            }
        }

        /// <summary>
        /// Sets each trigger value control's unit from the definition of the variable picked in the
        /// enum. If the enum has no current entry or no definition is found, the units stay as they
        /// are.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                EnumDataItem enumItem = eventArgs.Item as EnumDataItem;
                if (enumItem.CurrentEnumDataValue != null)
                {
                    VariableDefinition varDef = base.Device.GetVariableDefinition(enumItem.CurrentEnumDataValue.Name);
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex0", varDef.Unit);
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex1", varDef.Unit);
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex2", varDef.Unit);                       
                    }
                }
            }
        }

        /// <summary>
        /// Controls that are not TextControl are skipped. A null or empty unit clears the unit text
        /// to "" and logs an info line, so a stale unit is not left on screen.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName,string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            IControl control = _DeviceWidget.GetControl(itemName);
            if (control is TextControl)
            {
                TextControl ctrl = control as TextControl;
                if (ctrl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                        ctrl.SetUnitDataItem(unit);
                    else
                    {
                        _Log.Info("BurstTriggerLevelMediator :: SetUnitDataItemForItem :" + ctrl.Name + " unit is empty ");
                        ctrl.SetUnitDataItem("");
                    }
                }
            }
        }
    }
}
