/*
 * Enables the NSG water reference temperature and density items only for the alternate enhanced
 * density modes, and disables them for the other four listed modes. Initialize and AfterSubscribe
 * each read EnhancedDensityMode from the device. If the read status is good and a value came back,
 * they pass it to EnableDisableVariables. Repeating the read after subscription applies the item
 * state again each time a subscription event arrives.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Diagnostics;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrion
{
    internal class ReferenceConditionMediator : WidgetMediatorBase
    {

        public ReferenceConditionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }

        public override void Initialize()
        {
            // The read is issued only after base.Initialize has run.
            base.Initialize();
            ItemCollection itemToRead = new ItemCollection();
            itemToRead.Add(new Item("EnhancedDensityMode"));
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemToRead, delegate (ReadResponse readResponse)
            {
                //1.Checking Null Refernce
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    return;
                // A bad status or a missing value leaves both items in the state they already had.
                if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                    {
                        // Convert.ToUInt16 throws when the value is outside 0 to 65535 or cannot
                        // be converted.
                        EnableDisableVariables(Convert.ToUInt16(readResponse.ResultCollection["EnhancedDensityMode"].Value));
                    }
                }
            });

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Same read and handling as Initialize, repeated on every subscription event after the
            // base handling.
            base.AfterSubscribe(sender, eventArgs);
            ItemCollection itemToRead = new ItemCollection();
            itemToRead.Add(new Item("EnhancedDensityMode"));
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemToRead, delegate (ReadResponse readResponse)
            {
                //1.Checking Null Refernce
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    return;
                if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                    {
                        EnableDisableVariables(Convert.ToUInt16(readResponse.ResultCollection["EnhancedDensityMode"].Value));
                    }
                }
            });
        }

        void EnableDisableVariables(ushort value)
        {
            // For example, Std_NSG disables both items and Std_NSGAlt enables them; a mode outside
            // the eight listed changes nothing.
            switch (value)
            {
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_LCars:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_BS_N:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_N:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.Std_NSG:
                    _DeviceWidget.DisableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                    break;

                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_LCars_Alt:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_BS_NAlt:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.NSG_NAlt:
                case (ushort)DTMOrionProcessConstants.EnhancedDensityOption.Std_NSGAlt:
                    _DeviceWidget.EnableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                    break;
             }

        }
    }
}
