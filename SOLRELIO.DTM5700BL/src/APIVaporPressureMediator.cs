/*
 * Shows either a vapor pressure control or an API reference pressure control, or neither, each
 * time a device value changes. After the base handler runs, it reads the table type, pressure
 * compensation and software revision items from the widget. Only when all three have values, the
 * mediator has a Device and both controls exist does it choose what to show. Vapor pressure
 * appears only on revision 13 or later, for one of six listed table types, with compensation set
 * to 1. Those listed types with compensation not 1 hide both controls, and every other case shows
 * the reference pressure control.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Feature;
using SOLRELIO.Controls;

using Utilities = SOLRELIO.Util;
using DepCommon = SOLRELIO.Common;
using DepControls = SOLRELIO.Controls;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using DepPackageMethods = SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700BL
{
    class APIVaporPressureMediator : DepPackageMethods.WidgetMediatorBase
    {
        
        public APIVaporPressureMediator(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, Utilities.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // The rest of the handler reads items and controls through _DeviceWidget, so without
            // it nothing changes and nothing is logged.
            if (_DeviceWidget == null)
                return;

            DL.DataItem pressureCompensationItem = _DeviceWidget.GetItem("PressureCompensation");
            DL.DataItem apiTableTypeItem = _DeviceWidget.GetItem("api_ctl_table_type");
            DL.DataItem modelSoftwareRevision = _DeviceWidget.GetItem("Model700SoftwareRevision");
            // If any item or its value is missing, or there is no Device, one error is logged and
            // both controls keep their current visibility.
            if (apiTableTypeItem == null || apiTableTypeItem.Value == null || pressureCompensationItem == null || pressureCompensationItem.Value == null || Device == null || modelSoftwareRevision == null || modelSoftwareRevision.Value == null)
            {
                _Log.Error("APIVaporPressureMediator :: DeviceValueChanged : Item value is NULL");
                return;
            }
            // The control named "api_ref_pressure" is held in apiRefPressure. It is the field
            // shown whenever vapor pressure is not.
            UI.IControl apiRefPressure = _DeviceWidget.GetControl("api_ref_pressure");
            UI.IControl vaporPressure = _DeviceWidget.GetControl("VaporPressure");

            // A missing control ends the handler without logging, unlike the missing-item case
            // above.
            if (vaporPressure == null || apiRefPressure == null)
                return;

            // Both values go through Convert.ToInt16 and are then widened to int, so they must fit
            // the 16-bit range to reach the switch.
            int apiTableType = Convert.ToInt16(apiTableTypeItem.Value);
            int pressureCompentationValue = Convert.ToInt16(pressureCompensationItem.Value);
            int modelSoftVersion;
            // The revision is parsed from its string form, so a value like "13.1" fails TryParse
            // and takes the else branch, which shows the reference pressure.
            if (int.TryParse(modelSoftwareRevision.Value.ToString(), out modelSoftVersion))
            {
                // Example: revision 13, table type 53 and compensation 1 show vapor pressure;
                // revision 12 with the same values shows reference pressure instead.
                if (modelSoftVersion >= 13)
                {
                    switch (apiTableType)
                    {
                        case 53:
                        case 69:
                        case 85:
                        case 101:
                        case 117:
                        case 133:
                            // Any other compensation value, such as 0 or 2, hides both controls
                            // for these table types.
                            if (pressureCompentationValue == 1)//1 is enabled
                            {
                                vaporPressure.Visible = true;
                                apiRefPressure.Visible = false;
                            }
                            else
                            {
                                vaporPressure.Visible = false;
                                apiRefPressure.Visible = false;
                            }
                            break;
                        // A table type not listed, such as 54, shows reference pressure whatever
                        // the compensation value is.
                        default:
                            vaporPressure.Visible = false;
                            apiRefPressure.Visible = true; break;
                    }
                }
                else
                {
                    apiRefPressure.Visible = true;
                    vaporPressure.Visible = false; 
                }
            }
            else
            {
                apiRefPressure.Visible = true;
                vaporPressure.Visible = false;
            }


            }
    }

}
