/*
 * Wizard page for the primary output at 20 mA with no trim logic of its own. Closing the page or
 * cancelling the method builds a fresh TrimHelper and calls FixUnFixPrimaryMA with 0, which the
 * debug text logs as unfixing.
 */
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    internal class Start20mAOutputActualPage : MethodPage
    {
        public Start20mAOutputActualPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;

            
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper trimHelper = new TrimHelper(Controller, _Log);
            trimHelper.FixUnFixPrimaryMA(0, (fix4Result) => { _Log.Debug("UnFixing the Value to 0" + fix4Result.ToString()); });
            
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper trimHelper = new TrimHelper(Controller, _Log);
            // Cancel runs only after the helper reports back, and only while Wizard is set. The
            // current method path is replaced with "CancelFlow" before callback is invoked.
            trimHelper.FixUnFixPrimaryMA(0, (fixResult) =>
            {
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
