/*
 * Asks for confirmation before the web server type changes, and keeps that control's enabled state
 * in step with web server access. Before a write that contains WebServerType, the user is asked to
 * confirm. In both answers the pending WebServerType edit is cleared from the widget, and on
 * confirmation a DeviceReset write is also sent asynchronously. After a device value change, the
 * WebServerAccess item decides whether the WebServerType control can be edited.
 */
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO {
	public class WebServerTypeMediator : WidgetMediatorBase {

		public WebServerTypeMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
			: base(name, dataConfiguration, widgetDefinition, logger) {
		}

		public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs) {
			if (_DeviceWidget == null || eventArgs == null || eventArgs.ItemValueCollection == null) {
				_Log.Error("WebServerTypeMediator :: BeforeWriteItems : _DeviceWidget Or eventArgs Or eventArgs.ItemValueCollection is null.");
				return;
			}

			if (eventArgs.ItemValueCollection.Contains("WebServerType")) {

				// Yes/No dialog with the second button as default; the answer is returned from
				// this call before the method goes on.
				SOLRELIOMessageBoxResults result = _DeviceWidget.Device.ShowUserDialog("web_server_change_type_label", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2, false);

				if (result == SOLRELIOMessageBoxResults.No) {
					_DeviceWidget.ClearHotItem("WebServerType");

					if (_DeviceWidget.GetItem("WebServerType") == null) {
						_Log.Error("WebServerTypeMediator :: BeforeWriteItems : webSerTyp is null.");
						return;
					}
				} else {

					// The hot item is cleared on this path too, then DeviceReset is written as
					// true; the callback only logs a null widget or device or an error status.
					_DeviceWidget.ClearHotItem("WebServerType");

					SOLRELIO.Data.ItemValueCollection itemValueCollection = new SOLRELIO.Data.ItemValueCollection { new SOLRELIO.Data.ItemValue { Name = "DeviceReset", Value = true } };
					_DeviceWidget.Device.WriteAsync(new OperationContext(), itemValueCollection,
						new DeviceWriteCallback(
						delegate(WriteResponse writeResponse) {
							if (_DeviceWidget == null || Device == null) {
								_Log.Error("WebServerTypeMediator :: BeforeWriteItems : _DeviceWidget or Device is null.");
								return;
							}

							if (StatusCode.IsError(writeResponse.Status)) {
								_Log.Error("WebServerTypeMediator :: BeforeWriteItems : Failed to write the target value.");
								return;
							}
						}
					));
				}
			}

			// Runs whether or not WebServerType was in the write, bringing the widget's parent
			// window to the foreground.
			if (_DeviceWidget.ParentWindow != null) {
				System.IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
				DTMPopupWindow.SetForegroundWindow(hWnd);
			}
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs) {
			base.DeviceValueChanged(sender, eventArgs);
			if (_DeviceWidget == null) {
				_Log.Error("WebServerTypeMediator :: DeviceValueChanged : _DeviceWidget is null");
				return;
			}

			Boolean control;
			SOLRELIO.Data.DataItem webSerAccess = _DeviceWidget.GetItem("WebServerAccess");
			if (webSerAccess == null) {
				_Log.Error("WebServerTypeMediator :: DeviceValueChanged : webSerAccess is null");
				return;
			}

			// The value's text must be a Boolean literal such as True or false; text like 1 fails
			// here and leaves the control as it was.
			if (!Boolean.TryParse(webSerAccess.Value.ToString(), out control)) {
				_Log.Error("WebServerTypeMediator :: DeviceValueChanged : Failed to parse the value.");
				return;
			}
			SOLRELIO.UI.IControl webServerTypeControl = _DeviceWidget.GetControl("WebServerType");
			if (webServerTypeControl == null) {
				_Log.Error("WebServerTypeMediator :: DeviceValueChanged : Failed to parse the value.");
				return;
			}

			// The control is enabled exactly when access parses as true.
			webServerTypeControl.Enabled = (control == false) ? false : true;
		}
	}
}
