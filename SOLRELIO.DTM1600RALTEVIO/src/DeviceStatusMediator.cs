/*
 * Recomputes the widget's DeviceFaultStatus item whenever the device reports a new
 * NE107AlertSummary value. The base handler runs first, then the bit pattern of the summary is
 * reduced to a single status number, which is pushed into the widget as if the device had sent it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Controls;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;

using SOLRELIO.DeviceUI.Mediators;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class DeviceStatusMediator: WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructors
        public DeviceStatusMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
        : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // _Log = handle to Widget Logger
            _Log = logger;
        }
        #endregion Constructors

        #region Public Methods
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);                      
            // Any other item name, or a null event, item or name, is logged as an error and ends
            // the handler here.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null && eventArgs.Item.Name == "NE107AlertSummary")
            {
                // Convert.ToInt16 throws if the device value is outside the Int16 range.
                int NE107AlertSummary = Convert.ToInt16(eventArgs.Item.DeviceValue);
                // Bits are tested in priority order, so only the first match counts: a raw 12
                // (bits 4 and 8) gives 5, a raw 1 or 2 gives 6, and a raw 16 gives 7. A value with
                // none of these bits set, such as 0 or 32, is passed on unchanged.
                if ((NE107AlertSummary & 1) == 1 || (NE107AlertSummary & 2) == 2 || (NE107AlertSummary & 3) == 3)
                {
                    NE107AlertSummary = 6;
                }
                else if ((NE107AlertSummary & 4) == 4)
                {
                    NE107AlertSummary = 5;
                }
                else if ((NE107AlertSummary & 8) == 8)
                {
                    NE107AlertSummary = 4;
                }
                else if ((NE107AlertSummary & 16) == 16)
                {
                    NE107AlertSummary = 7;
                }
                DataItem item = _DeviceWidget.GetItem("DeviceFaultStatus");

                ItemValue itemValue = new ItemValue();
                {
                    itemValue.Name = "DeviceFaultStatus";
                    itemValue.Value = NE107AlertSummary;
                };

                item.SetDeviceValue(new ItemValueResult(itemValue));                            
            }
            else
            {
                _Log.Error("AutoScrollEnableDisable :: DeviceValueChanged :  Verification value is Null");
                return;
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null && eventArgs.Item.Name == "EnableGasStdVolCalcs")
            {
                // Control OBJECT
                IControl ppVar = _DeviceWidget.GetControl("PPVariables");
            }
        }
        #endregion Public Methods
    }
}
