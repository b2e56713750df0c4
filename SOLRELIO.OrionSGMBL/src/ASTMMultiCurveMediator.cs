/*
 * Switches which viscosity unit control the device widget displays each time the device reports a
 * new MatrixDataUnit value. The mediator acts only on device value changes, after the base handler
 * has run. It does nothing until the widget, its device and the changed item's value all exist.
 * When both controls are found, exactly one of them stays visible after each update.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Client;


namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Shows either the dynamic or the kinematic viscosity unit control, depending on the matrix
    /// data unit.
    /// </summary>
    class ASTMMultiCurveMediator : WidgetMediatorBase
    {
        #region Constructors
        public ASTMMultiCurveMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// DeviceValue Changed.
        /// </summary>
        /// <param name="sender">source</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first, even when the guard below then returns.
            base.DeviceValueChanged(sender, eventArgs);

            // A null value returns here before Convert.ToInt32 runs, since that call would turn
            // null into 0 and show the kinematic control.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null || eventArgs.Item == null || eventArgs.Item.Value == null)
            {
                return;
            }
            // Changes to any other item leave the viscosity controls untouched.
            if (eventArgs.Item.Name == "MatrixDataUnit")
            {
                IControl viscosityDynamic = _DeviceWidget.GetControl("DEN_DynamicViscosityUnits");
                IControl viscosityKinematic = _DeviceWidget.GetControl("DEN_KinematicViscosityUnits");

                // If either control is missing, neither is shown or hidden.
                if (viscosityDynamic != null && viscosityKinematic != null)
                {
                    // Data unit 162 shows the dynamic unit control; every other value shows the
                    // kinematic one.
                    if (Convert.ToInt32(eventArgs.Item.Value) == 162)
                    {
                        _DeviceWidget.ShowControl(viscosityDynamic);
                        _DeviceWidget.HideControl(viscosityKinematic);
                    }
                    else
                    {
                        // A unit value of 161 or 163, for example, lands here and shows the
                        // kinematic control.
                        _DeviceWidget.HideControl(viscosityDynamic);
                        _DeviceWidget.ShowControl(viscosityKinematic);
                    }
                }
            }
        }
        #endregion Methods

    }
}
