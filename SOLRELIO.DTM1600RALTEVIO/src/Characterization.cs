/*
 * Shows or hides the MeterTemp button according to the device's SensorTypeCode. Every device-side
 * or user-side value change triggers an asynchronous read of SensorTypeCode. The read response
 * only confirms that a value came back. The visibility decision itself uses the SensorTypeCode
 * item held in the widget's bindable collection.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;
using NLog;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
	public class Characterization : WidgetMediatorBase, IWidgetMediator
	{

		public Characterization(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) :
			base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			// The visibility check runs after the base handler, so the base processing of the
			// change has already been applied when the read is issued.
			HideButton();
		}
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			HideButton();
		}

		private void HideButton()
		{
            
			ItemCollection readItem = new ItemCollection();
			readItem.Add(new Item("SensorTypeCode"));
			// The read is only issued when a widget and device exist; otherwise the button keeps
			// its current visibility.
			if (_DeviceWidget != null && _DeviceWidget.Device != null)
			{
				// The callback can run after the widget is torn down, which is why _DeviceWidget
				// is re-checked inside it.
				_DeviceWidget.Device.ReadAsync(new OperationContext(), readItem, delegate (ReadResponse readResponse)
				{
					if (_DeviceWidget == null || readResponse == null || readResponse.ResultCollection == null || readResponse.ResultCollection.Count == 0)
					{
                        _Log.Error("Characterization :: HideButton : value is Null");
						return;
					}
					ItemValueResult readResult = readResponse.ResultCollection["SensorTypeCode"];
					if (_DeviceWidget != null && readResult != null && readResult.Value != null)
					{
						DataItemCollection dataCollection = (_DeviceWidget as WidgetController).BindableItemCollection;
						if (dataCollection == null)
						{
                            _Log.Error("Characterization :: HideButton : SensorTypeCode value is Null");
							return;
						}

						EnumDataItem dataitem = dataCollection["SensorTypeCode"] as EnumDataItem;
                        IControl controlInstance = _DeviceWidget.GetControl("MeterTemp");
						ButtonControl button = controlInstance as ButtonControl;
						// Missing the enum item or its value logs an error and leaves visibility
						// unchanged.
						if (dataitem == null || dataitem.Value == null)
						{
                            _Log.Error("Characterization :: HideButton : SensorTypeCode value is Null");
							return;
						}
						// Convert.ToUInt16 throws for values outside 0 to 65535 or for values that
						// cannot be converted, so the callback stops there.
						int sensorTypeCode = Convert.ToUInt16(dataitem.Value);
						if (controlInstance != null)
						{
							if (button != null)
							{
								// Only code 1 shows the button; for example 1 gives Visible true,
								// while 0 or 2 give Visible false. Controls that are not
								// ButtonControl are left untouched.
								if (sensorTypeCode == 1)
								{
									controlInstance.Visible = true;
									return;
								}
								else
								{
									controlInstance.Visible = false;
									return;
								}
							}
						}
						else
						{
							_Log.Error("Characterization :: HideButton : MeterTemp is Null");
							return;
						}
					}
					else
					{
                        _Log.Debug("Characterization :: HideButton : Failed to get MeterTemp value");
					}
				});
			}
		}
	}
}
