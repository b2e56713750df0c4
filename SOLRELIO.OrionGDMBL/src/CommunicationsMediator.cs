/*
 * Keeps the HART groups and items on the communications page visible or enabled to match device
 * values. After a read it switches between two sets of groups according to HartUniversalMode: "5"
 * shows the Hart5 groups and hides EventNotification, and any other value does the reverse. It
 * then shows a status message when the IsHart feature is on, sets whether the device ID items can
 * be edited, and updates the burst items. The same group switch runs when the user changes
 * HartUniversalMode. User edits also keep Bell202HARTLoopCurrentMode and HARTSlaveAddressNickname
 * in step. Burst mode and burst command changes, like subscription, re-run
 * EnableDisableBurstItems.
 */
using System;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Util;


namespace SOLRELIO.OrionGDMBL
{
    internal class CommunicationsMediator : WidgetMediatorBase, IWidgetMediator
    {

        private const Int32 CP_HART_DEV_ID = 0;
        /// <summary>
        /// The burst command value at which the four burst variable items are enabled.
        /// </summary>
        private const Int32 TRANSMITTERVARS = 33;
        /// <summary>
        /// Looked up again on each ShowFlashMessage call.
        /// </summary>
        private IStatusControl _StatusControl;
        /// <summary>
        /// Stays -1 until a user change to BurstCommand stores its value.
        /// </summary>
        private int _BurstCommand = -1;

        public CommunicationsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
                   : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Sets the burst items to match the values available once the subscription is in
            // place.
            this.EnableDisableBurstItems();

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            // If HartUniversalMode is missing or has no value, both group sets keep their
            // visibility, but the steps after this block still run.
            if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null)
            {
                if ((_DeviceWidget.GetItem("HartUniversalMode").Value).ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });

