/*
 * Wizard page for the secondary output at 4 mA with no trim logic of its own. Closing the page and
 * cancelling the method each create a TrimHelper and call FixUnfixSecondaryMA with 0.
 */
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    internal class Start4mAOutput2ActualPage : MethodPage
    {
        public Start4mAOutput2ActualPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixSecondaryMA(0, (fixResult) => { });
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            // The unfix result is only logged. Cancel continues only if Wizard is set: base cancel
            // runs, the path switches to "CancelFlow", then callback is invoked.
            _TrimHelper.FixUnfixSecondaryMA(0, (fixResult) =>
            {
                _Log.Debug("UnFixing the Value to 0");
                if (Wizard != null)
                {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("CancelFlow");
                    callback();
                }
            });
        }
    }
}
