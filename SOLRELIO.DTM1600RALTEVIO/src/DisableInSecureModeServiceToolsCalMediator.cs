using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using NLog;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// DisableInSecureModeServiceToolsCalMediator
    /// </summary>
    class DisableInSecureModeServiceToolsCalMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DisableInSecureModeServiceToolsCalMediator class.
        /// </summary>
        /// <param name="name">Name of this DisableInSecureModeServiceToolsCalMediator.</param>
        /// <param name="dataConfiguration">The data configuration corresponding to the DisableInSecureModeServiceToolsCalMediator.</param>
        /// <param name="widgetDefinition">The widget definition corresponding to the DisableInSecureModeServiceToolsCalMediator.</param>
        /// <param name="logger">Instance of Logger.</param>
        public DisableInSecureModeServiceToolsCalMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// This method is used to handle the after subscribe event.
        /// </summary>
        /// <param name="sender">The value of the sender</param>
        /// <param name="eventArgs">The value of the eventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DisableInSecureModeServiceToolsCalMediator :: DeviceValueChanged : _DeviceWidget or Device value is Null");
                return;
            }

            // Unlike the other write-protect mediator, this one leaves zero calibration alone and
            // handles only the AOC and density calibration controls.
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            if (writeProtect == null || writeProtect.Value == null)
            {
                _Log.Error("DisableInSecureModeServiceToolsCalMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }

            byte writeProtectModeEnabled;
            // Parsing as a byte means "01" and "1" both lock the controls, but a value outside 0
            // to 255 or non-numeric text leaves them unchanged.
            if (!byte.TryParse(writeProtect.Value.ToString(), out writeProtectModeEnabled))
            {
                _Log.Error("DisableInSecureModeServiceToolsCalMediator :: DeviceValueChanged : Failed to convert the value");
                return;
            }

            // Any parsed value other than 1 enables both calibration controls.
            if (writeProtectModeEnabled == 1)
            {
                EnableOrDisableControl("AOCCalibration", false);
                EnableOrDisableControl("DensityCalibration", false);
            }
            else
            {
                EnableOrDisableControl("AOCCalibration", true);
                EnableOrDisableControl("DensityCalibration", true);
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// This method is used to enable or disable controls.
        /// </summary>
        /// <param name="controlName">The value of the controlName</param>
        /// <param name="value">The value of the value</param>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            // GetControl runs before the null check on _DeviceWidget, so the check there does not
            // guard this call.
            IControl control = _DeviceWidget.GetControl(controlName);
            // A missing control is logged and skipped so the other calibration control is still
            // set.
            if (control == null || _DeviceWidget == null)
            {
                _Log.Error("DisableInSecureModeServiceToolsCalMediator :: EnableOrDisableControl : control or _DeviceWidget is NULL");
                return;
            }

            control.Enabled = value;
        }
        #endregion Private Methods
    }
}
