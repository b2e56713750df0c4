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
    internal class CMResultMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CMResultMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public CMResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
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
            this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), collection, delegate(ReadResponse readResponse)
            {
                if ((null == this._DeviceWidget) || (null == this._DeviceWidget.Device) || (null == readResponse))
                {
                    return;
                }

                if(readResponse.ResultCollection != null)
                {
                    // A null value converts to false, so a missing value shows the disabled text.
                    // A result collection without this item is not guarded here.
                    bool value = Convert.ToBoolean(readResponse.ResultCollection["ConcentrationMeasurementFeature_Hart"].Value);
                    string textValue = value ? "res_ConMeasAppsEnable" : "res_ConMeasAppsDisable";
                    this.SetDisplayText(textValue);
                }
                
            });
        }

        /// <summary>
        /// Change the display text about the concentration measurement status
        /// </summary>
        /// <param name="text"> The value wanted to display</param>
        private void SetDisplayText(string text)
        {
            // The widget is checked again because this runs from the asynchronous callback.
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return;
            }
            StaticTextBlock control = this._DeviceWidget.GetControl("CMEnableDisableResult") as StaticTextBlock;
            if (control != null)
            {
                control.SetLabelText(this._DeviceWidget.ResourceProvider.GetString(text));
            }
        }
    }
}
