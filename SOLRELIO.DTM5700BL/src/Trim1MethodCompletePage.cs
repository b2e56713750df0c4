/*
 * Final page of the primary trim method. Closing the page or cancelling the method calls
 * FixUnFixPrimaryMA with 0 through a fresh TrimHelper, and the helper's result is logged.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    internal class Trim1MethodCompletePage : MethodPage
    {
        public Trim1MethodCompletePage(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }

        public override void WidgetClosing()
        {
            base.WidgetClosing();

            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnFixPrimaryMA(0, (fixresult) => { _Log.Debug("UnFixing the Value to 0" + fixresult.ToString()); });
        }

        /// <summary>
        /// Called when a cancel event is fired.
        /// </summary>
        /// <param name="callback">The callback to be invoked on close operation completition.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            TrimHelper _TrimHelper = new TrimHelper(Controller, _Log);
            // The base cancel, the switch to "CancelFlow" and the callback all run inside the
            // helper's callback, after its result is logged.
            _TrimHelper.FixUnFixPrimaryMA(0, (fixresult) => { _Log.Debug("UnFixing the Value to 0" + fixresult.ToString());    
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            });
        }
      }
}
