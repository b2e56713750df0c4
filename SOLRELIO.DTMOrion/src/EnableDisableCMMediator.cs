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
    /// Mediator used to display the Enabled status of the attribute mapping Concentration Measurement in Flash configuration.
    /// </summary>
    internal class EnableDisableCMMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the EnableDisableCMMediator class.
        /// </summary>
        /// <param name="name">Name unqiue to device and loop.</param>
        /// <param name="dataConfiguration">The WidgetController instance.</param>
        /// <param name="widgetDefinition">The WidgetDefinition.</param>
        /// <param name="logger">logger reference</param>
        public EnableDisableCMMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Read the Concentration Measurement Application status and sets the data accordingly.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Without a device widget there is nothing to read, so the "CM" object and the label
            // stay unset.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("ConcentrationMeasurementFeature_Hart"));
            DiagnosticInfoCollection deviceDiagnosticInfos = null;
            // The synchronous read blocks Initialize until the device answers; diagnostic infos
            // are not used.
            ItemValueResultCollection itemValueResults = _DeviceWidget.Device.ReadSync(new OperationContext { Priority = 0 }, itemsToRead, out deviceDiagnosticInfos);
            if (itemValueResults != null)
            {
                ItemValueResult itemValueResult = itemValueResults["ConcentrationMeasurementFeature_Hart"];
                // A missing or null value leaves both the "CM" object and the label untouched,
                // rather than showing them as disabled.
                if (itemValueResult != null && itemValueResult.Value != null)
                {
                    /*Bind the value to the Tag*/
                    bool cmfKeyEnabled = Convert.ToBoolean(itemValueResult.Value);
                    // The flag is stored under "CM" for binding, even when no label control
                    // exists.
                    _DeviceWidget.SetObject("CM", cmfKeyEnabled);
                    StaticTextBlock enableDisableWidget = _DeviceWidget.GetControl("CMEnableDisable") as StaticTextBlock;

                    if (enableDisableWidget != null)
                    {
                        // For example, a value of 1 shows the text for "res_AppsEnable", and 0
                        // shows the text for "res_AppsDisable".
                        string descriptiontext = cmfKeyEnabled ? "res_AppsEnable" : "res_AppsDisable";
                        enableDisableWidget.SetLabelText(_DeviceWidget.ResourceProvider.GetString(descriptiontext));
                    }
                }
            }
        }
    }
}
