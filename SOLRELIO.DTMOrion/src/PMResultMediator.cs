using System;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Mediator used to check Petroleum Measurement Feature identified or not.
    /// </summary>
    internal class PMResultMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the PMResultMediator class.
        /// </summary>
        /// <param name="name">Unqiue name.</param>
        /// <param name="dataConfiguration">The WidgetController instance.</param>
        /// <param name="widgetDefinition">The WidgetDefinition.</param>
        /// <param name="logger">logger reference</param>
        public PMResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Sets display text to widget if Petroleum Measurement is enabled or Disabled.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("PetroleumMeasurementFeature_Hart"));
            // The read is asynchronous, so the label is set later on the callback; the widget is
            // checked again there because it may have been torn down.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                {
                    return;
                }

                // The overall status is not checked; a null value converts to false and shows the
                // disabled text.
                if (readResponse.ResultCollection != null)
                {
                    // The indexer result is used without a null check, so the value must be
                    // present in the collection.
                    bool pmEnabledKey = Convert.ToBoolean(readResponse.ResultCollection["PetroleumMeasurementFeature_Hart"].Value);
                    string displayText = pmEnabledKey ? "res_APIAppsEnable" : "res_APIAppsDisable";
                    this.SetDisplayText(displayText);
                }
            });
        }

        /// <summary>
        /// Set display text to Measurement Model widget.
        /// </summary>
        /// <param name="text">text to be set in the widget</param>
        private void SetDisplayText(string text)
        {
            // The check is repeated here because the callback may run after the widget or device
            // is gone.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            StaticTextBlock statusWidget = _DeviceWidget.GetControl("PMEnableDisableResult") as StaticTextBlock;
            if (statusWidget != null)
            {
                statusWidget.SetLabelText(_DeviceWidget.ResourceProvider.GetString(text));
            }
        }
    }
}
