/*
 * Launches the ConfigureMatrixWidgetSet use case as a widget popup, with the host widget
 * deactivated for the launch and reactivated afterward.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO.Common;
	using SOLRELIO;

	/// <summary>
	/// Implementation for ConfigureMatrixOperation.
	/// </summary>
	internal class ConfigureMatrixOperation : OperationBase
	{

		public ConfigureMatrixOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// A null Device is logged and returns false. Otherwise true means the widget was found and
		/// reactivated after the launch.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("ConfigureMatrixOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("ConfigureMatrixWidgetSet", SOLRELIO.Common.PopupType.Widget);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
