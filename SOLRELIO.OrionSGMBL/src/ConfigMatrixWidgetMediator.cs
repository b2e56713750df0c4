/*
 * Keeps curve selectors in step with curve names. Whenever one of the six curve name items changes
 * on the device, it rebuilds the enum choices of the selector that belongs to the current widget.
 * That selector is ActiveCalculationCurve on the concentration measurement widget and
 * CurveConfigurationIndex on the matrix widget.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    internal partial class ConfigMatrixWidgetMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public ConfigMatrixWidgetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first, so the new name has already been handled before the
            // selector is refreshed.
            base.DeviceValueChanged(sender, eventArgs);


            // Only these six name items trigger a refresh. Any other item change ends after the
            // base handling.
            if( eventArgs.Item.Name == "Curve1Name_Str12" || eventArgs.Item.Name == "Curve2Name_Str12" || eventArgs.Item.Name == "Curve3Name_Str12" || eventArgs.Item.Name == "Curve4Name_Str12" || eventArgs.Item.Name == "Curve5Name_Str12" || eventArgs.Item.Name == "Curve6Name_Str12")
            {
                if (_DeviceWidget != null)
                {
                    // The two name checks are independent, and a widget with any other name gets
                    // no refresh.
                    if (_DeviceWidget.Name == "ConfigConcentrationMeasurementWidget")
                    {
                        RefreshEnumItems("ActiveCalculationCurve");
                    }
                    if (_DeviceWidget.Name == "ConfigMatrixWidget")
                    {
                        RefreshEnumItems("CurveConfigurationIndex");
                    }
                    
                }
            }
        }
    }
}
