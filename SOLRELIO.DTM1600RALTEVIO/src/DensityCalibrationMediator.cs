/*
 * Shows or hides a control that depends on the sensor type by reading SensorTypeCode from the
 * device. The data item added and device value changed handlers each issue the same priority-1
 * asynchronous read. The callback passes 0 as hide and 1 as show to ShoworThirdFourthButton, which
 * acts on "MeterTemp" in "DiagnosticVariablesTrendWidget" and on "ThirdFourthLayout" in any other
 * widget. Other parsed codes leave visibility untouched.
 */
using System;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
	/// <summary>
	/// class DensityCalibrationMediator
	/// </summary>
	internal class DensityCalibrationMediator : WidgetMediatorBase
	{
		#region Constructor

		/// <summary>
		/// DensityCalibrationMediator
		/// </summary>
		/// <param name="name"></param>
		/// <param name="dataConfiguration"></param>
		public DensityCalibrationMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
			: base(name, dataConfiguration, widgetDefinition, logger)
		{
			this._Log = logger;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// DeviceValueChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);

			// Checked before the read because the read goes through Device.
			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("DensityCalibrationMediator :: DeviceValueChanged : Verification value is NULL");
				return;
			}

			ItemCollection itemCollPV = new ItemCollection();
			itemCollPV.Add(new Item("SensorTypeCode"));
			// Visibility changes in the callback once the response arrives, not in the body of
			// this handler.
			this._DeviceWidget.Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 1 }, itemCollPV, delegate(ReadResponse readResponse)
			{
				ItemValueResultCollection resultCol = readResponse.ResultCollection;
				// A null or empty result collection is ignored without a log, while a result
				// lacking SensorTypeCode or holding a null value is logged.
				if (resultCol != null && resultCol.Count > 0)
				{
					if (!resultCol.Contains("SensorTypeCode") || resultCol["SensorTypeCode"].Value == null)
					{
						this._Log.Error("DensityCalibrationMediator :: DeviceValueChanged : resultCol is Null");
						return;
					}

					int index;
					// The TryParse result is not checked, so text that does not parse leaves index
					// at 0 and hides the control, just as code 0 does.
					int.TryParse(resultCol["SensorTypeCode"].Value.ToString(), out index);

					switch (index)
					{
						case 0:
							ShoworThirdFourthButton(false);
							break;
						case 1:
							ShoworThirdFourthButton(true);
							break;
						default:
							break;
					}
				}
			});
		}

		/// <summary>
		/// DataItemAdded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
		{
			base.DataItemAdded(sender, eventArgs);

			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("DensityCalibrationMediator :: DataItemAdded : Verification value is NULL");
				return;
			}

			ItemCollection itemCollPV = new ItemCollection();
			itemCollPV.Add(new Item("SensorTypeCode"));
			// Same read as in DeviceValueChanged, so the controls are set when items are added,
			// before any value change.
			this._DeviceWidget.Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 1 }, itemCollPV, delegate(ReadResponse readResponse)
			{
				ItemValueResultCollection resultCol = readResponse.ResultCollection;
				if (resultCol != null && resultCol.Count > 0)
				{
					if (!resultCol.Contains("SensorTypeCode") || resultCol["SensorTypeCode"].Value == null)
					{
						this._Log.Error("DensityCalibrationMediator :: DataItemAdded : resultCol is Null");
						return;
					}

					int index;
					int.TryParse(resultCol["SensorTypeCode"].Value.ToString(), out index);

					switch (index)
					{
						case 0:
							ShoworThirdFourthButton(false);
							break;
						case 1:
							ShoworThirdFourthButton(true);
							break;
						default:
							break;
					}
				}
			});
		}

		/// <summary>
		/// ShoworThirdFourthButton
		/// </summary>
		/// <param name="condition"></param>
		private void ShoworThirdFourthButton(bool condition)
		{
			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("DensityCalibrationMediator :: ShoworThirdFourthButton : Verification value is NULL");
				return;
			}

			// The trend widget toggles only the MeterTemp control, and every other widget toggles
			// the ThirdFourthLayout group.
			if (this._DeviceWidget.Name == "DiagnosticVariablesTrendWidget")
			{
				IControl controlThirdSensorType = this._DeviceWidget.GetControl("MeterTemp");

				if (controlThirdSensorType == null)
				{
					this._Log.Error("DensityCalibrationMediator :: ShoworThirdFourthButton : MeterTemp value is NULL");
					return;
				}

				if (controlThirdSensorType != null)
				{
					controlThirdSensorType.Visible = condition;
				}
			}
			else
			{
				//Enable or Disable the third and fourth sensor types
				IControl controlThirdFourthButton = this._DeviceWidget.GetControl("ThirdFourthLayout");

				//Enable or Disable the third and fourth sensor types
				if (controlThirdFourthButton != null)
				{
					// A missing layout is passed over without a log, unlike the MeterTemp case.
					controlThirdFourthButton.Visible = condition;
				}
			}
		}

		#endregion
	}
}
