/*
 * Shows, hides, enables and disables HART communication controls on the device widget according to
 * device and user values. After each read it switches between the HartUniversalMode "5" group set
 * and the standard burst groups, sets the HART status message, and decides whether the device ID
 * items are editable. User edits to the loop current mode and the slave address nickname keep
 * those two values consistent by setting the other one and marking it hot. Each overridden handler
 * calls the base class first, and a missing widget or device stops the work with an error log.
 */
using System;

using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    class CommunicationsMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Value written to HARTSlaveAddressNickname when a hot loop current mode of 1 is seen.
        /// </summary>
        private const int CP_HART_DEV_ID = 0;
        /// <summary>
        /// BurstCommand number for which the four burst variable items become editable; any other
        /// command number disables them.
        /// </summary>
        private const int TRANSMITTERVARS = 33;
        /// <summary>
        /// Reassigned on every ShowFlashMessage call.
        /// </summary>
        private IStatusControl _statusControl;
        /// <summary>
        /// Last BurstCommand value chosen by the user; stays -1 until one is chosen.
        /// </summary>
        int _burstCommand = -1;


        #region Constructor / Destructor

        public CommunicationsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Burst items get an enabled state as soon as the widget subscribes, not only after a
        /// read.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableBurstItems();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationsMediator :: AfterReadItems : verification value is NULL");
                return;
            }
            // Value "5" shows the Hart5 groups and hides EventNotification; any other value shows
            // the standard burst groups and EventNotification. If the item or its value is
            // missing, group visibility is left as it was.
            if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null)
            {
                if (_DeviceWidget.GetItem("HartUniversalMode").Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(true, "Hart5VariableAssignment", "Hart5HART_Burst");
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.HideControl(eventNotification);
                    }

                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(false, "Hart5VariableAssignment", "Hart5HART_Burst");
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.ShowControl(eventNotification);
                    }
                }
            }
            // These run whenever the widget and device exist, even when HartUniversalMode is
            // absent.
            ShowFlashMessage();
            EnableorDisableDevid();
            EnableDisableBurstItems();
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationsMediator :: UserValueChanged : verification value is NULL");
                return;
            }

            // Same group switching as in AfterReadItems, applied as soon as the user edits the
            // mode, with a debug log when EventNotification cannot be found.
            if (eventArgs.Item.Name=="HartUniversalMode")
            {
                if (eventArgs.Item.Value.ToString() == "5")
                 {
                    _DeviceWidget.ShowOrHideGroups(false, "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(true,"Hart5VariableAssignment","Hart5HART_Burst");
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.HideControl(eventNotification);
                    }
                    else
                    {
                        _Log.Debug("CommunicationsMediator :: UserValueChanged : Failed to get EventNotification value ");
                    }
                 }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart");
                    _DeviceWidget.ShowOrHideGroups(false, "Hart5VariableAssignment", "Hart5HART_Burst");
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.ShowControl(eventNotification);
                    }
                    else
                    {
                        _Log.Debug("CommunicationsMediator :: UserValueChanged : Failed to get EventNotification value ");
                    }
                }
            }

            // Only a hot mode item reading 1 forces the nickname to CP_HART_DEV_ID (0) and marks
            // the nickname hot as well.
            if (eventArgs.Item.Name == "Bell202HARTLoopCurrentMode" && eventArgs.Item.Value.ToString() == "1"
                && eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("HARTSlaveAddressNickname", CP_HART_DEV_ID);
                _DeviceWidget.SetHotItem("HARTSlaveAddressNickname");
            }

            // Reverse link: nickname "0" sets the loop current mode to 1, and any other nickname
            // sets it to 0, but only when the mode item is not already hot, so a mode already
            // marked hot is left alone.
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                _DeviceWidget.GetItemValue("Bell202HARTLoopCurrentMode");

                if (eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 1);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
                else
                {
                    DataItem stdMode = _DeviceWidget.GetItem("Bell202HARTLoopCurrentMode");

                    if (stdMode != null && !stdMode.IsHot)
                    {
                        _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 0);
                        _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                    }
                }
            }

            if (eventArgs.Item.Name == "EnableHARTBurstMode")
            {
                EnableDisableBurstItems();
            }

            // Burst item states are refreshed before the new command number is stored.
            if (eventArgs.Item.Name == "BurstCommand")
            {
                EnableDisableBurstItems();
                _burstCommand = Convert.ToInt32(eventArgs.Item.Value);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Device ID items are editable only when the ID reads "0" and the IsHart feature is off;
        /// otherwise both are disabled. Example: the _700 item is empty, the plain item reads "0"
        /// and IsHart is off, so both are enabled.
        /// </summary>
        private void EnableorDisableDevid()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationsMediator :: EnableorDisableDevid : verification value is NULL");
                return;
            }
            String DevIdValue = String.Empty;
            // The _700 item is read first; the plain item is the fallback when that read is null
            // or empty.
            DevIdValue = base.Device.ReadValue<String>("700HartDevID_700");
            if (String.IsNullOrEmpty(DevIdValue)) DevIdValue = base.Device.ReadValue<String>("700HartDevID");
            if (DevIdValue == "0" && !base.Device.IsFeatureEnabled("IsHart"))
            {
                _DeviceWidget.EnableItem("700HartDevID_700");
                _DeviceWidget.EnableItem("700HartDevID");
            }
            else
            {
                _DeviceWidget.DisableItem("700HartDevID_700");
                _DeviceWidget.DisableItem("700HartDevID");
            }
        }

        private void EnableDisableBurstItems()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationsMediator :: EnableDisableBurstItems : verification value is NULL");
                return ;
            }
            DataItem burstModeEnabled = _DeviceWidget.GetItem("EnableHARTBurstMode");

            bool enabled = false;
            // Burst mode is on for the value "1" and off for "0"; any other value goes through
            // Convert.ToBoolean, so "True" counts as on. A missing item or value counts as off.
            if (burstModeEnabled != null && burstModeEnabled.Value != null)
            {
                if (burstModeEnabled.Value.ToString() == "0" || burstModeEnabled.Value.ToString() == "1")
                    enabled = burstModeEnabled.Value.ToString() == "1" ? true : false;
                else
                    enabled = Convert.ToBoolean(burstModeEnabled.Value);
            }
            // Off: BurstCommand and all four variables are disabled. On: BurstCommand is enabled
            // and the variables follow its value, e.g. 33 enables them, while 1 or a missing value
            // disables them.
            if (burstModeEnabled == null || burstModeEnabled.Value == null || !enabled)
            {
                _DeviceWidget.DisableItems("BurstCommand", "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
            }
            else
            {
                _DeviceWidget.EnableItem("BurstCommand");

                DataItem item = _DeviceWidget.GetItem("BurstCommand");
                if (item != null && item.Value != null && Convert.ToInt32(item.Value) == TRANSMITTERVARS)
                {
                    _DeviceWidget.EnableItems("BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                }
                else
                {
                    _DeviceWidget.DisableItems("BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4");
                }
            }


        }


        /// <summary>
        /// The HartMessage control gets HartMessageInfo only when the device has IsHart enabled;
        /// when the control is missing or is not an IStatusControl, or IsHart is off, the status is
        /// not changed.
        /// </summary>
        private void ShowFlashMessage()
        {
            _statusControl = _DeviceWidget.GetControl("HartMessage") as IStatusControl;
            if (Device.IsFeatureEnabled("IsHart") && _statusControl != null)
                _statusControl.SetStatus("HartMessageInfo");

        }
        #endregion
    }
}
