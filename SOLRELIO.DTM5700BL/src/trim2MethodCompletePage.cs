/*
 * Final page of the secondary trim method. Closing the page or cancelling the method creates a
 * TrimHelper and calls FixUnfixSecondaryMA with 0.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    internal class trim2MethodCompletePage : MethodPage
    {
        public trim2MethodCompletePage(ILogger logger) :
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
            // Cancel finishes only after the helper reports back and only while Wizard is set. The
            // path becomes "CancelFlow" before callback is invoked.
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
