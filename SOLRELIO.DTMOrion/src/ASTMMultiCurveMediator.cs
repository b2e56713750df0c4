/*
 * Toggles which viscosity-unit control the widget shows as device values change. When the item
 * named MatrixDataUnit arrives with a value, the mediator shows the dynamic viscosity units
 * control and hides the kinematic one if the value is 162. Any other value gets the reverse.
 */
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    ///  Mediator for ASTM Multi Curve 
    /// </summary>
    internal class ASTMMultiCurveMediator : WidgetMediatorBase
    {
        public ASTMMultiCurveMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        #region Method
        /// <inheritdoc/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first. The visibility switch happens only afterwards, and only
            // when the widget, both devices, the item and its value are all present.
            base.DeviceValueChanged(sender, eventArgs);
            if (_DeviceWidget is null || _DeviceWidget.Device is null || this.Device is null || eventArgs.Item is null || eventArgs.Item.Value is null)
            {
                return;
            }

            if (eventArgs.Item.Name == "MatrixDataUnit")
            {
                var viscosityDynamic = _DeviceWidget.GetControl("DEN_DynamicViscosityUnits");
                var viscosityKinematic = _DeviceWidget.GetControl("DEN_KinematicViscosityUnits");

                // Both controls must exist or neither is touched, so the pair is never left half
                // switched.
                if (viscosityDynamic is not null && viscosityKinematic is not null)
                {
                    // For example, 162 shows DEN_DynamicViscosityUnits, while 0 or any other
                    // number shows DEN_KinematicViscosityUnits instead.
                    int cellValue = Convert.ToInt32(eventArgs.Item.Value);

                    if (cellValue == 162)
                    {
                        _DeviceWidget.ShowControl(viscosityDynamic);
                        _DeviceWidget.HideControl(viscosityKinematic);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(viscosityDynamic);
                        _DeviceWidget.ShowControl(viscosityKinematic);
                    }
                }
            }
        }
        #endregion
    }
}
