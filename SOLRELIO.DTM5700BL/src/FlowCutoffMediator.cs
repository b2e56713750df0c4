/*
 * Shows or hides the flow cutoff control of the primary, secondary or tertiary current output when
 * that output's variable-code item changes from the device or the user. Both handlers feed
 * HandleFlowCutoff, which picks the control by item name, converts the enum value to an integer
 * and calls EnableDisableControl. The code table has its own show list, hide list and list of
 * codes it ignores. So one code can set this control and the damping control differently: code 1
 * shows the added damping control in DampingMediator but hides the flow cutoff control.
 */
using System;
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
    class FlowCutoffMediator:WidgetMediatorBase, IWidgetMediator
    {
        #region Constructor

        public FlowCutoffMediator(string name, SOLRELIO.UI.IWidgetController Controller, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructor

        #region Mediator Methods

        public override void DeviceValueChanged(System.Object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
                HandleFlowCutoff(item as EnumDataItem);
        }

        public override void UserValueChanged(System.Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Only the device path filters a null item; on this path a null or non-enum item
            // reaches HandleFlowCutoff, which logs an error and returns.
            HandleFlowCutoff(item as EnumDataItem);
        }
        #endregion Mediator Methods


        #region Private Methods

        private void HandleFlowCutoff(EnumDataItem item)
        {
            // Any null in this chain writes one error line and leaves the control untouched.
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FlowCutoffMediator :: HandleFlowCutoff : Verification value  is NULL");
                return;
            }

            // Items other than the three variable-code items fall to default and are ignored.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":
                    IControl primary = _DeviceWidget.GetControl("FlowCutoffForPrimaryMaOutput");
                    EnumDataItem primaryControl = item as EnumDataItem;
                    // An unset current value ends the call without a change, so the control keeps
                    // its last visibility.
                    if (primaryControl == null || primaryControl.CurrentEnumDataValue == null || primaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    // Convert.ToInt16 narrows the value; outside the Int16 range it throws
                    // OverflowException.
                    int primaryEnumType = Convert.ToInt16(primaryControl.CurrentEnumDataValue.Value) ;
                    EnableDisableControl(primaryEnumType, primary);
                    break;
                case "SecondaryVariableCodeHART":
                    IControl secondary = _DeviceWidget.GetControl("FlowCutoffForSecondaryMaOutput");
                    EnumDataItem secondaryControl = item as EnumDataItem;
                    if (secondaryControl == null || secondaryControl.CurrentEnumDataValue == null || secondaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int secondaryEnumType = Convert.ToInt16(secondaryControl.CurrentEnumDataValue.Value);
                    EnableDisableControl(secondaryEnumType, secondary);
                    break;
                case "TertiaryMAOSource":
                    // The tertiary control is TertiaryMAOCutoff, driven by the TertiaryMAOSource
                    // item rather than a variable-code item.
                    IControl Tertiary = _DeviceWidget.GetControl("TertiaryMAOCutoff");
                    EnumDataItem TertiaryControl = item as EnumDataItem;
                    if (TertiaryControl == null || TertiaryControl.CurrentEnumDataValue == null || TertiaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int TertiaryEnumType = Convert.ToInt16(TertiaryControl.CurrentEnumDataValue.Value);
                    EnableDisableControl(TertiaryEnumType, Tertiary);
                    break;
                default:
                    break;
            }
        }

        private void EnableDisableControl(int enumType, IControl control)
        {
            // A control not found by name makes this call a no-op.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
                return;

            // Example: code 5 shows FlowCutoffForPrimaryMaOutput and a later 55 hides it. A later
            // 30 leaves it hidden, because 30 is in the ignored list.
            switch (enumType)
            {
                // No Custom Enum Type
                case 0:  // NONE 
                case 5:  // PV_PERCENT_RNG 
                case 16:  // TV 
                case 23:  // SV_PERCENT_RNG 
                case 26:  // TV_PERCENT_RNG 
                case 29:  // QV_PERCENT_RNG 
                case 62:  // LOOP_I_10MA 
                case 73:  // ABS_VALUE_IV_DP 
                case 75:  // ABS_VALUE_IV_AP 
                case 78:  // ABS_VALUE_IV_IP 
                case 81:  // ABS_VALUE_IV_ET 
                case 91:  // ABS_VALUE_IV_PRESS 
                    _DeviceWidget.ShowControl(control);
                    break;
                

                // These codes hide the cutoff control; several of them, such as 1, 3 and 15, show
                // the added damping control in DampingMediator.
                case 1:	      // PV 
                case 3:	      // LOOP_CURRENT 
                case 15:	      // SV 
                case 19:	      // VAR_CODE_NOT_USED 
                case 20:	      // SV_LOOP_CURRENT 
                case 21:	      // TV_LOOP_CURRENT 
                case 22:	      // QV_LOOP_CURRENT 
                case 32:	      // FLOW_PCNT_RNG 
                case 47:	      // CODE_254 
                case 53:	      // PRIMARY_LOOP_TEMPERATURE 
                case 55:	      // FREQUENCY 
                case 56:	      // SGU 
                case 74: 	      // ABS_VALUE_IV_DP 
                case 79: 	      // ABS_VALUE_IV_IP 
                case 205:	      // UNCORRECTED_VOLUME 
                case 207:	      // Density @ 60F 
                case 208:	      // USER_SPECIFIC 
                case 219:	      // Base_Volume 
                case 228:         // Instantaneous_Corrected_Volume 
                    _DeviceWidget.HideControl(control);
                    break;
                // These listed codes act like an unlisted one and do nothing, so the control keeps
                // the visibility set by the previous code; most of them hide the damping control
                // in DampingMediator.
                case 2:
                case 4:
                case 17:
                case 18:
                case 24:
                case 25:
                case 27:
                case 28:
                case 30:
                case 31:
                case 54:
                case 76:
                case 77:
                case 80:
                case 206:
                    break;
                default:
                    break;
            }
        }
        #endregion Private Methods  
    }
}
