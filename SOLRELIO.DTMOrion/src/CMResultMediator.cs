using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Mediator used to check Concentration Measurement Feature is supported or not.
    /// </summary>
    internal class CMResultMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the CMResultMediator class.
        /// </summary>
        /// <param name="name">Name unqiue to device and loop</param>
        /// <param name="dataConfiguration">The WidgetController instance</param>
        /// <param name="widgetDefinition">The WidgetDefinition</param>
        /// <param name="logger">logger reference</param>
        public CMResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }
            
        /// <summary>
        /// Invoke to set display text based on the Concentration Measurement Applications like Supported or Not supported
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("ConcentrationMeasurementFeature_Hart"));
            // The read is asynchronous, so the label is set later on the callback; the widget is
            // checked again there because it may have been torn down.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                {
                    return;
                }

                // The overall status is not checked; a result that is present with a null value
                // converts to false and shows the disabled text.
                if (readResponse.ResultCollection != null)
                {
                    // The indexer result is used without a null check, so the value must be
                    // present in the collection.
                    bool cmfEnabledKey = Convert.ToBoolean(readResponse.ResultCollection["ConcentrationMeasurementFeature_Hart"].Value);
                    string displayText = cmfEnabledKey ? "res_ConMeasAppsEnable" : "res_ConMeasAppsDisable";
                    SetDisplayText(displayText);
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

            StaticTextBlock statusWidget = _DeviceWidget.GetControl("CMEnableDisableResult") as StaticTextBlock;
            if (statusWidget != null)
            {
                statusWidget.SetLabelText(_DeviceWidget.ResourceProvider.GetString(text));
            }
        }
    }
}
