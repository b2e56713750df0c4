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
    /// Mediator used to display the enabled status of Petroleum Measurement mapping to the properties section.
    /// </summary>
    internal class EnableDisablePMMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the EnableDisablePMMediator class.
        /// </summary>
        /// <param name="name">Name unqiue to device and loop.</param>
        /// <param name="dataConfiguration">The WidgetController instance</param>
        /// <param name="widgetDefinition">The WidgetDefinition.</param>
        /// <param name="logger">logger reference</param>
        public EnableDisablePMMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Read the status of PM from the device and sets the status for PM.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Without a device widget there is nothing to read, so the "API" object and the label
            // stay unset.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("PetroleumMeasurementFeature_Hart"));
            DiagnosticInfoCollection deviceDiagnosticInfos = null;
            // The read is synchronous, so Initialize blocks until the device answers; diagnostic
            // infos are received but not used.
            ItemValueResultCollection itemValueResults = _DeviceWidget.Device.ReadSync(new OperationContext { Priority = 0 }, itemsToRead, out deviceDiagnosticInfos);
            if (itemValueResults != null)
            {
                ItemValueResult itemValueResult = itemValueResults["PetroleumMeasurementFeature_Hart"];
                // A missing or null value leaves both the "API" object and the label untouched,
                // rather than showing them as disabled.
                if (itemValueResult != null && itemValueResult.Value != null)
                {
                    /*Bind the value to the Tag*/
                    bool apiFeatureEnabled = Convert.ToBoolean(itemValueResult.Value);
                    // The flag is stored under "API" so other widgets can bind to it, even when no
                    // label control exists.
                    _DeviceWidget.SetObject("API", apiFeatureEnabled);
                    StaticTextBlock enableDisableWidget = _DeviceWidget.GetControl("PMEnableDisable") as StaticTextBlock;

                    if (enableDisableWidget != null)
                    {
                        // For example, a value of 1 shows the text for "res_AppsEnable", and 0
                        // shows the text for "res_AppsDisable".
                        string descriptiontext = apiFeatureEnabled ? "res_AppsEnable" : "res_AppsDisable";
                        enableDisableWidget.SetLabelText(_DeviceWidget.ResourceProvider.GetString(descriptiontext));
                    }
                }
            }
        }
    }
}
