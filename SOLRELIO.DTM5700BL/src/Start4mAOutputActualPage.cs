using SOLRELIO.DeviceUI;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Measurement page of the 4 mA trim. It only makes sure the primary output is released on
    /// cancel or close.
    /// </summary>
    class Start4mAOutputActualPage : MethodPage
    {
        TrimHelper _TrimHelper;

        public Start4mAOutputActualPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Load when the page is entered.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // The helper is also created on close or cancel if they come before
            // the page is entered.
            _TrimHelper = new TrimHelper(Controller, _Log);
        }

        /// <summary>
        /// Load when the Widget is Closing.
        /// </summary>
        public override void WidgetClosing()
        {
            base.WidgetClosing();
            if (_TrimHelper == null)
                _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnFixPrimaryMA(0, fix4Result =>
            {
                _Log.Debug("UnFixing the Value to 0" + fix4Result.ToString());
            });
        }

        /// <summary>
        /// Load when the Cancel button is clicked; it may ask for confirmation and the page can still be rejected
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
              //UnFix PrimaryMA Output when cancel button is clicked.
            if (_TrimHelper == null)
                _TrimHelper = new TrimHelper(Controller, _Log);
            _TrimHelper.FixUnFixPrimaryMA(0, fixResult =>
            {
              if (Wizard != null) 
                 {
                      base.OnCancel(callback);
                     //To Skip the Trim 20 Step when cancel is pressed on the first Trim page we are making is as flag = false.
                     Wizard.IsMethodAborted = false;
                     Wizard.RemoveCurrentMethodPath();
                     Wizard.AddMethodPath("CancelFlow");
                     callback();
                }
            });
        }
    }
}
