/*
 * Launches the AlertSimulationWidget use case as a widget popup, deactivating the host widget
 * first and reactivating it afterward.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO.Common;
	using SOLRELIO;

	/// <summary>
	/// Implementation for AlertSimOperation.
	/// </summary>
	internal class AlertSimOperation : OperationBase
	{

		public AlertSimOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// A null Device is logged and yields false before anything is touched. The launch result
		/// is not inspected, so true means only that the widget was reactivated.
		/// </summary>
		public override bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("AlertSimOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("AlertSimulationWidget", SOLRELIO.Common.PopupType.Widget);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
