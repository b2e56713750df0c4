/*
 * Shows or hides the added-damping control of the primary, secondary or tertiary current output
 * when that output's variable-code item changes, whether the device reports the change or the user
 * makes it. Both change handlers pass the item to HandleDamping. HandleDamping picks the target
 * control by the item name, reads the code as an integer and hands both to EnableDisableControl.
 * That method shows the control for one set of codes, hides it for another and leaves it alone for
 * any other code. So the control keeps whatever visibility the last listed code gave it.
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
    /// <summary>
    /// Shows or hides the added damping control of an output by the output's variable code.
    /// </summary>
    class DampingMediator:WidgetMediatorBase, IWidgetMediator
    {
          #region Constructor

        public DampingMediator(string name, SOLRELIO.UI.IWidgetController Controller, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            // The handlers below write their error lines through _Log, which is set from the same
            // logger given to the base constructor.
            _Log = logger;
        }
        #endregion Constructor

        #region Mediator Methods

        public override void DeviceValueChanged(System.Object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first, and then the visibility rule is applied to the same
            // item.
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
                HandleDamping(item as EnumDataItem);
        }

        public override void UserValueChanged(System.Object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Unlike the device path, a null item is not filtered here, and an item of another
            // type becomes null after the as cast; HandleDamping logs either case and returns.
            HandleDamping(item as EnumDataItem);
        }
        #endregion Mediator Methods


        #region Private Methods

        private void HandleDamping(EnumDataItem item)
        {
            // One guard covers the item, its name, the widget and its device; any null writes one
            // error line and leaves the control's visibility unchanged.
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DampingMediator :: HandleDamping : Verification value is NULL");
                return;
            }

            // Only the three variable-code items are acted on; any other item that reaches the
            // mediator falls to default and is ignored.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":
                    // If GetControl yields null, the call still goes ahead and
                    // EnableDisableControl returns early without a change.
                    IControl primary = _DeviceWidget.GetControl("AddedDampingOnPrimaryMaOutput");
                    EnumDataItem primaryControl = item as EnumDataItem;
                    // An unset current value returns without touching the control, so the previous
                    // visibility stays.
                    if (primaryControl == null || primaryControl.CurrentEnumDataValue == null || primaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    // Convert.ToInt16 narrows the enum value to a 16-bit integer; a value outside
                    // -32768..32767 throws OverflowException.
                    int primaryEnumType = Convert.ToInt16(primaryControl.CurrentEnumDataValue.Value) ;
                    EnableDisableControl(primaryEnumType, primary);
                    break;
                case "SecondaryVariableCodeHART":
                    IControl secondary = _DeviceWidget.GetControl("AddedDampingOnSecondaryMaOutput");
                    EnumDataItem secondaryControl = item as EnumDataItem;
                    if (secondaryControl == null || secondaryControl.CurrentEnumDataValue == null || secondaryControl.CurrentEnumDataValue.Value == null)
                        return;

                    int secondaryEnumType = Convert.ToInt16(secondaryControl.CurrentEnumDataValue.Value);
                    EnableDisableControl(secondaryEnumType, secondary);
                    break;
                case "TertiaryMAOSource":
                    // The tertiary output takes its code from the TertiaryMAOSource item rather
                    // than a variable-code item, but it uses the same code table.
                    IControl Tertiary = _DeviceWidget.GetControl("TertiaryMAODamping");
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

        /// <summary>
        /// Shows the control for the listed codes that offer damping and hides it for the listed
        /// codes that do not; unlisted codes leave it as it is.
        /// </summary>
        private void EnableDisableControl(int enumType, IControl control)
        {
            // A control that was not found by name makes this call a no-op.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
                return;

            // Example: a primary code of 1 shows AddedDampingOnPrimaryMaOutput. A later code of 2
            // hides it, and a code of 6 after that matches no case, so the control stays hidden.
            switch (enumType)
            {
                // No Custom Enum Type
                case 0:  // NONE 
                case 1:  // PV 
                case 3:  // LOOP_CURRENT 
                case 5:  // PV_PERCENT_RNG 
                case 15:  // SV 
                case 16:  // TV 
                case 19:  // VAR_CODE_NOT_USED 
                case 20:  // SV_LOOP_CURRENT 
                case 21:  // TV_LOOP_CURRENT 
                case 22:  // QV_LOOP_CURRENT 
                case 23:  // SV_PERCENT_RNG 
                case 26:  // TV_PERCENT_RNG 
                case 29:  // QV_PERCENT_RNG 
                case 47:  // CODE_254 
                case 53:  // PRIMARY_LOOP_TEMPERATURE 
                case 55:  // FREQUENCY 
                case 57:  // M_DOT 
                case 62:  // LOOP_I_10MA 
                case 207:  // Density @ 60F 
                case 208:  // USER_SPECIFIC 
                case 219:  // Base_Volume 
                case 228:  // Instantaneous_Corrected_Volume 
                    _DeviceWidget.ShowControl(control);
                    break;

                // These codes hide the control.
                case 2:
                case 4:
                case 17:
                case 18:
                case 24:
                case 25:
                case 27:
                case 28:
                case 54:
                case 56  :  // SGU 
                    _DeviceWidget.HideControl(control);
                    break;
                   
                default:
                    break;
            }
        }
        #endregion Private Methods  
    }
}
