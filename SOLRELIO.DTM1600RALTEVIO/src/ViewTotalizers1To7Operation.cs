/*
 * Switches the device view to the widget set for totalizers 1 to 7. The current widget is
 * deactivated before the use case is launched and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewTotalizers1To7Operation class
    /// </summary>
    class ViewTotalizers1To7Operation : OperationBase
    {

        /// <summary>
        /// Constructor of ViewTotalizers1To7Operation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public ViewTotalizers1To7Operation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of ViewTotalizers1To7Operation 
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // If the inherited Device is missing, the method logs and returns false, leaving the
            // widget as it was.
            if (Device == null)
            {
                _Log.Error("ViewTotalizers1To7Operation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("ViewTotalizers1To7WidgetSet");
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // Reached only when no widget was present to reactivate, even though the use case
            // above was launched.
            return false;
        }
    }
}
