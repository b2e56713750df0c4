/*
 * Handles closing and cancelling for the wizard page that follows the 4 mA trim step. Both paths
 * call TrimHelper.FixUnfixSecondaryMA with 0, using a helper made for that call. On cancel, the
 * helper's callback logs, clears IsMethodAborted, swaps the current method path for CancelFlow and
 * only then calls the wizard's callback.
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


    internal class StartOrion4mAOutput2ActualPage : MethodPage
    {
        #region Constructor
        public StartOrion4mAOutput2ActualPage(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Called when we leave the widget
        /// </summary>
        public override void WidgetClosing()
        {
            base.WidgetClosing();

            TrimHelper trimHelper = new TrimHelper(this.Controller, this._Log);
            trimHelper.FixUnfixSecondaryMA(0,
               delegate(bool fixResult)
               {
               });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Unlike the trim pages, this leaves the button state as it is while the helper runs.
            TrimHelper trimHelper = new TrimHelper(this.Controller, this._Log);
            trimHelper.FixUnfixSecondaryMA(0,
              delegate(bool fixResult)
              {
                  this._Log.Debug("StartOrion4mAOutput2ActualPage :: UnFixing the Value to 0");
                  base.Wizard.IsMethodAborted = false;
                  base.Wizard.RemoveCurrentMethodPath();
                  base.Wizard.AddMethodPath("CancelFlow");
                  callback();
              });
        }
        #endregion
    }
}
