/*
 * On every device value change, reads the enumerated item "api_ctl_table_type" and swaps which of
 * two controls is visible. For the six listed codes "VapourPressure" is shown and
 * "api_ref_pressure" is hidden, and for any other value it is the reverse. A missing widget,
 * device, item or control is logged and leaves visibility as it was.
 */
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
	/// <summary>
	/// class APITableEMediator
	/// </summary>
	internal class APITableEMediator : WidgetMediatorBase
	{
		#region Constructor

		/// <summary>
		/// APITableEMediator
		/// </summary>
		/// <param name="name"></param>
		/// <param name="dataConfiguration"></param>
		public APITableEMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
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
			// Base handling runs first, then the visibility check runs on every change, whichever
			// item changed.
			base.DeviceValueChanged(sender, eventArgs);

			this.APITableEMethod();

		}

		/// <summary>
		///  APITableEMethod
		/// </summary>
		private void APITableEMethod()
		{
			if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
			{
				this._Log.Error("APITableEMediator :: APITableEMethod : DeviceWidget or Device is Null");
				return;
			}

			// The as cast yields null both when the item is absent and when it is not an
			// EnumDataItem, and either case ends in the error log below.
			EnumDataItem apiTable = this._DeviceWidget.GetItem("api_ctl_table_type") as EnumDataItem;

			if (apiTable == null || apiTable.Value == null)
			{
				this._Log.Error("APITableEMediator :: APITableEMethod : apiTable or apiTable value or is null.");
				return;
			}

			// Codes are compared as the text of Value: 69 hides api_ref_pressure and shows
			// VapourPressure, while 70 does the reverse.
			if (apiTable.Value.ToString() == "53" || apiTable.Value.ToString() == "69" ||
				apiTable.Value.ToString() == "85" || apiTable.Value.ToString() == "101" ||
				apiTable.Value.ToString() == "117" || apiTable.Value.ToString() == "133")
			{
				HideOrShowLabel("api_ref_pressure", false);
				HideOrShowLabel("VapourPressure", true);
			}
			else
			{
				HideOrShowLabel("api_ref_pressure", true);
				HideOrShowLabel("VapourPressure", false);
			}

		}

		/// <summary>
		/// HideOrShowLabel
		/// </summary>
		/// <param name="name"></param>
		/// <param name="status"></param>
		private void HideOrShowLabel(string name, bool status)
		{
			if (this._DeviceWidget == null || string.IsNullOrEmpty(name))
			{
				this._Log.Error("APITableEMediator :: HideOrShowLabel : DeviceWidget is Null");
				return;
			}

			IControl verificationLabel = this._DeviceWidget.GetControl(name);

			if (verificationLabel == null)
			{
				this._Log.Error("APITableEMediator :: HideOrShowLabel :verification value is NULL");
				return;
			}

			// true shows the control and false hides it, and each call touches only the one named
			// control.
			verificationLabel.Visible = status;
		}

		#endregion
	}
}
