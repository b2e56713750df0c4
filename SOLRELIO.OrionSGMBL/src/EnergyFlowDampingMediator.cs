/*
 * Brings the added-damping control of the primary or secondary mA output into view in response to
 * the matching variable code. Device and user changes follow the same path: the base handler runs
 * first, then the item, cast to an enumeration, goes to HandleDamping. HandleDamping chooses the
 * control from the item name, converts the current enumeration value to a number and passes both
 * to EnableDisableControl. A missing control or value is logged as an error, and the control is
 * left as it was.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Shows the added-damping control for the primary or secondary mA output when its variable
    /// code changes.
    /// </summary>
    internal class EnergyFlowDampingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public EnergyFlowDampingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Kept so HandleDamping can log errors when a control or enumeration value is missing.
            _Log = logger;
        }

        /// <summary>
        /// Called for both device and user changes, so the control follows the value whichever side
        /// changed it.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
            {
                // Items that are not enumerations arrive here as null and are ignored.
                HandleDamping(item as EnumDataItem);
            }

        }

        /// <summary>
        /// Same path as DeviceValueChanged, applied to values the user edits.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
            {
                HandleDamping(item as EnumDataItem);
            }

        }

        private void HandleDamping(EnumDataItem item)
        {
            // Without a bound widget there is nothing to look up, so changes arriving before one
            // exists do nothing.
            if (item == null || item.Name == null || _DeviceWidget == null)
            {
                return;
            }

            IControl control;
            EnumDataItem enumData;
            int enumType;
            // Every other enumeration item reaches the default branch and is ignored, so only
            // these two codes ever touch the damping controls.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":
                    control = _DeviceWidget.GetControl("AddedDampingOnPrimaryMaOutput");
                    if (control == null)
                    {
                        _Log.Error("EnergyFlowDampingMediator :: Error to Enable/Disable AddedDampingOnPrimaryMaOutput control ");
                        return;
                    }
                    enumData = item;
                    // A code without a current value is logged, and the control is left unchanged.
                    if (enumData == null || enumData.CurrentEnumDataValue == null || enumData.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("EnergyFlowDampingMediator :: PrimaryMAOVariableCode : EnumDataItem is Null");
                        return;
                    }
                    // The enumeration value is converted to a 16-bit integer before the code
                    // comparison.
                    enumType = Convert.ToInt16(enumData.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                case "SecondaryVariableCodeHART":
                    control = _DeviceWidget.GetControl("AddedDampingOnSecondaryMaOutput");
                    if (control == null)
                    {
                        _Log.Error("EnergyFlowDampingMediator :: Error to Enable/Disable AddedDampingOnSecondaryMaOutput control ");
                        return;
                    }
                    enumData = item;
                    if (enumData == null || enumData.CurrentEnumDataValue == null || enumData.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("EnergyFlowDampingMediator :: SecondaryVariableCodeHART : EnumDataItem is Null");
                        return;
                    }
                    // For example, a secondary code of 186 leaves the control as it is, while a
                    // code of 3 shows it.
                    enumType = Convert.ToInt16(enumData.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Code 186 leaves the control as it is; every other code shows it.
        /// </summary>
        private void EnableDisableControl(int enumType, IControl control)
        {
            // Nothing here hides the control: if the code changes to 186 after another code showed
            // it, the control stays visible.
            switch (enumType)
            {

                case 186:
                    break;
                default:
                    // Runs on every change to a code other than 186, including a repeat of the
                    // same code.
                    _DeviceWidget.ShowControl(control);
                    break;
            }
        }
    }
}
