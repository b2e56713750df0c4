/*
 * Keeps three dependent settings in a device widget enabled or disabled to match their controlling
 * switches. Device-originated and user-originated changes to any of the three switches run the
 * same EnableDisableControls pass. That pass rereads all three switch items from the widget
 * instead of using the value carried by the event. The switches are handled in a fixed order, and
 * a missing switch item or value stops the pass, so the dependents after it keep their previous
 * state.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.DTM;



namespace SOLRELIO.DTM1600RALTEVIO {
	public class AutoScrollEnableDisable : WidgetMediatorBase {

		public AutoScrollEnableDisable(string name, SOLRELIO.UI.IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
			: base(name, dataConfiguration, widgetDefinition, logger) {
			_Log = logger;
		}

		/// <summary>
		/// Calls the base handler first, then reacts only to the three switch names; any other
		/// item, or a null event, item or name, falls through to the error log.
		/// </summary>
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs) {
			base.DeviceValueChanged(sender, eventArgs);
			if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null) {
				// The contrast checkbox is handled for both device changes and user changes.
				if (eventArgs.Item.Name == "EnableDisplayAutoScroll" || eventArgs.Item.Name == "EnableLDOAlarmScreenPassword" || eventArgs.Item.Name == "AutomaticDisplayContrastEnable") {
					EnableDisableControls();
					return;
				}

			}
			_Log.Error("AutoScrollEnableDisable :: DeviceValueChanged :  Verification value is Null");
		}

		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs) {
			base.UserValueChanged(sender, eventArgs);
			if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null) {
				if (eventArgs.Item.Name == "EnableDisplayAutoScroll" || eventArgs.Item.Name == "EnableLDOAlarmScreenPassword" || eventArgs.Item.Name == "AutomaticDisplayContrastEnable") {
					EnableDisableControls();
					return;
				}
			}
			_Log.Error("AutoScrollEnableDisable :: UserValueChanged :  Verification value is Null");
		}

		/// <summary>
		/// Each switch value goes through Convert.ToInt16, so a Boolean true becomes 1 and false
		/// becomes 0 before the comparisons below.
		/// </summary>
		private void EnableDisableControls() {
			if (_DeviceWidget == null) {
				_Log.Error("AutoScrollEnableDisable :: EnableDisableControls : DeviceWidget is NUll");
				return;
			}
			SOLRELIO.Data.DataItem autoScrollDataItem = _DeviceWidget.GetItem("EnableDisplayAutoScroll");
			SOLRELIO.Data.DataItem ldoAlarmDataItem = _DeviceWidget.GetItem("EnableLDOAlarmScreenPassword");

			if (autoScrollDataItem != null && autoScrollDataItem.Value != null) {
				// Auto-scroll off (0) disables the scroll rate; any nonzero value enables it.
				if (System.Convert.ToInt16(autoScrollDataItem.Value) == 0) {
					_DeviceWidget.DisableItem("DisplayAutoScrollRate");
				} else {
					_DeviceWidget.EnableItem("DisplayAutoScrollRate");
				}
			} else {
				_Log.Error("AutoScrollEnableDisable :: EnableDisableControls : AutoScrollDataItem value is NULL");
				return;
			}

			if (ldoAlarmDataItem != null && ldoAlarmDataItem.Value != null) {
				if (System.Convert.ToInt16(ldoAlarmDataItem.Value) == 0) {
					_DeviceWidget.DisableItem("OfflineDisplayMenuPassword");
				} else {
					_DeviceWidget.EnableItem("OfflineDisplayMenuPassword");
				}
			} else {
				_Log.Error("AutoScrollEnableDisable :: EnableDisableControls : LDOAlarmDataItem value is NULL");
				return;
			}

			SOLRELIO.Data.DataItem autoDisplayCheckBoxnDataItem = _DeviceWidget.GetItem("AutomaticDisplayContrastEnable");

			if (autoDisplayCheckBoxnDataItem != null && autoDisplayCheckBoxnDataItem.Value != null) {
				// This check runs the other way from the two above: automatic contrast on (1)
				// disables manual LOIContrast, while 0 or any other value enables it.
				if (System.Convert.ToInt16(autoDisplayCheckBoxnDataItem.Value) == 1) {
					_DeviceWidget.DisableItem("LOIContrast");
				} else {
					_DeviceWidget.EnableItem("LOIContrast");
				}
			} else {
				_Log.Error("AutoScrollEnableDisable :: EnableDisableControls : AutomaticDisplayContrastEnable value is NULL");
				return;
			}
		}
	}
}
