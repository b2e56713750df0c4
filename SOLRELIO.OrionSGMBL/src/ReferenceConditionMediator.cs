/*
 * Enables or disables the two water reference items according to the device's EnhancedDensityMode.
 * Initialize and AfterSubscribe issue the same asynchronous read of that single item, so the state
 * is set when the page starts and again after each subscription. The read callback converts the
 * mode and passes it to EnableDisableVariables, which switches both items together.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    class ReferenceConditionMediator : WidgetMediatorBase
    {
        #region Constructors
        public ReferenceConditionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("EnhancedDensityMode"));

            // The callback runs after the read completes and may find the widget gone, so it
            // checks again. A bad status, missing results or a null mode value leaves the items as
            // they are.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }

                if (readResponse != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null
                    && readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                {
                    // Convert.ToUInt16 throws OverflowException for a negative mode or one above
                    // 65535.
                    EnableDisableVariables(Convert.ToUInt16(readResponse.ResultCollection["EnhancedDensityMode"].Value));
                }
            });
        }

        /// <summary>
        /// After Subscribe.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">Event Arguments</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            //initial read to hide controls in the method
            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("EnhancedDensityMode"));

            // This is the same read as in Initialize. Repeating it after each subscription
            // reapplies the state from the current device value.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }

                if (readResponse != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null
                    && readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                {
                    EnableDisableVariables(Convert.ToUInt16(readResponse.ResultCollection["EnhancedDensityMode"].Value));
                }
            });
        }

        /// <summary>
        /// Enable Disable Variables.
        /// </summary>
        /// <param name="value">number</param>
        void EnableDisableVariables(ushort value)
        {
            // Odd modes 1, 3, 5 and 7 disable both items, and even modes 2, 4, 6 and 8 enable
            // them. Mode 0, or any mode above 8, leaves them unchanged. Example: mode 6 enables
            // CurveNSGWaterRefTemp and CurveNSGWaterRefDensity.
            switch (value)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                    _DeviceWidget.DisableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                    break;
                case 2:
                case 4:
                case 6:
                case 8:
                    _DeviceWidget.EnableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                    break;
            }
        }
        #endregion
    }
}
