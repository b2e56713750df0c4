/*
 * Launches the ConcentrationMeasureWidgetSet use case as a widget popup, deactivating the host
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
	/// Implementation for Concentrationmeasurement.
	/// </summary>
	internal class ConcentrationMeasureOperation : OperationBase
	{

		public ConcentrationMeasureOperation(IWidgetController deviceDataConfiguration, Logger logger)
			: base(deviceDataConfiguration, logger)
		{
		}


		/// <summary>
		/// Logs and returns false when Device is null. Otherwise the result says only whether a
		/// widget was present to reactivate.
		/// </summary>
		public bool Execute()
		{
			if (this.Device == null)
			{
				_Log.Error("ConcentrationMeasureOperation :: Execute : Device is Null");
				return false;
			}

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.DeactivateWidget();
			}

			this.Device.LaunchUseCase("ConcentrationMeasureWidgetSet", SOLRELIO.Common.PopupType.Widget);

			if (_DeviceWidget != null && _DeviceWidget.Widget != null)
			{
				_DeviceWidget.Widget.ActivateWidget();
				return true;
			}

			return false;
		}

	}
}
