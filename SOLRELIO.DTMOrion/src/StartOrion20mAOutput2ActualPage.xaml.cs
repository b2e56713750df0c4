/*
 * Handles closing and cancelling for the wizard page that follows the 20 mA trim step. Both paths
 * call TrimHelper.FixUnfixSecondaryMA with 0, using a helper made for that call. On cancel, the
 * wizard changes path only after the helper reports back, so CancelFlow is queued before the
 * caller's callback runs.
 */
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    using System.Windows.Controls;

    internal class StartOrion20mAOutput2ActualPage : MethodPage
    {
        #region Constructor
        public StartOrion20mAOutput2ActualPage(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }
        #endregion

        #region Public Methods

        public override void WidgetClosing()
        {
            base.WidgetClosing();

            TrimHelper trimHelper = new TrimHelper(this.Controller, this._Log);
            trimHelper.FixUnfixSecondaryMA(0,
              delegate(bool result)
              {
              });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (base.Wizard != null)
            {
                // The buttons stay disabled until the asynchronous helper call finishes and its
                // callback below switches the wizard's path.
                base.Wizard.SetButtonState(MethodPageButtonState.None);
            } 
            TrimHelper trimHelper = new TrimHelper(this.Controller, this._Log);

             trimHelper.FixUnfixSecondaryMA(0,
                 delegate(bool result)
                 {
                     base.Wizard.IsMethodAborted = false;
                     base.Wizard.RemoveCurrentMethodPath();
                     base.Wizard.AddMethodPath("CancelFlow");
                     callback();
                 });
        }
        #endregion
    }
}
