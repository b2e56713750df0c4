/*
 * Launches the "APIReferralSetupMethod" use case as a main popup while the calling widget is
 * switched off. Execute checks for a device, deactivates the widget if there is one, launches the
 * use case, then reactivates the widget.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class APIReferralSetupOperation : OperationBase
    {
        public APIReferralSetupOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("APIReferralSetupOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();


            // Nothing from the launch is examined, so the result below depends only on whether a
            // widget exists to reactivate.
            this.Device.LaunchUseCase("APIReferralSetupMethod", PopupType.Main);


            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
