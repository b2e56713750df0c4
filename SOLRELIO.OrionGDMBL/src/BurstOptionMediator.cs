/*
 * Shows or hides the "ViewConfigureBurstVariables" control according to two device items,
 * BurstControlIndex0 and BurstCommandIndex0. Each device-side change to either item goes to
 * ProcessBurstCommand, which fetches the partner item from the widget's bindable collection so
 * both user values are judged together. The control is shown only when the control item reads "1"
 * and the command item reads "3", "9" or "33", and hidden for any other pair of values. If either
 * item or its user value is missing, visibility is left as it was. User-side changes are passed to
 * the base class only.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System.Windows.Controls;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Util;

namespace SOLRELIO.OrionGDMBL
{
    internal class BurstOptionMediator : WidgetMediatorBase, IWidgetMediator
    {
        public BurstOptionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only device-side changes drive visibility; the changed item arrives as
            // eventArgs.Item.
            ProcessBurstCommand(eventArgs.Item);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);           
        }

        private void ProcessBurstCommand(DataItem eventArg)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            DataItem burstCommand = null;
            DataItem burstControl = null;
            // Any other item name leaves both locals null, so the method ends at the null check
            // below.
            switch (eventArg.Name)
            {
                case "BurstControlIndex0":
                    burstControl = eventArg;
                    burstCommand = ((_DeviceWidget as WidgetController).BindableItemCollection["BurstCommandIndex0"] as DataItem);
                    break;
                case "BurstCommandIndex0":
                    burstControl = ((_DeviceWidget as WidgetController).BindableItemCollection["BurstControlIndex0"] as DataItem);
                    burstCommand = eventArg;
                    break;
            }
            if (burstControl == null || burstControl.UserValue == null || burstCommand == null || burstCommand.UserValue == null)
            {
                _Log.Debug("BurstOptionMediator :: ProcessBurstCommand : burstItem is NULL. Returning.");
                return;
            }
            // Values are compared as strings. For example, control "1" with command "9" shows the
            // control, while control "1" with command "4", or control "0" with any command, hides
            // it.
            if ((burstControl.UserValue).ToString() == "1")
            {
                if ((burstCommand.UserValue).ToString() == "3" || (burstCommand.UserValue).ToString() == "9" || (burstCommand.UserValue).ToString() == "33")
                {
                    this.EnableorDisableItems(true);
                }
                else
                {
                    this.EnableorDisableItems(false);
                }
            }
            else
            {
                this.EnableorDisableItems(false);
            }
        }

        private void EnableorDisableItems(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            // If the control is not found, nothing is shown or hidden and only a debug line is
            // logged.
            IControl c = _DeviceWidget.GetControl("ViewConfigureBurstVariables");
            if (c == null)
            {
                _Log.Debug("BurstOptionMediator :: EnableorDisableItems : ViewConfigureBurstVariables is NULL");
                return;
            }
            if (condition)
            {
                _DeviceWidget.ShowControl(c);
            }
            else
            {
                _DeviceWidget.HideControl(c);
            }

        }

    }
}
