/*
 * Handles closing and cancelling for the page that ends the trim method, calling
 * TrimHelper.FixUnfixSecondaryMA with 0 through a helper made for each call. On cancel, the
 * helper's callback clears IsMethodAborted, replaces the current method path with CancelFlow and
 * then calls the wizard's callback. The button state is left untouched throughout.
 */
using System.Windows;

using SOLRELIO.Common;

using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;

using SOLRELIO.Controls;

namespace SOLRELIO.DTMOrion
{
    using System.Windows.Controls;

    internal class trim2MethodCompletePage : MethodPage
    {
        #region Constructor
        public trim2MethodCompletePage(ILogger logger)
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

            // The result is ignored, so closing goes on whether or not the helper reports success.
            trimHelper.FixUnfixSecondaryMA(0,
                  delegate(bool result)
                  {
                  });

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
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
