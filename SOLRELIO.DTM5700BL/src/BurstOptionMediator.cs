/*
 * Keeps the burst-variable configuration view in step with two paired items, BurstControlIndex0
 * and BurstCommandIndex0. Device-side and user-side value changes both run the base handler first
 * and then ProcessBurstCommand. ProcessBurstCommand takes the partner of whichever item changed
 * from the widget's bindable collection. The user values of the pair decide visibility, and
 * EnableorDisableItems then shows or hides the ViewConfigureBurstVariables control. Nothing is
 * kept between calls, so each change re-evaluates the current bound values.
 */
using System;
using System.Diagnostics;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class BurstOptionMediator : WidgetMediatorBase
    {
        public BurstOptionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Device Value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Device reads re-evaluate the pair too, so a value loaded from the device sets
            // visibility just as a user edit does.
            ProcessBurstCommand(eventArgs.Item);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            ProcessBurstCommand(eventArgs.Item);
        }

        private void ProcessBurstCommand(DataItem eventArg)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("BurstOptionMediator :: ProcessBurstCommand :  Verification value is Null");
                return;
            }

            if (eventArg == null || string.IsNullOrEmpty(eventArg.Name))
            {
                _Log.Error("BurstOptionMediator :: ProcessBurstCommand : verification value is failed");
                return;
            }

            // The item that changed comes from the event and its partner from the bindable
            // collection. Any other item name falls to the default case, leaves both locals null
            // and ends at the null check below with an error log.
            DataItem BurstControl = null, BurstModeItem = null;

            switch (eventArg.Name)
            {
                case "BurstControlIndex0":
                    {
                        BurstControl = eventArg;
                        BurstModeItem = (_DeviceWidget as WidgetController).BindableItemCollection["BurstCommandIndex0"] as DataItem;
                        break;
                    }
                case "BurstCommandIndex0":
                    {
                        BurstControl = (_DeviceWidget as WidgetController).BindableItemCollection["BurstControlIndex0"] as DataItem;
                        BurstModeItem = eventArg;
                        break;
                    }
                default:
                    break;
            }

            if (BurstControl == null || BurstControl.UserValue == null || BurstModeItem == null || BurstModeItem.UserValue == null)
            {
                _Log.Error("BurstOptionMediator :: ProcessBurstCommand :  Verification value is Null");
                return;
            }


            // Visibility needs both conditions: a control user value of "1" and a command of 3, 9
            // or 33, all compared as strings. Example: control 1 with command 9 shows the view,
            // control 1 with command 2 hides it, and control 0 hides it whatever the command is.
            if (BurstControl.UserValue.ToString() == "1")
            {
                switch (BurstModeItem.UserValue.ToString())
                {
                    case "3":
                    case "9":
                    case "33":
                        {
                            _Log.Debug(String.Format("BurstOptionMediator :: ProcessBurstCommand : BurstControlIndex0 value {0} is ENABLED ", BurstModeItem.UserValue));
                            EnableorDisableItems(true);
                            break;
                        }
                    default:
                        {
                            _Log.Debug(String.Format("BurstOptionMediator :: ProcessBurstCommand : BurstControlIndex0 value {0} is DISABLED ", BurstModeItem.UserValue));
                            EnableorDisableItems(false);
                            break;
                        }
                }
            }
            else
            {
                _Log.Debug(String.Format("BurstOptionMediator :: ProcessBurstCommand : BurstControlIndex0 value is {0}", BurstControl.UserValue));
                EnableorDisableItems(false);
            }
        }


        /// <summary>
        /// Maps true to ShowControl and false to HideControl on the single
        /// ViewConfigureBurstVariables control. It returns without any change if the widget or its
        /// device is gone.
        /// </summary>
        private void EnableorDisableItems(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("BurstOptionMediator :: EnableorDisableItems :  Verification value is Null");
                return;
            }

            IControl control = _DeviceWidget.GetControl("ViewConfigureBurstVariables");
            if (condition)
            {
                _DeviceWidget.ShowControl(control);
            }
            else
            {
                _DeviceWidget.HideControl(control);
            }
        }
    }
}
