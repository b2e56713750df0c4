/*
 * Relabels the PressureUnitCode select control on every device value change, whichever item
 * changed. The label follows PressureMeasurementType: a value of "0" uses the
 * res_PressureUnitGauge resource string, and any other value uses res_PressureUnitAbsolute. A
 * missing control, resource provider, item or value leaves the label as it is.
 */
using System.Text;
using System.Windows.Threading;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionGDMBL
{
    internal class PressureUnitLabel : WidgetMediatorBase, IWidgetMediator
    {
        public PressureUnitLabel(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Called for every reported item, not only the pressure items, so the label is
            // recomputed on each change notification.
            SetLabel("PressureUnitCode");            
        }

        private void SetLabel(string name)
        {
            if (_DeviceWidget == null)
                return;
            SelectControl pressureUnitSelectControl = _DeviceWidget.GetControl("PressureUnitCode") as SelectControl;
            EnumDataItem pressureMeasTypeEnum = _DeviceWidget.GetItem("PressureMeasurementType") as EnumDataItem;
            if (_DeviceWidget == null || _DeviceWidget.ResourceProvider ==null || pressureMeasTypeEnum == null || pressureMeasTypeEnum.Value ==null || pressureUnitSelectControl ==null)
                return;
            string pressureMeasurementTypeChange = pressureMeasTypeEnum.Value.ToString();
            // Compared in string form: "0" gives the gauge label, and every other non-null value
            // gives the absolute label.
            if (pressureMeasurementTypeChange == "0")
            {
                pressureUnitSelectControl.SetLabel(_DeviceWidget.ResourceProvider.GetString("res_PressureUnitGauge"));
            }
            else
            {
                pressureUnitSelectControl.SetLabel(_DeviceWidget.ResourceProvider.GetString("res_PressureUnitAbsolute"));
            }
        }
    }
}
