/*
 * Sets the label of the PressureUnitCode select control to either the gauge or the absolute
 * pressure unit text, chosen by the PressureMeasurementType enum item. Every device value change
 * passes through the base handler and then re-runs SetLabel, whatever item the change names.
 * SetLabel reads both the control and the item from the widget and fetches the label text from the
 * widget's resource provider.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;


    #endregion
    #region HouseKeeping Methods
    internal class PressureUnitLabel : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public PressureUnitLabel(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            //Device value changed event will be called whenever device value is changed.
            SetLabel("PressureUnitCode");
        }

        #region HouseKeeping Methods
        /// <summary>
        /// Leaves the label unchanged unless the widget, its resource provider, a select control,
        /// and an EnumDataItem with a value are all present.
        /// </summary>
        private void SetLabel(string name)
        {
            if (_DeviceWidget is null)
            {
                return;
            }
            SelectControl control = _DeviceWidget.GetControl("PressureUnitCode") as SelectControl;
            DataItem compType = _DeviceWidget.GetItem("PressureMeasurementType");

            if (_DeviceWidget is not null && _DeviceWidget.ResourceProvider is not null && compType is EnumDataItem && (EnumDataItem)compType is not null && ((EnumDataItem)compType).Value is not null && control is not null)
            {


                // The comparison is on text: "0" selects the res_PressureUnitGauge string, and any
                // other value, such as 1, selects res_PressureUnitAbsolute.
                if (((EnumDataItem)compType).Value.ToString() == "0")
                {
                    control.SetLabel(_DeviceWidget.ResourceProvider.GetString("res_PressureUnitGauge"));
                }
                else
                {
                    control.SetLabel(_DeviceWidget.ResourceProvider.GetString("res_PressureUnitAbsolute"));
                }
            }
        }
        #endregion

    }
    #endregion
}
