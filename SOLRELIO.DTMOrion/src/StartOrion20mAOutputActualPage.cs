/*
 * Wizard page for the 20 mA output reading step that only adds cleanup: closing the widget or
 * cancelling asks a new TrimHelper to fix the primary output at 0, and cancelling then routes the
 * wizard to CancelFlow.
 */
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using LoadCancelCallback = SOLRELIO.UI.LoadCancelCallback;

namespace SOLRELIO.DTMOrion
{
	#region Class : StartOrion20mAOutputActualPage

	internal class StartOrion20mAOutputActualPage : MethodPage
	{
		#region Constructors

		public StartOrion20mAOutputActualPage(ILogger logger)
			: base(logger)
		{
			_Log = logger;
		}

		#endregion

		#region Methods : WidgetClosing

		public override void WidgetClosing()
		{
			base.WidgetClosing();

			// A fresh helper is made on each call because this page keeps no helper field.
			TrimHelper trimHelper = new TrimHelper(base.Controller, _Log);
			trimHelper.FixUnFixPrimaryMA(0, (fix4Result) =>
			{
				_Log.Debug("StartOrion20mAOutputActualPage :: WidgetClosing : UnFixing the Value to 0" + fix4Result);
			});

		}
		#endregion

		#region Methods : OnCancel

		public override void OnCancel(LoadCancelCallback callback)
		{
			if (base.Wizard != null)
			{
				Wizard.SetButtonState(MethodPageButtonState.Disabled);
			}

			TrimHelper trimHelper = new TrimHelper(base.Controller, _Log);
			// The method path change and the cancel callback run only inside the fix callback,
			// after the request to fix at 0 has answered.
			trimHelper.FixUnFixPrimaryMA(0, (fixResult) =>
			{
				Wizard.IsMethodAborted = false;
				Wizard.RemoveCurrentMethodPath();
				Wizard.AddMethodPath("CancelFlow");
				callback();

			});

		}
		#endregion

	}
	#endregion
}
