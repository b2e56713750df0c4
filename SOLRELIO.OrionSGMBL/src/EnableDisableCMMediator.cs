using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Concentration Measurements
    /// </summary>
    internal class EnableDisableCMMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableDisableCMMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public EnableDisableCMMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// This method is the key method which will be called
        /// when Widget created.  All initialization and item preparation
        /// should be done here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return;
            }

            ItemCollection collection = new ItemCollection();
            collection.Add(new Item("ConcentrationMeasurementFeature_Hart"));

            DiagnosticInfoCollection diagnostics;
            ItemValueResultCollection result = this._DeviceWidget.Device.ReadSync(
                new OperationContext() { Priority = 1, SessionID = this._DeviceWidget.SessionID }, collection, out diagnostics);

            if (result != null)
            {
                ItemValueResult item = result["ConcentrationMeasurementFeature_Hart"];
                if (item != null && item.Value != null)
                {
                    bool enabled = Convert.ToBoolean(item.Value);
                    // The flag is stored under "CM" so that other parts of the widget can look it
                    // up.
                    this._DeviceWidget.SetObject("CM", enabled);
                    StaticTextBlock control = this._DeviceWidget.GetControl("CMEnableDisable") as StaticTextBlock;
                    if (null != control)
                    {
                        // Both texts are resource keys that are resolved through the
                        // ResourceProvider.
                        string text = enabled ? "res_AppsEnable"  : "res_AppsDisable";
                        control.SetLabelText(this._DeviceWidget.ResourceProvider.GetString(text));
                    }
                }
            }
        }
    }
}
