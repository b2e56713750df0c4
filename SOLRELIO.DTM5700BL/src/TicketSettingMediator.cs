/*
 * Sets the visibility of the print-start-numbers control and the transfer-ticket settings layout
 * from the world area code in a subscription response and two device feature licences.
 * AfterSubscribe parses the area code into a field that persists between calls and is 0 until a
 * value arrives.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class TicketSettingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        private ushort _WorldAreaCode;

        public TicketSettingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : _DeviceWidget is null");
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("WorldAreaCode"))
            {
                // An unparsable area code resets the field to 0, logs an error and returns before
                // either control changes.
                if (eventArgs.Response.ResultCollection.Contains("WorldAreaCode").ToString() != null && !ushort.TryParse((eventArgs.Response.ResultCollection["WorldAreaCode"].Value).ToString(), out _WorldAreaCode))
                {
                    _Log.Error("PrintTicketMediator :: AfterSubscribe : Result is false");
                    return;
                }

            }

            IControl printStart = _DeviceWidget.GetControl("print_start_numbers");
            IControl transferTicketSetting = _DeviceWidget.GetControl("TransferTicketSettingLayout");

            // If either control is missing, neither is updated.
            if (transferTicketSetting == null || printStart == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : transferTicketSetting or printStart or printCheckEnable or printTransfer is null");
                return;
            }



            //Discrete Batch
            if(_DeviceWidget.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && _DeviceWidget.Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
            {
                // Print start numbers need both licences and area code 0. For example, both
                // licences with area code 1 hides them.
                printStart.Visible = _WorldAreaCode == 0 ? true:false;
            }

            else
            {
                // Without both licences the start numbers are hidden. The transfer-ticket layout
                // below needs only the custody licence and area code 1, so when both licences are
                // present at most one of the two controls is visible.
                printStart.Visible = false;
            }

           
            //Custody Transfer
            transferTicketSetting.Visible = (_DeviceWidget.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed")
                                             && _WorldAreaCode == 1 )? true : false;
        }
    }
}
