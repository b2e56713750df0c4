/*
 * Ties Bell202HARTLoopCurrentMode to the HARTSlaveAddressNickname item whenever the user edits
 * that item.
 */
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    internal class HARTAddressMediator : WidgetMediatorBase
    {
        public HARTAddressMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                // The comparison is on the text "0". Address 0 sets the mode to 1, and any other
                // value, a null value included, sets it to 0. In both branches the mode item is
                // then passed to SetHotItem.
                if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 1);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
                else
                {
                    _DeviceWidget.SetValue("Bell202HARTLoopCurrentMode", 0);
                    _DeviceWidget.SetHotItem("Bell202HARTLoopCurrentMode");
                }
            }
        }
    }
}
