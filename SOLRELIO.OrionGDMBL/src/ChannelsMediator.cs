/*
 * On every device value change, reads OutputChannelBTypeAssignment from the sending widget's
 * bindable collection. If its enum value converts to 8, the matching select control is disabled.
 * This class never enables it again, and other values leave the control as it is.
 */
using System;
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
    internal class ChannelsMediator : WidgetMediatorBase, IWidgetMediator
    {
       
        public ChannelsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }

       

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController widget = sender as WidgetController;
            // The check runs on any device change, not only changes to this item. An empty
            // collection skips it.
            if (widget.BindableItemCollection.Count > 0)
            {
                // The enum value is converted with Convert.ToInt16 before it is compared with 8.
                if (Convert.ToInt16((widget.BindableItemCollection["OutputChannelBTypeAssignment"] as EnumDataItem).Value) == 8)
                {
                    SelectControl selectItem = _DeviceWidget.GetControl("OutputChannelBTypeAssignment") as SelectControl;
                    if (selectItem != null)
                    {
                        widget.DisableControl(selectItem);
                    }
                    else
                    {
                        _Log.Debug("ChannelsMediator :: DeviceValueChanged : OutputChannelBTypeAssignment can't be disable");
                    }
                }
            }

        }

    }
}
