/*
 * Lets the frequency output mode be chosen only when output channels B and C are both assigned
 * type 1. The overrides for reading items and for subscribing both run the same check. It reads
 * both assignments from the device, then either enables FrequencyOutputMode and removes its Single
 * choice, or disables it and puts Single back.
 */
using System;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FrequencyOutputModeMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// These are the item names used by the check; SINGLE is the name of the enum choice that
        /// is removed or restored.
        /// </summary>
        private readonly string CHBASGMNT = "OutputChannelBTypeAssignment";
        private readonly string CHCASGMNT = "OutputChannelCTypeAssignment";
        private readonly string FREQOPMODE = "FrequencyOutputMode";
        private readonly string SINGLE = "Single";
        public FrequencyOutputModeMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger) : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            EnableorDisableFreqOutputMode();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            EnableorDisableFreqOutputMode();
        }

        private void EnableorDisableFreqOutputMode()
        {
            if (base.Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            int channelBType = base.Device.ReadValue<int>(CHBASGMNT);
            int channelCType = base.Device.ReadValue<int>(CHCASGMNT);
            EnumDataItem frequencyOutput = _DeviceWidget.GetItem(FREQOPMODE) as EnumDataItem;
            if (frequencyOutput == null)
            {
                return;
            }
            // When GetEnumItem yields nothing for Single, neither the enabled state nor the
            // choices change, and an error is logged.
            EnumItem singleOption = frequencyOutput.GetEnumItem(SINGLE);
            if (singleOption != null)
            {
                // For example, B = 1 and C = 1 enables the item without Single, while B = 1 and C
                // = 2 disables it with Single present.
                if (channelCType == 1 && channelBType == 1)
                {
                    _DeviceWidget.EnableItem(FREQOPMODE);
                    // The Contains checks keep repeated calls from removing or adding Single
                    // twice.
                    if (frequencyOutput.Enumeration.Contains(singleOption))
                    {
                        frequencyOutput.RemoveEnumItem(singleOption);
                    }
                }
                else
                {
                    _DeviceWidget.DisableItem(FREQOPMODE);
                    if (!frequencyOutput.Enumeration.Contains(singleOption))
                    {
                        frequencyOutput.AddEnumItem(SINGLE);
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
