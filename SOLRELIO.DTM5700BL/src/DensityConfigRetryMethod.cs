using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Represents the density configuration retry method page.
    /// </summary>
    class DensityConfigRetryMethod : MethodPage
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DensityConfigRetryMethod"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public DensityConfigRetryMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Implements the base OnNext call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (null == Controller)
            {
                _Log.Error("DensityConfigRetryMethod :: OnNext : Controller value is NULL.");
                return;
            }
            // The choice between aborting and retrying is read from the "Abort" radio button on
            // this page.
            var absortControl = Controller.GetControl("Abort");
            // A missing control or one of another type logs and returns without calling the
            // callback, leaving the wizard on this page.
            if (null == absortControl || !(absortControl is SOLRELIORadioButton))
            {
                _Log.Error("DensityConfigRetryMethod :: OnNext : Abort control value is NULL.");
                return;
            }
            var radioButton = absortControl as SOLRELIORadioButton;
            if (null == radioButton)
            {
                _Log.Error("DensityConfigRetryMethod :: OnNext : radioButton value is NULL.");
                return;
            }
            
            // If Wizard is null, neither branch runs but the callback at the end is still called.
            if (radioButton.IsChecked() && null != Wizard)
            {
                // Leave is called before the pages are cleared so this page can finish its own
                // teardown first.
                Leave();
                // Display Exit
                Wizard.RemoveAllPages();
                // Both branches set the custom abort flag; the in-progress pages read it later to
                // decide whether Next is enabled.
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("StringReturnAutoFlow");
                
            }
            else if (null != Wizard)
            {
                Leave();
                // Display Min Max Config flow
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                // Retry restarts from the start flow rather than going back to this page.
                Wizard.AddMethodPath("StartFlow");
            }
            callback();
        }

        /// <summary>
        /// Implements the base OnCancel call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            return;
        }
    }
}
