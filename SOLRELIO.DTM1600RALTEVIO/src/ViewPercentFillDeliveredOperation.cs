/*
 * Opens the percent-fill-delivered popup for the device, deactivating the current widget before
 * the launch and reactivating it afterwards.
 */
using System;

using NLog;

using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class ViewPercentFillDeliveredOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public ViewPercentFillDeliveredOperation(IWidgetController deviceDataConfiguration, NLog.Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute 
        /// </summary>
        /// <returns></returns>
        public Boolean Execute()
        {
            //Validation check for Device
            if (Device == null)
            {
                _Log.Error("ViewPercentFillDeliveredOperation :: Execute : Device is Null");
                return false;
            }

            // The widget is deactivated and reactivated only when it exists; without one the use
            // case still launches, but Execute returns false.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The use case name and the popup type share one identifier.
            Device.LaunchUseCase("PercentFillDeliveredWidgetSet", PopupType.PercentFillDeliveredWidgetSet);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                // Returns true only after the widget has been reactivated.
                return true;
            }

            return false;
        }
    }
}
