using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Enables FrequencyOutputMode and removes its "Single" choice only when output channels B and
    /// C both have assignment 1; otherwise it disables the item and puts "Single" back.
    /// </summary>
    class FrequencyOutputModeMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The CH B SGMNT
        /// </summary>
        private readonly string CHBASGMNT = "OutputChannelBTypeAssignment";

        /// <summary>
        /// The CH C SGMNT
        /// </summary>
        private readonly string CHCASGMNT = "OutputChannelCTypeAssignment";

        /// <summary>
        /// The FREQOPMODE
        /// </summary>
        private readonly string FREQOPMODE = "FrequencyOutputMode";

        /// <summary>
        /// The specified value SINGLE
        /// </summary>
        private readonly string SINGLE = "Single";

        public FrequencyOutputModeMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Performs processing operations after read items.
        /// </summary>
        /// <param name="source">The source object that raises the event.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // It runs after every read and after subscribing, so the item follows the channel
            // assignments whichever of the two events comes last.
            EnableorDisableFreqOutputMode();
        }

        /// <summary>
        /// Performs processing operations after the widget subscribes to the device.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.SubscriptionEvent"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            EnableorDisableFreqOutputMode();
        }

        /// <summary>
        /// Enables or disables the frequency output mode.
        /// </summary>
        private void EnableorDisableFreqOutputMode()
        {
            if (Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            // The assignments are read from the device cache as ints; the only value tested is 1.
            int channelBAssignment = Device.ReadValue<int>(CHBASGMNT);
            int channelCAssignment = Device.ReadValue<int>(CHCASGMNT);

            EnumDataItem enumDataItem = _DeviceWidget.GetItem(FREQOPMODE) as EnumDataItem;
            if (enumDataItem == null)
            {
                return;
            }

            // When "Single" is not defined in the enumeration at all, nothing changes and only an
            // error is logged.
            EnumItem enumItem = enumDataItem.GetEnumItem(SINGLE);
            if (enumItem != null)
            {
                if (channelCAssignment == 1 && channelBAssignment == 1)
                {
                    _DeviceWidget.EnableItem(FREQOPMODE);
                    // The Contains checks keep repeated calls from adding or removing "Single"
                    // twice.
                    if (enumDataItem.Enumeration.Contains(enumItem))
                    {
                        enumDataItem.RemoveEnumItem(enumItem);
                    }
                }
                else
                {
                    _DeviceWidget.DisableItem(FREQOPMODE);
                    if (!enumDataItem.Enumeration.Contains(enumItem))
                    {
                        // The literal is added here instead of the SINGLE field; both hold
                        // "Single".
                        enumDataItem.AddEnumItem("Single");
                    }
                }
            }
            else
            {
                _Log.Error("FrequencyOutputModeMediator :: EnableorDisableFreqOutputMode : Verification value is NULL");
            }
        }
    }
}
