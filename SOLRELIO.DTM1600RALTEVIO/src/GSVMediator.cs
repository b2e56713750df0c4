namespace SOLRELIO.DTM1600RALTEVIO
{
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Client;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using NLog;

    /// <summary>
    /// GSVMediator which will handle the GSVWidget events
    /// </summary>
    internal class GSVMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Constructor GSVMediator
        /// </summary>
        /// <param name="name">Name of the mediator</param>
        /// <param name="dataConfiguration">Handle the IWidgetController class instance</param>
        /// <param name="widgetDefinition">handle the WidgetDefinition class instance</param>
        /// <param name="logger">Logger used by the mediator</param>
        public GSVMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #region Public Methods

        /// <summary>
        /// Handle the change of data value of gas standard volume by user
        /// </summary>
        /// <param name="sender">represent the sender of activity which is raised the event</param>
        /// <param name="eventArgs">represent the class instance which can contains the value of device active data value</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler is skipped too when the widget, device or changed item is missing.
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null)
            {
                _Log.Error("GSVMediator :: UserValueChanged : verification value is NULL");
                return;
            }
            // Read before the base handler runs, but it is the same item the base call may update,
            // so its value is checked after.
            DataItem enableGasStdVolCalcs = this._DeviceWidget.GetItem("EnableGasStdVolCalcs");

            // Provided to set the default behaviour of UserValueChanged
            base.UserValueChanged(sender, eventArgs);
            // Without a readable enable flag the dependent fields keep their current state;
            // nothing is switched.
            if (enableGasStdVolCalcs == null || enableGasStdVolCalcs.Value == null)
            {
                _Log.Error("GSVMediator :: UserValueChanged : EnumDataItem value NULL");
                return;
            }
            // Fields are disabled only when the change is to the enable flag itself and it is now
            // false; any other item change re-enables them, even if the flag is false.
            if (eventArgs.Item.Name == "EnableGasStdVolCalcs" && !Convert.ToBoolean(enableGasStdVolCalcs.Value))
            {
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "GSVDensityRef", "GSVFlowCutOff", "GSVFlowRateUnitCode", "DensityUnitCode", "VolumeRateFactor" });
                _Log.Debug(string.Format("GSVMediator :: UserValueChanged : {0} value is FALSE", eventArgs.Item.Name));
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "GSVDensityRef", "GSVFlowCutOff", "GSVFlowRateUnitCode", "DensityUnitCode", "VolumeRateFactor" });
                _Log.Debug(string.Format("GSVMediator :: UserValueChanged : {0} value is TRUE", eventArgs.Item.Name));
            }
        }

        #endregion

    }
}
