/*
 * Guards changes to the primary variable code with a Yes/No confirmation before anything is
 * written to the device. A user change goes to the base handler, then opens the dialog; after the
 * dialog closes, the parent window is brought back to the foreground. On Yes, an asynchronous
 * write is sent. Only when its callback reports good status and lists the item does the code clear
 * the hot item, set the units of the three burst trigger value controls and request a refresh of
 * those values. On No, the item is reset to its device value and the hot item is cleared without a
 * write.
 */
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System.Windows.Threading;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    /* Asks for confirmation before writing PrimaryMAOVariableCode.
       Yes: the value is written, the hot item is cleared and the trigger values and units are updated.
       No: the device value is restored and the hot item is cleared without writing.
    */
    class BurstTriggerLevelMediator : WidgetMediatorBase
    {

        public BurstTriggerLevelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
         
        }

        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            DataItem selectedItem = eventArgs.Item as DataItem;
            if (eventArgs != null && eventArgs.Item != null)
            {
                if(eventArgs.Item.Name == "PrimaryMAOVariableCode")
                {
                     // The dialog is modal and returns the user's choice. The second button is
                     // passed as the default.
                     SOLRELIOMessageBoxResults msgResult = _DeviceWidget.Device.ShowUserDialog("res_ParameterWriteConfirmation", "res_ApplicationTitle",
                        SOLRELIOMessageBoxButtons.YesNo,
                        MessageBoxImage.Exclamation,
                        SOLRELIOMessageBoxDefaultButton.Button2,
                        false);
                     // Uses the native handle of the widget's parent window to bring it back to
                     // the foreground after the dialog. This is skipped when the widget has no
                     // parent window.
                     if (_DeviceWidget.ParentWindow != null)
                     {
                         IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                         DTMPopupWindow.SetForegroundWindow(windowHandle);
                     }
                    //******************If Yes********************
                     if (msgResult == SOLRELIOMessageBoxResults.Yes)
                     {
                         // Writes only the changed item with its current value, at priority 1.
                         ItemValueCollection itemValues = new ItemValueCollection();
                         itemValues.Add(new ItemValue(eventArgs.Item.Name, eventArgs.Item.Value));
                         base.Device.WriteAsync(new OperationContext { Priority = 1 }, itemValues, delegate(WriteResponse writeCallback)
                         {
                             // The callback runs later, after the write completes, so the widget
                             // and device are checked again before they are used.
                             if (_DeviceWidget == null || _DeviceWidget.Device == null)
                             {
                                 return;
                             }

                             // All four conditions must hold. A failed write, or one whose results
                             // lack the item, leaves the hot item marked and the trigger units and
                             // values untouched.
                             if (writeCallback != null &&
                                 StatusCode.IsGood(writeCallback.Status.Code) &&
                                 writeCallback.ResultCollection != null &&
                                 writeCallback.ResultCollection.Contains("PrimaryMAOVariableCode"))
                             {
                                 _Log.Debug("BurstTriggerLevelMediator :: PrimaryMAOVariableCode. Write is successful");
                                 _DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
                                 UpdateUnits(eventArgs);
                                 UpdateRelatedItems(eventArgs);
                             }
                         });
                     }
                         //*******************if No*********************
                     else
                     {
                         // Puts the item's device value back into it, which discards the user's
                         // choice in the control. If the item cannot be found, only the hot item
                         // is cleared.
                         DataItem updateItem = _DeviceWidget.GetItem("PrimaryMAOVariableCode");
                         if (updateItem != null)
                         {
                             updateItem.SetValue(updateItem.DeviceValue);
                         }
                         _DeviceWidget.ClearHotItem("PrimaryMAOVariableCode");
                     }
                    
                }
            }
        }

        /// <summary>
        /// Asks the widget to read the three trigger value items again, for indices 0 to 2. It does
        /// this only for the primary variable code item.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                ItemCollection items = new ItemCollection();                 
                items.Add(new Item("BurstMessageTriggerValueIndex0"));
                items.Add(new Item("BurstMessageTriggerValueIndex1"));
                items.Add(new Item("BurstMessageTriggerValueIndex2"));
                _DeviceWidget.RefreshAsync(items, 0);
            }

        }

        /// <summary>
        /// Takes the name of the currently selected enumeration entry, looks up the device variable
        /// definition with that name and applies its unit to the three trigger value controls. If
        /// no entry is selected or no definition is found, the units stay as they were.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs != null && eventArgs.Item != null )
            {
                if(eventArgs.Item.Name == "PrimaryMAOVariableCode")
                {
                    EnumDataItem eventArgument = eventArgs.Item as EnumDataItem;
                    if (eventArgument.CurrentEnumDataValue != null)
                    {
                        VariableDefinition variableDefinition = base.Device.GetVariableDefinition(eventArgument.CurrentEnumDataValue.Name);
                        if (variableDefinition != null)
                        {
                            SetUnitDataItemForItem("BurstMessageTriggerValueIndex0", variableDefinition.Unit);
                            SetUnitDataItemForItem("BurstMessageTriggerValueIndex1", variableDefinition.Unit);
                            SetUnitDataItemForItem("BurstMessageTriggerValueIndex2", variableDefinition.Unit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the unit only when the named control is a TextControl; other or missing controls
        /// are ignored. A null or empty unit is logged and replaced by an empty string, so any
        /// earlier unit text is cleared.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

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
                        _Log.Info("BurstTriggerLevelMediator :: SetUnitDataItemForItem :" + textControl.Name + " unit is empty ");
                        textControl.SetUnitDataItem("");
                    }
                }
            }

        }



    }
}
