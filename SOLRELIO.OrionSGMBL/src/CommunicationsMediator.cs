/*
 * Keeps the HART communications page of a device widget in step with the device and with the
 * user's edits. It shows one of two sets of burst and variable-assignment groups depending on
 * HartUniversalMode. It ties Bell202HARTLoopCurrentMode to HARTSlaveAddressNickname, so that
 * editing either one updates the other. It enables the burst command and burst variable items only
 * while burst mode is on, and unlocks the device id items only in a single case. AfterReadItems
 * reapplies all of these rules after each read, AfterSubscribe refreshes only the burst items, and
 * UserValueChanged reacts to single edits.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// This class is CommunicationsMediator class, inherits WidgetMediatorBase
    /// </summary>
    class CommunicationsMediator : WidgetMediatorBase
    {
        #region "Private"
        private const int CP_HART_DEV_ID = 0;
        /// <summary>
        /// Burst command value at which the four BurstVariable items are enabled;
        /// EnableDisableBurstItems compares against it.
        /// </summary>
        private const int TRANSMITTERVARS = 33;
        /// <summary>
        /// Set again on every ShowFlashMessage call from the widget's "HartMessage" control; it is
        /// null when that control is missing or is not an IStatusControl.
        /// </summary>
        private IStatusControl _StatusControl;
        /// <summary>
        /// Holds the last BurstCommand value the user entered, with -1 until one arrives.
        /// </summary>
        private int _BurstCommand = -1;
        #endregion "Private"

        #region Constructors
        /// <summary>
        /// CommunicationsMediator
        /// </summary>
        /// <param name="name">Unique name for this mediator</param>
        /// <param name="dataConfiguration">DataConfiguration for this Mediator</param>
        /// <param name="widgetDefinition">WidgetDefinition for this Widget</param>
        public CommunicationsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        ///// <summary>
        ///// overridden BeforeReadItems method
        ///// </summary>
        ///// <param name="itemsToReadCollection"></param>

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        ///// <summary>
        ///// overriden BeforeCloseWidget method
        ///// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        ///// <summary>
        ///// Overriden AfterSubscribe method
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Burst items are refreshed as soon as subscription completes, so their enabled state
            // matches EnableHARTBurstMode before any read or edit happens.
            EnableDisableBurstItems();
        }

        ///// <summary>
        ///// overriden AfterReadItems method
        ///// </summary>
        ///// <param name="source"></param>
        ///// <param name="eventArgs"></param>

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // Group visibility changes only when HartUniversalMode exists and has a value;
            // otherwise the groups stay as they were.
            if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null)
            {
                // Mode "5" swaps the four standard burst and assignment groups for the two Hart5
                // groups, and hides EventNotification; any other value does the reverse.
                if (_DeviceWidget.GetItem("HartUniversalMode").Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });
                    //Hide EventNotification for Hart5
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.HideControl(eventNotification);
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.ShowControl(eventNotification);
                    }

                }
            }
            // These run after the group switch on every read, so the message, the device id lock
            // and the burst items all reflect the values just read.
            ShowFlashMessage();
            EnableorDisableDevid();
            EnableDisableBurstItems();
        }

        ///// <summary>
        ///// overriden UserValueChanged method
        ///// </summary>
        ///// <param name="sender"></param>
        ///// <param name="eventArgs"></param>

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // This mirrors AfterReadItems for a user edit, but it logs an error when
            // EventNotification cannot be found instead of skipping silently.
            if (eventArgs.Item.Name == "HartUniversalMode")
            {
                if (eventArgs.Item.Value.ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });
                    //Hide EventNotification for Hart5
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.HideControl(eventNotification);
                    }
                    else
                    {
                        _Log.Error("CommunicationsMediator :: UserValueChanged : EventNotification is NULL");
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });
                    IControl eventNotification = _DeviceWidget.GetControl("EventNotification");
                    if (eventNotification != null)
                    {
                        _DeviceWidget.ShowControl(eventNotification);
                    }
                    else
                    {
                        _Log.Error("CommunicationsMediator :: UserValueChanged : EventNotification is NULL");
                    }
                }
            }

            // Only a user-made (hot) change of the loop current mode to 1 resets the nickname to 0
            // and marks it hot, so it is sent with the change.
            if (eventArgs.Item.Name == "Bell202HARTLoopCurrentMode" && eventArgs.Item.Value.ToString() == "1" && eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("HARTSlaveAddressNickname", 0);
                _DeviceWidget.SetHotItem("HARTSlaveAddressNickname");
            }
            // The nickname drives the mode. Nickname 0 always forces mode 1. Any other value, for
            // example 5, forces mode 0, but only if the mode item is not already hot, so a mode
            // the user just chose is kept.
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                ItemValue mode = _DeviceWidget.GetItemValue("Bell202HARTLoopCurrentMode");
                if (eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 1);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
                else
                {
                    DataItem modeItem = _DeviceWidget.GetItem("Bell202HARTLoopCurrentMode");
                    if (modeItem != null && !modeItem.IsHot)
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

            // The burst items are refreshed from the widget's BurstCommand item before the edited
            // value is stored.
            if (eventArgs.Item.Name == "BurstCommand")
            {
                EnableDisableBurstItems();
                _BurstCommand = Convert.ToInt32(eventArgs.Item.Value);
            }
        }

        /// <summary>
        /// Method to EnableorDisable Devices 
        /// </summary>
        private void EnableorDisableDevid()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // The "_700" item is read first; the plain item is used only when that read gives null
            // or an empty string.
            String deviceID = string.Empty;
            deviceID = Device.ReadValue<String>("700HartDevID_700");

            if (string.IsNullOrEmpty(deviceID))
            {
                deviceID = Device.ReadValue<String>("700HartDevID");
            }
            // The id is editable only when it reads "0" and the IsHart feature is off. An id of
            // "12", or any id with IsHart on, disables both items.
            if (deviceID == "0" && !Device.IsFeatureEnabled("IsHart"))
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

        /// <summary>
        /// Applies a two-level rule: BurstCommand is enabled only when burst mode is on, and the
        /// four BurstVariable items additionally need BurstCommand to equal TRANSMITTERVARS.
        /// </summary>
        private void EnableDisableBurstItems()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            DataItem burstItem = _DeviceWidget.GetItem("EnableHARTBurstMode");
            bool burstEnable = false;
            if (burstItem != null && burstItem.Value != null)
            {
                // The value may arrive as "0"/"1" or as a boolean. "1" gives true and "0" gives
                // false. Anything else, such as "True", goes through Convert.ToBoolean, which
                // throws for text it cannot parse.
                if (burstItem.Value.ToString() == "0" || burstItem.Value.ToString() == "1")
                {
                    burstEnable = (burstItem.Value.ToString() == "1") ? true : false;
                }
                else
                {
                    burstEnable = Convert.ToBoolean(burstItem.Value);
                }
            }
            // A missing item, a null value and false all disable the command and all four
            // variables.
            if (burstItem == null || burstItem.Value == null || burstEnable == false)
            {
                _DeviceWidget.DisableItems(new string[] { "BurstCommand", "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                _Log.Info("CommunicationsMediator :: EnableDisableBurstItems : BurstCommand,BurstVariable1,BurstVariable2,BurstVariable3,BurstVariable4 are disabled.");

            }
            else
            {
                _DeviceWidget.EnableItem("BurstCommand");
                DataItem burstCommandItem = _DeviceWidget.GetItem("BurstCommand");
                // For example, BurstCommand 33 enables the four variables, while a null or missing
                // command, or any other number, keeps them disabled.
                if (burstCommandItem != null && burstCommandItem.Value != null && Convert.ToInt32(burstCommandItem.Value) == TRANSMITTERVARS)
                {
                    _DeviceWidget.EnableItems(new string[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new string[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                    _Log.Info("CommunicationsMediator :: EnableDisableBurstItems : BurstVariable1,BurstVariable2,BurstVariable3,BurstVariable4 are disabled.");
                }

            }

        }

        /// <summary>
        /// Method to show the Hart message when the Hart feature is enabled
        /// </summary>
        private void ShowFlashMessage()
        {
            // The status is set only when IsHart is enabled; otherwise the control is left as it
            // was.
            _StatusControl = _DeviceWidget.GetControl("HartMessage") as IStatusControl;
            if (Device.IsFeatureEnabled("IsHart") && _StatusControl != null)
            {
                _StatusControl.SetStatus("HartMessageInfo");

            }
        }
    }
}
