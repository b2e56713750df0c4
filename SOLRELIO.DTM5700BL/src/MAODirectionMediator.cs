using System;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
  /// <summary>
  /// Shows or hides the primary, secondary or tertiary output's direction control (in the shared
  /// MAODirectionGroup) from that output's variable code.
  /// </summary>
  class MAODirectionMediator:WidgetMediatorBase, IWidgetMediator
  {
      #region Constructor

        public MAODirectionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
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
                HandleDirection(item as EnumDataItem);
        }

        public override void UserValueChanged(System.Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Null items are handled and logged inside HandleDirection.
            HandleDirection(item as EnumDataItem);
        }
        #endregion Mediator Methods


        #region Private Methods

        /// <summary>
        /// Looks up the per-output direction control that the code shows or hides.
        /// </summary>
        private void HandleDirection(EnumDataItem item)
        {
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediator :: HandleDirection : Verification value  is NULL");
                return;
            }

            switch (item.Name)
            {
                // A hide code hides only that output's direction control, so the other outputs
                // keep theirs.
                case "PrimaryMAOVariableCode":
                    IControl primary = _DeviceWidget.GetControl("PrimaryMAODirection");
                    EnumDataItem primaryControl = item;
                    if (primaryControl == null || primaryControl.CurrentEnumDataValue == null || primaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int primaryEnumType = Convert.ToInt16(primaryControl.CurrentEnumDataValue.Value) ;
                    EnableDisableControl(primaryEnumType, primary);
                    break;
                case "SecondaryVariableCodeHART":
                    IControl secondary = _DeviceWidget.GetControl("SecondaryMAODirection");
                    EnumDataItem secondaryControl = item;
                    if (secondaryControl == null || secondaryControl.CurrentEnumDataValue == null || secondaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int secondaryEnumType = Convert.ToInt16(secondaryControl.CurrentEnumDataValue.Value);
                    EnableDisableControl(secondaryEnumType, secondary);
                    break;
                case "TertiaryMAOSource":
                    IControl Tertiary = _DeviceWidget.GetControl("TertiaryMAODirection");
                    EnumDataItem TertiaryControl = item;
                    if (TertiaryControl == null || TertiaryControl.CurrentEnumDataValue == null || TertiaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int TertiaryEnumType = Convert.ToInt16(TertiaryControl.CurrentEnumDataValue.Value);
                    EnableDisableControl(TertiaryEnumType, Tertiary);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The code lists match FlowCutoffMediator, so direction and cutoff visibility change
        /// together for each code.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // control is not checked here; the widget skips a null control.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediator :: EnableDisableControl : Verification value  is NULL");
                return;
            }

            switch (eventType)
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
                    // The group is shown with the control, as a hidden group would hide it.
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                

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
                case 228:	    // Instantaneous_Corrected_Volume 
                    _DeviceWidget.HideControl(control);
                    break;
                // These codes leave the control as it is, so its visibility depends on the previous
                // code.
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