                    IControl c = _DeviceWidget.GetControl("EventNotification");
                    if (c != null)
                    {
                        _DeviceWidget.HideControl(c);
                    }
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });

                    IControl c = _DeviceWidget.GetControl("EventNotification");
                    if (c != null)
                    {
                        _DeviceWidget.ShowControl(c);
                    }
                }
            }

            // These three steps run after every read, whatever HartUniversalMode holds.
            this.ShowFlashMessage();
            this.EnableorDisableDevid();
            this.EnableDisableBurstItems();

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            // Same group switch as in AfterReadItems, except that a missing EventNotification
            // control is logged as an error here.
            if (eventArgs.Item.Name == "HartUniversalMode")
            {
                if ((eventArgs.Item.Value).ToString() == "5")
                {
                    _DeviceWidget.ShowOrHideGroups(false, new string[] { "HART_Burst", "HARTBurstMessage", "VariableAssignmentHart", "TriggerModeHart" });
                    _DeviceWidget.ShowOrHideGroups(true, new string[] { "Hart5VariableAssignment", "Hart5HART_Burst" });

                    IControl c = _DeviceWidget.GetControl("EventNotification");
                    if (c != null)
                    {
                        _DeviceWidget.HideControl(c);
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

                    IControl c = _DeviceWidget.GetControl("EventNotification");
                    if (c != null)
                    {
                        _DeviceWidget.ShowControl(c);
                    }
                    else
                    {
                        _Log.Error("CommunicationsMediator :: UserValueChanged : EventNotification is NULL");
                    }
                }
            }


            // Only a user edit (IsHot) of loop current mode to "1" forces the nickname to 0 and
            // marks it hot.
            if (eventArgs.Item.Name == "Bell202HARTLoopCurrentMode" && (eventArgs.Item.Value).ToString() == "1" && eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("HARTSlaveAddressNickname", 0);
                _DeviceWidget.SetHotItem("HARTSlaveAddressNickname");
            }

            // A nickname of "0" forces loop current mode to 1. Any other nickname sets the mode to
            // 0, but only if the mode is not already hot, so a pending user choice for the mode is
            // not overwritten.
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                _DeviceWidget.GetItemValue("Bell202HARTLoopCurrentMode");
                if ((eventArgs.Item.Value).ToString() == "0")
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 1);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
                else
                {
                    DataItem burstModeItem = _DeviceWidget.GetItem("Bell202HARTLoopCurrentMode");
                    if (burstModeItem != null && !burstModeItem.IsHot)
                    {
                        _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 0);
                        _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                    }
                }
            }

            if (eventArgs.Item.Name == "EnableHARTBurstMode")
            {
                this.EnableDisableBurstItems();
            }

            if (eventArgs.Item.Name == "BurstCommand")
            {

                this.EnableDisableBurstItems();
                _BurstCommand = Convert.ToInt32(eventArgs.Item.Value);
            }
        }

        /// <summary>
        /// Reads 700HartDevID_700 first and falls back to 700HartDevID when that is null or empty.
        /// Both items are enabled only when the ID read is "0" and the IsHart feature is off. For
        /// example, an ID of "0" with IsHart on disables both items.
        /// </summary>
        private void EnableorDisableDevid()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            String HartIOSlaveID = string.Empty;
            HartIOSlaveID = base.Device.ReadValue<string>("700HartDevID_700");

            if (string.IsNullOrEmpty(HartIOSlaveID))
                HartIOSlaveID = base.Device.ReadValue<string>("700HartDevID");

            if (HartIOSlaveID == "0" && !base.Device.IsFeatureEnabled("IsHart"))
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
        /// EnableHARTBurstMode may hold "0"/"1" or a value Convert.ToBoolean accepts, such as
        /// "True". A missing or false mode disables the command and all four variables. A true mode
        /// enables the command, and enables the variables only when the command equals
        /// TRANSMITTERVARS. For example, mode 1 with command 9 enables the command and disables the
        /// variables, while command 33 enables all five items.
        /// </summary>
        private void EnableDisableBurstItems()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            DataItem burstMode = _DeviceWidget.GetItem("EnableHARTBurstMode");
            Boolean currentValue = false;
            if ((burstMode != null) && (burstMode.Value != null))
            {
                if ((burstMode.Value).ToString() == "0" || (burstMode.Value).ToString() == "1")
                {
                    currentValue = ((burstMode.Value).ToString() == "1") ? true : false;
                }
                else
                {
                    currentValue = Convert.ToBoolean(burstMode.Value);
                }
            }

            if (burstMode == null || burstMode.Value == null || !currentValue)
            {
                _DeviceWidget.DisableItems(new String[] { "BurstCommand", "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                _Log.Info("CommunicationsMediator :: EnableDisableBurstItems : BurstCommand,BurstVariable1,BurstVariable2,BurstVariable3,BurstVariable4 are disabled.");
            }
            else
            {
                _DeviceWidget.EnableItem("BurstCommand");
                DataItem burstCommand = _DeviceWidget.GetItem("BurstCommand");
                if (burstCommand != null && burstCommand.Value != null && Convert.ToInt32(burstCommand.Value) == Convert.ToInt32(TRANSMITTERVARS))
                {
                    _DeviceWidget.EnableItems(new String[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                }
                else
                {
                    _DeviceWidget.DisableItems(new String[] { "BurstVariable1", "BurstVariable2", "BurstVariable3", "BurstVariable4" });
                    _Log.Info("CommunicationsMediator :: EnableDisableBurstItems : BurstVariable1,BurstVariable2,BurstVariable3,BurstVariable4 are disabled.");
                }
            }

        }

        /// <summary>
        /// Sets the HartMessage status control to HartMessageInfo when the IsHart feature is on.
        /// Otherwise, and when the control is not found, the status is not touched.
        /// </summary>
        private void ShowFlashMessage()
        {
            _StatusControl = _DeviceWidget.GetControl("HartMessage") as IStatusControl;
            if (base.Device.IsFeatureEnabled("IsHart") && _StatusControl != null)
            {
                _StatusControl.SetStatus("HartMessageInfo");
            }
        }
    }
}
