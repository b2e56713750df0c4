/*
 * Launches the FlowingDensityWidget use case as a method popup, with the host widget deactivated
 * around the launch.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO.Common;
	using SOLRELIO;

	/// <summary>
	/// Implementation for FlowingDensityOperation.
	/// </summary>
	internal class FlowingDensityOperation : OperationBase
	{
		public FlowingDensityOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Logs and returns false when Device is null. Otherwise it returns true if the widget
		/// could be reactivated afterward, else false.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("FlowingDensityOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("FlowingDensityWidget", SOLRELIO.Common.PopupType.Method);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
