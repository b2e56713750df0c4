using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using NLog;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// DisableInSecureModeMediator
    /// </summary>
    class DisableInSecureModeMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DisableInSecureModeMediator class.
        /// </summary>
        /// <param name="name">Name of this DisableInSecureModeMediator.</param>
        /// <param name="dataConfiguration">The data configuration corresponding to the DisableInSecureModeMediator.</param>
        /// <param name="widgetDefinition">The widget definition corresponding to the DisableInSecureModeMediator.</param>
        /// <param name="logger">Instance of Logger.</param>
        public DisableInSecureModeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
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
                _Log.Error("DisableInSecureModeMediator :: DeviceValueChanged : _DeviceWidget or Device value is Null");
                return;
            }

            // The write-protect code is taken from the widget's cached item, so the state applies
            // only once that item has a value.
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            if (writeProtect == null || writeProtect.Value == null)
            {
                _Log.Error("DisableInSecureModeMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }

            // Only the text "1" locks the controls; any other value, including "01", enables them.
            if (writeProtect.Value.ToString() == "1")
            {
                // The zero, AOC and density calibration controls are locked together while the
                // device is write-protected.
                EnableOrDisableControl("zeroCalibration", false);
                EnableOrDisableControl("AOCCalibration", false);
                EnableOrDisableControl("DensityCalibration", false);
            }
            else
            {
                EnableOrDisableControl("zeroCalibration", true);
                EnableOrDisableControl("AOCCalibration", true);
                EnableOrDisableControl("DensityCalibration", true);
            }
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// This method is used to enable or disable controls.
        /// </summary>
        /// <param name="controlName">The value of the control name</param>
        /// <param name="value">The value of the value</param>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            // GetControl is called before the null check on _DeviceWidget, so that check cannot
            // prevent a null dereference here.
            IControl control = _DeviceWidget.GetControl(controlName);
            // A missing control is logged and skipped, leaving the other calibration controls to
            // be set.
            if (control == null || _DeviceWidget == null)
            {
                _Log.Error("DisableInSecureModeMediator :: EnableOrDisableControl : control or _DeviceWidget is NULL");
                return;
            }

            control.Enabled = value;
        }
        #endregion Private Methods
    }
}
