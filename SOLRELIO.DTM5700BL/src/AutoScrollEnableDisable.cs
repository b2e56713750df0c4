/*
 * Enables or disables two dependent widget items based on two switch items. Device-side and
 * user-side value changes both run the base handler first. When the changed item is one of the two
 * switches, both then call EnableDisableControls. That method re-evaluates both switches together:
 * a switch value of zero disables its dependent item, and any other value enables it. Changes to
 * any other item, and events without a named item, reach an error log instead.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.Feature;
using SOLRELIO.UI;
using SOLRELIO.Util;

using DurBL = SOLRELIO.DTM5700BL;
using DurCommon = SOLRELIO.Common;
using DurFeatures = SOLRELIO.Feature;
using DurUtilities = SOLRELIO.Util;
using DepPackageMethods = SOLRELIO.DeviceUI.Mediators;
using DepControls = SOLRELIO.Controls;


namespace SOLRELIO.DTM5700BL
{
    class AutoScrollEnableDisable : DepPackageMethods.WidgetMediatorBase
    {
        public AutoScrollEnableDisable(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)        
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Events for unrelated items also fall through to the error log below, so that line is
            // written for every other item's change.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                if (eventArgs.Item.Name == "EnableDisplayAutoScroll" || eventArgs.Item.Name == "EnableLDOAlarmScreenPassword")
                {
                    EnableDisableControls();
                    return;
                }
            }
            _Log.Error("AutoScrollEnableDisable :: DeviceValueChanged :  Verification value is Null");
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                if (eventArgs.Item.Name == "EnableDisplayAutoScroll" || eventArgs.Item.Name == "EnableLDOAlarmScreenPassword")
                {
                    EnableDisableControls();
                    return;
                }
            }
            _Log.Error("AutoScrollEnableDisable :: UserValueChanged :  Verification value is Null");
        }

        /// <summary>
        /// Both switches are evaluated on every call, whichever one changed, so each dependent item
        /// always matches its switch.
        /// </summary>
        private void EnableDisableControls()
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("AutoScrollEnableDisable :: EnableDisableControls : DeviceWidget is NUll");
                return;
            }
            DataItem autoScrollDataItem = _DeviceWidget.GetItem("EnableDisplayAutoScroll");
            DataItem LDOAlarmDataItem = _DeviceWidget.GetItem("EnableLDOAlarmScreenPassword");

            if (autoScrollDataItem != null && autoScrollDataItem.Value != null)
            {
                // Example: a value of 0 disables DisplayAutoScrollRate; 1 or 2 enables it.
                if (Convert.ToInt16(autoScrollDataItem.Value) == 0)
                    _DeviceWidget.DisableItem("DisplayAutoScrollRate");
                else
                    _DeviceWidget.EnableItem("DisplayAutoScrollRate"); 
            }
            else
            {
                // Returning here means a missing auto scroll value also skips the password switch,
                // leaving OfflineDisplayMenuPassword as it was.
                _Log.Error("AutoScrollEnableDisable :: EnableDisableControls : AutoScrollDataItem value is NULL");
                return;
            }

            if (LDOAlarmDataItem != null && LDOAlarmDataItem.Value != null)
            {
                // Same rule as above: zero disables the offline menu password item, and any other
                // value enables it.
                if (Convert.ToInt16(LDOAlarmDataItem.Value) == 0)
                    _DeviceWidget.DisableItem("OfflineDisplayMenuPassword");
                else
                    _DeviceWidget.EnableItem("OfflineDisplayMenuPassword");
            }
            else
                _Log.Error("AutoScrollEnableDisable :: EnableDisableControls : LDOAlarmDataItem value is NULL");
        }
    }
}
