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
    /// Widget Mediator for Petroleum Measurement status
    /// </summary>
    internal class EnableDisablePMMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableDisablePMMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public EnableDisablePMMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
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
            collection.Add(new Item("PetroleumMeasurementFeature_Hart"));

            DiagnosticInfoCollection diagnostics;
            // Priority 1 and the widget's session are passed with the read; diagnostics are not
            // examined.
            ItemValueResultCollection result = this._DeviceWidget.Device.ReadSync(
                new OperationContext() { Priority = 1, SessionID = this._DeviceWidget.SessionID }, collection, out diagnostics);

            if (result != null)
            {
                ItemValueResult item = result["PetroleumMeasurementFeature_Hart"];
                if (item != null && item.Value != null)
                {
                    // The flag is stored under "API" so that other parts of the widget can look it
                    // up.
                    bool isAPI = Convert.ToBoolean(item.Value);
                    this._DeviceWidget.SetObject("API", isAPI);
                    StaticTextBlock control = this._DeviceWidget.GetControl("PMEnableDisable") as StaticTextBlock;
                    if (null != control)
                    {
                        // Both texts are resource keys that are resolved through the
                        // ResourceProvider.
                        string text = isAPI ? "res_AppsEnable" : "res_AppsDisable";
                        control.SetLabelText(this._DeviceWidget.ResourceProvider.GetString(text));
                    }
                }
            }
        }
    }
}
