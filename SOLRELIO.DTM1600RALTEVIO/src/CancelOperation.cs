/*
 * Closes and then disposes the popup window that the widget controller holds under the key
 * "myWindow", and reports success.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
	using SOLRELIO.DeviceUI;
	using System.Windows;
	using SOLRELIO.UI;
	using SOLRELIO.DTM;

	using NLog;

	/// <summary>
	/// Implementation for CancelOperation .
	/// </summary>
	internal class CancelOperation : OperationBase
	{
		public CancelOperation(IWidgetController deviceDataConfiguration, Logger logger) :
			 base(deviceDataConfiguration, logger)
		{
			
		}
		/// <summary>
		/// Returns true unconditionally once the window has been closed and disposed.
		/// </summary>
		public bool Execute()
		{
			DTMPopupWindow popup = _DeviceWidget.GetObject("myWindow") as DTMPopupWindow;
			popup.Close();
			popup.Dispose();
			return true;

		}
	}
}
