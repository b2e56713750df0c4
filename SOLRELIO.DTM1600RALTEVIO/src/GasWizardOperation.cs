/*
 * Launches the APMGSVMethod use case as a method popup, deactivating the host widget first and
 * reactivating it afterward.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;

	using NLog;

	/// <summary>
	/// Implementation for GasWizardOperation.
	/// </summary>
	internal class GasWizardOperation : OperationBase
	{
		public GasWizardOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}

		/// <summary>
		/// A null Device is logged and gives false. After the launch, the result reflects only
		/// whether a widget was reactivated.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("GasWizardOperation : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("APMGSVMethod", SOLRELIO.Common.PopupType.Method);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}
	}
}
