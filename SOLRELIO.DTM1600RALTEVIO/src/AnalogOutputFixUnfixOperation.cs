/*
 * Launches one of three mA output loop-test widget sets, chosen by the operation definition's
 * value, with the host widget deactivated around the launch.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using SOLRELIO.UI;
	using NLog;
	using SOLRELIO.Common;
	using SOLRELIO;

	/// <summary>
	/// Implementation for AnalogOutputFixUnfixOperation.
	/// </summary>
	internal class AnalogOutputFixUnfixOperation : OperationBase
	{

		public AnalogOutputFixUnfixOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Returns false for a null Device or a missing widget, and true once the widget is
		/// reactivated.
		/// </summary>
		public override bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("AnalogOutputFixUnfixOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			// Maps the value to its widget set, so "mAOutput2LoopTest" launches
			// "mAOutput2LoopTestWidgetSet". Any other value launches nothing, yet the widget is
			// still reactivated and true is returned.
			switch (this.OperationDefinition.Value)
			{
				case "mAOutput1LoopTest":
						this.Device.LaunchUseCase("mAOutput1LoopTestWidgetSet", SOLRELIO.Common.PopupType.Widget);
						break;
				case "mAOutput2LoopTest":
						this.Device.LaunchUseCase("mAOutput2LoopTestWidgetSet", SOLRELIO.Common.PopupType.Widget);
						break;
				case "mAOutput3LoopTest":
						this.Device.LaunchUseCase("mAOutput3LoopTestWidgetSet", SOLRELIO.Common.PopupType.Widget);
						break;			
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
