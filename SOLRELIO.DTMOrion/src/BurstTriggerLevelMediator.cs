/*
 * Confirms and writes a change to PrimaryMAOVariableCode on the burst trigger level widget, then
 * carries the change over to the three BurstMessageTriggerValueIndex items. UserValueChanged asks
 * the user in a Yes/No dialog. On Yes it writes only that one item asynchronously, and the write
 * callback then clears the hot item, copies the unit of the newly selected variable onto each
 * trigger level's text control, and asks the widget to re-read the three trigger values. On any
 * other answer the edit is rolled back to the device value. Every method first rechecks
 * _DeviceWidget and its Device.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.UI;
namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Custom Mediator for the Burst Trigger Level Widget 
    /// </summary>
    class BurstTriggerLevelMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the Burst Trigger Level Widget class.
        /// </summary>
        /// <param name="name">The name of the widget instance.</param>
        /// <param name="dataConfiguration">A reference to the data configuration.</param>
        /// <param name="widgetDefinition">A reference to the widget definition.</param>
        /// <param name="logger">A reference to the logger.</param>
        public BurstTriggerLevelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }
        #endregion Constructor

        #region Function

        /// <summary>
        /// Handles every user edit on the widget. The base handling always runs first, and only
        /// edits to PrimaryMAOVariableCode get the confirm-and-write handling below; all other
        /// edits end after the base call.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            DataItem dItem = eventArgs.Item;
            if (dItem != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // The dialog's default is the second button. Its result decides between writing
                // the new value and rolling it back below.
                SOLRELIOMessageBoxResults res = _DeviceWidget.Device.ShowUserDialog("res_ParameterWriteConfirmation", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button2, false);
                // After the modal dialog, focus is handed back to the widget's parent window
                // through its native handle. This step is skipped when there is no parent window.
                if (_DeviceWidget.ParentWindow != null)
                {
                    IntPtr wnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(wnd);
                }
                if (res == SOLRELIOMessageBoxResults.Yes)
                {
                    // Only the changed item is written, with the value the user entered. Other hot
                    // items on the widget are not included.
                    ItemValueCollection dataToWrite = new ItemValueCollection();
                    dataToWrite.Add(new ItemValue(eventArgs.Item.Name, eventArgs.Item.Value));
                    // The write runs asynchronously with priority 1. The method returns at once,
                    // and the follow-up work happens in the callback.
                    base.Device.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, dataToWrite, new DeviceWriteCallback((writeCallback) =>
                        {
                            // The widget may be gone by the time the device answers, so the
                            // callback rechecks it before touching any item or control.
                            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                            {
                                return;
                            }
                            // Follow-up runs only when the status is good and the result contains
                            // PrimaryMAOVariableCode. On any other outcome the hot item stays set
                            // and the units are left unchanged.
                            if (writeCallback != null && StatusCode.IsGood((StatusCode)writeCallback.Status.Code) && writeCallback.ResultCollection != null)
                            {
                                if (writeCallback.ResultCollection.Contains("PrimaryMAOVariableCode"))
                                {
                                    _Log.Debug("BurstTriggerLevelMediator :: PrimaryMAOVariableCode. Write is successful");
                                    _DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
                                    // eventArgs still refers to the edited item, so the units come
                                    // from the newly selected variable. The three trigger values
                                    // are re-read after that.
                                    UpdateUnits(eventArgs);
                                    UpdateRelatedItems(eventArgs);
                                }
                            }
                        }));
                    // Returning here keeps the rollback below from running on the Yes path.
                    return;
                }
                // For any answer other than Yes, the item is set back to its DeviceValue so the
                // widget shows what the device holds. Its hot flag is then cleared.
                DataItem primaryItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
                if (primaryItem != null)
                {
                    primaryItem.SetValue(primaryItem.DeviceValue);
                }
                _DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
            }
        }


        /// <summary>
        /// Requests a fresh read of the three trigger level items from the device. The item names
        /// are fixed here and again in UpdateUnits, so a change to the set of trigger levels must
        /// be made in both places.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                ItemCollection burstTriggerLevels = new ItemCollection(); // List of items whose unit needs to be updated
                burstTriggerLevels.Add(new Item("BurstMessageTriggerValueIndex0"));
                burstTriggerLevels.Add(new Item("BurstMessageTriggerValueIndex1"));
                burstTriggerLevels.Add(new Item("BurstMessageTriggerValueIndex2"));
                // The refresh is asynchronous; nothing here waits for it or checks its result.
                _DeviceWidget.RefreshAsync(burstTriggerLevels, 0);
            }
        }

        // Function to update the unit of each burst trigger level
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // PrimaryMAOVariableCode is expected to be bound as an EnumDataItem. The Name of
                // its selected enum entry is then used as a device variable name.
                EnumDataItem currItem = eventArgs.Item as EnumDataItem;
                if (currItem.CurrentEnumDataValue != null)
                {
                    // The selected entry's variable definition supplies one Unit, and that unit is
                    // applied to all three trigger levels. If no definition is found, the units
                    // are left as they were.
                    VariableDefinition variableDef = base.Device.GetVariableDefinition(currItem.CurrentEnumDataValue.Name);
                    if (variableDef != null)
                    {
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex0", variableDef.Unit);
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex1", variableDef.Unit);
                        SetUnitDataItemForItem("BurstMessageTriggerValueIndex2", variableDef.Unit);
                    }
                }
            }
        }

        // Function to set the unit
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // Only a TextControl carries a unit. A missing control or any other control type is
            // skipped without a log entry.
            SOLRELIO.UI.IControl control = _DeviceWidget.GetControl(itemName);
            if (control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    // A null or empty unit is logged and written as an empty string. This clears
                    // any unit shown before instead of keeping it.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Info("BurstTriggerLevelMediator :: SetUnitDataItemForItem :" + textControl.Name + " unit is empty ");
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }
        #endregion Function
    }
}
