/*
 * Wizard page for the 4 mA output reading step that builds a TrimHelper on entry and uses it on
 * widget close and on cancel to fix the primary output at 0, with cancel then routing the wizard
 * to CancelFlow.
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
	#region Class : StartOrion4mAOutputActualPage

	internal class StartOrion4mAOutputActualPage : MethodPage
	{
		#region Fields

		/// <summary>
		/// Set only in Enter; WidgetClosing and OnCancel use it without a null check, so Enter has
		/// to run first.
		/// </summary>
		TrimHelper _TrimHelper;
		#endregion

		#region Constructors

		public StartOrion4mAOutputActualPage(ILogger logger)
			: base(logger)
		{
			_Log = logger;
		}

		#endregion

		#region Methods : Enter

		public override void Enter()
		{
			base.Enter();
			_TrimHelper = new TrimHelper(base.Controller, _Log);
		}
		#endregion

		#region Methods : WidgetClosing

		public override void WidgetClosing()
		{
			base.WidgetClosing();

			_TrimHelper.FixUnFixPrimaryMA(0, (fix4Result) =>
			{
				_Log.Debug("StartOrion4mAOutputActualPage :: WidgetClosing : UnFixing the Value to 0" + fix4Result);
			});

		}
		#endregion

		#region Methods : OnCancel

		public override void OnCancel(LoadCancelCallback callback)
		{
			// Unlike the other pages, buttons are not disabled here; the path swap to CancelFlow
			// and the cancel callback wait for the fix callback.
			_TrimHelper.FixUnFixPrimaryMA(0, (fixResult) =>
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
