/*
 * Launches the ExternalPressureTempWidget use case as a widget popup, deactivating the host widget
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
	/// Implementation for ExtTemporPressureOperation.
	/// </summary>
	internal class ExtTemporPressureOperation : OperationBase
	{

		public ExtTemporPressureOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Logs and returns false for a null Device. Otherwise true signals only that the widget
		/// was reactivated, not how the launch went.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("ExtTemporPressureOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("ExternalPressureTempWidget", SOLRELIO.Common.PopupType.Widget);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
