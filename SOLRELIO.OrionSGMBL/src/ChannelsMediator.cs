/*
 * Disables the output channel B type assignment selector when its device value converts to 8. On
 * each device value change, after the base handler runs, the value is taken from the sender
 * controller's bindable item collection and compared. Nothing here enables the control again if
 * the value later changes.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    class ChannelsMediator : WidgetMediatorBase
    {
        public ChannelsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController controller = sender as WidgetController;
            if (controller.BindableItemCollection.Count > 0)
            {
                // Convert.ToInt16 turns a null value into 0, so a missing value does not disable
                // the control.
                if (Convert.ToInt16((controller.BindableItemCollection["OutputChannelBTypeAssignment"] as EnumDataItem).Value) == 8)
                {
                    SelectControl control = _DeviceWidget.GetControl("OutputChannelBTypeAssignment") as SelectControl;
                    if(control == null)
                    {
                        _Log.Error("ChannelsMediator :: Error to disable OutputChannelBTypeAssignment");
                        return;
                    }
                    // The control is disabled through the sender controller, not through
                    // _DeviceWidget.
                    controller.DisableControl(control);
                }
            }
        }
    }
}
