/*
 * Wizard page for the completion step of the trim method that only handles cleanup: on widget
 * close and on cancel a new TrimHelper fixes the primary output at 0, and cancel then routes the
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
	#region Class : trim1MethodCompletePage

	internal class trim1MethodCompletePage : MethodPage
	{
		#region Constructors

		public trim1MethodCompletePage(ILogger logger)
			: base(logger)
		{
			_Log = logger;
		}

		#endregion

		#region Methods : WidgetClosing

		public override void WidgetClosing()
		{
			base.WidgetClosing();

			// A fresh helper is made here because this page keeps no helper field; the fix result
			// is only logged.
			TrimHelper trimHelper = new TrimHelper(base.Controller, _Log);
			trimHelper.FixUnFixPrimaryMA(0, (fixresult) =>
			{
				_Log.Debug("trim1MethodCompletePage :: WidgetClosing : UnFixing the Value to 0" + fixresult);
			});

		}
		#endregion

		#region Methods : OnCancel

		public override void OnCancel(LoadCancelCallback callback)
		{
			TrimHelper trimHelper = new TrimHelper(base.Controller, _Log);
			// The aborted flag, path swap to CancelFlow and cancel callback all run after the fix
			// request answers; buttons are not disabled first.
			trimHelper.FixUnFixPrimaryMA(0, (fixresult) =>
			{
				_Log.Debug("trim1MethodCompletePage :: OnCancel : UnFixing the Value to 0" + fixresult);
				base.Wizard.IsMethodAborted = false;
				base.Wizard.RemoveCurrentMethodPath();
				base.Wizard.AddMethodPath("CancelFlow");
				callback();
			});
		}
		#endregion

	}
	#endregion
}
