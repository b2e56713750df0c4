/*
 * Enables or disables the four gas standard volume calculation items according to the
 * EnableGasStdVolCalcs switch whenever the user changes any item on the widget. A missing widget,
 * device, event or edited item stops the handler before the base class runs, with an error log.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class GSVMediator : WidgetMediatorBase
    {
        #region Constructor / Destructor

        public GSVMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
                : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Public Methods
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null)
            {
                _Log.Error("GSVMediator :: UserValueChanged : verification value is NULL");
                return;
            }

            // The switch item is looked up before base.UserValueChanged, but its value is checked
            // afterwards, so the base handler still runs when the switch has no value.
            DataItem gsvCalEnableArgs = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
            base.UserValueChanged(sender, eventArgs);

            if (gsvCalEnableArgs == null || gsvCalEnableArgs.Value == null)
            {
                _Log.Error("GSVMediator :: UserValueChanged : EnumDataItem value NULL");
                return;
            }

            // Items are disabled whenever the switch reads false and enabled when it reads
            // true, whichever item was edited.
            if (!Convert.ToBoolean(gsvCalEnableArgs.Value))
            {
                _DeviceWidget.EnableOrDisableItems(false, "GSVDensityForCalculation", "GSVFlowCutOff", "GSVFlowRateUnitCode", "DensityUnitCode");
                // The log names the edited item, not the switch, e.g. editing GSVFlowCutOff while
                // the switch is off logs "GSVFlowCutOff value is FALSE".
                _Log.Debug(String.Format("GSVMediator :: UserValueChanged : {0} value is FALSE", eventArgs.Item.Name));
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, "GSVDensityForCalculation", "GSVFlowCutOff", "GSVFlowRateUnitCode", "DensityUnitCode");
                _Log.Debug(String.Format("GSVMediator :: UserValueChanged : {0} value is TRUE", eventArgs.Item.Name));
            }
        }
        #endregion
    }
}
