/*
 * Sets the start-calibration prompt to match the calibration gas that is currently selected.
 * During initialization it finds the StartCalibrationMessage control through the controller passed
 * to the constructor, reads the three gas flags, and replaces the label text with the resource
 * string for the first flag that is set.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionSGMBL
{
    class CalibrationGasMsgMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Kept from the constructor so that Initialize can reach controls, values and resources;
        /// when it is null, Initialize stops right after the base initialization.
        /// </summary>
        private IWidgetController _Controller;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="controller"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public CalibrationGasMsgMediator(string name, IWidgetController controller, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, controller, widgetDefinition, logger)
        {
            _Log = logger;
            _Controller = controller;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            StaticTextBlock label = null;
            if (_Controller == null)
                return;

            _Log.Info("Entering : CalibrationGasMsgMediator Initialize()");

            //Check the calibration gas order
            IControl control = _Controller.GetControl("StartCalibrationMessage");

            // A missing control, or one that is not a StaticTextBlock, leaves label null, and the
            // method then ends without reading the flags.
            if (control != null)
            {
                label = control as StaticTextBlock;
            }

            if (label != null)
            {

                // Convert.ToBoolean turns a null value into false, so an unset flag counts as not
                // selected.
                bool isLowGas = Convert.ToBoolean(_Controller.GetValue("CalGasLow"));
                bool isMedGas = Convert.ToBoolean(_Controller.GetValue("CalGasMed"));
                bool isHighGas = Convert.ToBoolean(_Controller.GetValue("CalGasHigh"));

                // Low is checked before medium, and medium before high, so if CalGasLow and
                // CalGasHigh are both true the low-gas text wins; with no flag set, the label
                // keeps its existing text.
                if (isLowGas)
                {
                    label.SetLabelText(_Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGL"));
                }
                else if (isMedGas)
                {
                    label.SetLabelText(_Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGM"));
                }
                else if (isHighGas)
                {
                    label.SetLabelText(_Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGH"));
                }
            }

        }
    }
}
