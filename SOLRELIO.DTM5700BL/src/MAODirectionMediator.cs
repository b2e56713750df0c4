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
  /// Shows or hides the shared MAODirectionGroup from the variable code of the primary, secondary
  /// or tertiary output.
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
        /// Looks up a per-output direction control, but the shown handling acts on one group for
        /// all three outputs.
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
                // The last output to report a code decides the visibility of the whole group,
                // whichever output it is.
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
            // control is neither checked nor used, because visibility is set on the group by name.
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
                    // Showing the group by name affects every output's direction control in it at
                    // once.
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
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
                    _DeviceWidget.HideGroup("MAODirectionGroup");
                    break;
                // These codes leave the group as it is, so its visibility depends on the previous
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
