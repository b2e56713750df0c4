/*
 * Launches the GSVMethod use case as a method popup, with the host widget deactivated before the
 * launch and reactivated after it.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;

	using NLog;

	/// <summary>
	/// Implementation for GasStandardVolOperation.
	/// </summary>
	internal class GasStandardVolOperation : OperationBase
	{
		public GasStandardVolOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}

		/// <summary>
		/// Logs and returns false when Device is null. Otherwise true means a widget was there to
		/// reactivate.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("GasStandardVolOperation : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("GSVMethod", SOLRELIO.Common.PopupType.Method);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}
	}
}
