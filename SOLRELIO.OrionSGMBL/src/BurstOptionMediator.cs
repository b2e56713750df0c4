/*
 * Shows or hides the burst variable group based on two device items: the burst control value and
 * the burst command value. Each device value change goes to the base handler first and is then
 * checked again. Whichever of the two items changed, the other is taken from the widget's bindable
 * item collection, so the pair is always judged together. The group is shown only when the control
 * is "1" and the command is "3", "9" or "33"; every other pair hides it.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System.Windows.Threading;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Controls;


namespace SOLRELIO.OrionSGMBL
{
    class BurstOptionMediator : WidgetMediatorBase
    {
        public BurstOptionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            ProcessBurstCommand(eventArgs.Item);
        }

        /// <summary>
        /// Only forwards to the base handler, so editing either value in the UI does not change the
        /// group's visibility; only device value changes do.
        /// </summary>
        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }


        /// <summary>
        /// Pairs the changed item with its partner. For any other item name both stay null and the
        /// null check below returns, so unrelated items do nothing.
        /// </summary>
        private void ProcessBurstCommand(DataItem eventArg)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            DataItem bcIndex0 = null;
            DataItem burstItem = null;
            switch (eventArg.Name)
            {
                case "BurstControlIndex0":
                    {
                        burstItem = eventArg;
                        bcIndex0 = ((WidgetController)_DeviceWidget).BindableItemCollection["BurstCommandIndex0"] as DataItem;
                        break;
                    }
                case "BurstCommandIndex0":
                    {
                        burstItem = ((WidgetController)_DeviceWidget).BindableItemCollection["BurstControlIndex0"] as DataItem;
                        bcIndex0 = eventArg;
                        break;
                    }
            }
            // If either item is missing or has no user value yet, the group is neither shown nor
            // hidden and keeps its current state. For example, a command change that arrives
            // before the control value is loaded returns here.
            if (burstItem == null || burstItem.UserValue == null || bcIndex0 == null || bcIndex0.UserValue == null)
            {
                _Log.Debug("BurstOptionMediator :: ProcessBurstCommand : burstItem is NULL. Returning.");
                return;
            }
            // The user values are compared as strings. A control of "1" with a command of "9"
            // shows the group; a control of "0" hides it whatever the command is.
            if (burstItem.UserValue.ToString() == "1")
            {
                if (bcIndex0.UserValue.ToString() == "3" || bcIndex0.UserValue.ToString() == "9" || bcIndex0.UserValue.ToString() == "33")
                {
                    EnableorDisableItems(true);
                }
                else
                {
                    EnableorDisableItems(false);
                }
            }
            else
            {
                EnableorDisableItems(false);
            }
        }

        /// <summary>
        /// Looks up the group control by name, then shows it for true and hides it for false. If
        /// the group control is not found, the method logs and changes nothing.
        /// </summary>
        private void EnableorDisableItems(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            IControl GroupControl = _DeviceWidget.GetControl("ViewConfigureBurstVariables");
            if (GroupControl == null)
            {
                _Log.Debug("BurstOptionMediator :: EnableorDisableItems : ViewConfigureBurstVariables is NULL");
                return;
            }
                if (condition)
                {
                    _DeviceWidget.ShowControl(GroupControl);
                }
                else
                {
                    _DeviceWidget.HideControl(GroupControl);
                    
                }
            

        }
    }
}
