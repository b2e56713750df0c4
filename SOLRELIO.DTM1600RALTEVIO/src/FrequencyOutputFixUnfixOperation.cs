/*
 * Launches the widget set for frequency output 1 or 2 as a widget popup, deactivating the host
 * widget before the launch and reactivating it after.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO.Common;
	using SOLRELIO;

	/// <summary>
	/// Implementation for FrequencyOutputFixUnfixOperation.
	/// </summary>
	internal class FrequencyOutputFixUnfixOperation : OperationBase
	{

		public FrequencyOutputFixUnfixOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Returns false for a null Device or a missing widget, and true once the widget has been
		/// reactivated.
		/// </summary>
		public override bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("FrequencyOutputFixUnfixOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			// Only the exact value "FrequencyOutput2FixUnfix" selects output 2, and every other
			// value falls through to the output 1 widget set.
			if (this.OperationDefinition.Value == "FrequencyOutput2FixUnfix")
			{
				this.Device.LaunchUseCase("FixFrequencyOutput2WidgetSet", SOLRELIO.Common.PopupType.Widget);
			}
			else
			{
				this.Device.LaunchUseCase("FixFrequencyOutput1WidgetSet", SOLRELIO.Common.PopupType.Widget);
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
