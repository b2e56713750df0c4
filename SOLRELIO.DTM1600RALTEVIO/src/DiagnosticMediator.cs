/*
 * On each device value change, reads SensorTypeCode with a priority-1 asynchronous read. In the
 * callback it shows the "CaseTempValue" control for code 1 and hides it for code 0. Other parsed
 * codes leave it as it is, and text that does not parse counts as 0. A null widget or device, a
 * missing code or a missing control is logged.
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
	/// class DiagnosticMediator
	/// </summary>
	internal class DiagnosticMediator : WidgetMediatorBase
	{
		#region Constructor

		/// <summary>
		/// DiagnosticMediator
		/// </summary>
		/// <param name="name"></param>
		/// <param name="dataConfiguration"></param>
		public DiagnosticMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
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

			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("DiagnosticMediator :: DeviceValueChanged : Verification value is NULL");
				return;
			}

			ItemCollection itemCollPV = new ItemCollection();
			itemCollPV.Add(new Item("SensorTypeCode"));
			// Visibility is set in the callback after the response arrives, and a null or empty
			// result collection is dropped without a log.
			this._DeviceWidget.Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 1 }, itemCollPV, delegate(ReadResponse readResponse)
			{
				ItemValueResultCollection resultCol = readResponse.ResultCollection;
				if (resultCol != null && resultCol.Count > 0)
				{
					if (!resultCol.Contains("SensorTypeCode") || resultCol["SensorTypeCode"].Value == null)
					{
						this._Log.Error("DensityCalibrationMediator :: DeviceValueChanged : resultCol is Null");
						return;
					}

					int index;
					// The parse result is not checked, so unparsable text leaves index at 0 and
					// hides the control.
					int.TryParse(resultCol["SensorTypeCode"].Value.ToString(), out index);

					switch (index)
					{
						case 0:
							ShowHideControl(false);
							break;
						case 1:
							ShowHideControl(true);
							break;
						default:
							break;
					}
				}
			});
		}

		/// <summary>
		/// ShowHideControl
		/// </summary>
		/// <param name="condition"></param>
		private void ShowHideControl(bool condition)
		{
			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("DiagnosticMediator :: ShowHideControl : Verification value is NULL");
				return;
			}

			IControl caseTempControl = this._DeviceWidget.GetControl("CaseTempValue");

			// Only CaseTempValue is affected, and a missing control is logged rather than raising
			// an error.
			if (caseTempControl != null)
			{
				caseTempControl.Visible = condition;
			}
			else
			{
				this._Log.Error("DiagnosticMediator :: ShowHideControl : CaseTempValue value is NULL");
			}
		}

		#endregion
	}
}
