/*
 * Launches the AOCCalibrationMethod use case as a method popup, with the host widget deactivated
 * before the launch and reactivated after it.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using System.Windows;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO;

	/// <summary>
	/// Implementation for AOCCalibrationOperation.
	/// </summary>
	internal class AOCCalibrationOperation : OperationBase
	{
		public AOCCalibrationOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Returns false without launching when Device is null. After the launch it returns true
		/// only if a widget existed to reactivate, and false otherwise.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("AOCCalibrationOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("AOCCalibrationMethod", SOLRELIO.Common.PopupType.Method);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
