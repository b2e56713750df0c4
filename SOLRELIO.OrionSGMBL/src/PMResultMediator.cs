/*
 * Shows whether the petroleum measurement feature is enabled. During initialization it asks the
 * device for the PetroleumMeasurementFeature_Hart item without blocking. When the reply arrives,
 * it puts the enabled or disabled resource text into the PMEnableDisableResult text block. If the
 * widget is gone, the reply is empty, or the result collection is null, the label is left
 * unchanged.
 */
using System;
using System.Text;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.Controls;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    internal class PMResultMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Initializations

        public PMResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }
               public override void Initialize()
        {
            base.Initialize();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("PetroleumMeasurementFeature_Hart"));

            // The delegate runs when the read completes. By then the widget may have changed, so
            // it checks the widget, the device and the response again before using them.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                {
                    return;
                }
                if (readResponse.ResultCollection != null)
                {
                    // The value is converted with Convert.ToBoolean. True picks res_APIAppsEnable,
                    // and false picks res_APIAppsDisable.
                    string resString = (Convert.ToBoolean(readResponse.ResultCollection["PetroleumMeasurementFeature_Hart"].Value)) ? "res_APIAppsEnable" : "res_APIAppsDisable";
                    SetDisplayText(resString);
                }
            }
            );
        }

        /// <summary>
        /// Takes a resource key, not display text. The key is resolved through the widget's
        /// resource provider, and nothing is shown if the control is not a StaticTextBlock.
        /// </summary>
        private void SetDisplayText(string text)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            StaticTextBlock ctr = _DeviceWidget.GetControl("PMEnableDisableResult") as StaticTextBlock;
            if (ctr != null)
            {
                ctr.SetLabelText(_DeviceWidget.ResourceProvider.GetString(text));
            }
        }
        #endregion

        
    }
}
