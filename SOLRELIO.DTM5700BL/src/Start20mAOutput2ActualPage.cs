/*
 * Wizard page for the secondary output at 20 mA with no trim logic of its own. Both closing the
 * page and cancelling the method build a fresh TrimHelper and call FixUnfixSecondaryMA with 0.
 */
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    internal class Start20mAOutput2ActualPage : MethodPage
    {
        public Start20mAOutput2ActualPage(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnfixSecondaryMA(0, (result) => { });
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            // Cancel finishes only from the helper's callback and only while Wizard is set. The
            // current method path is then replaced with "CancelFlow" before callback runs.
            _TrimHelper.FixUnfixSecondaryMA(0, (result) =>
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
