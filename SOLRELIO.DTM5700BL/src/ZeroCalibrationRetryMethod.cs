/*
 * Decides what follows a zero calibration attempt from the "Abort" radio button. If it is checked,
 * every page is cleared and the wizard routes to "ProcessAbort". If it is unchecked, the current
 * path is replaced with "StartPage" to retry. Cancel routes to "CancelFlow".
 */
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    class ZeroCalibrationRetryMethod : MethodPage
    {
        public ZeroCalibrationRetryMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : Controller value is NULL.");
                return;
            }
            IControl control = Controller.GetControl("Abort");
            // Any control other than SOLRELIORadioButton counts as missing, and the callback is
            // then not called.
            if (control == null || !(control is SOLRELIORadioButton))
            {
                _Log.Error("ZeroCalibrationRetryMethod :: OnNext : Abort value is NULL.");
                return;
            }
            SOLRELIORadioButton radioButton = control as SOLRELIORadioButton;
            if (radioButton == null || Wizard == null)
            {
                _Log.Error("ZeroCalibrationRetryMethod :: OnNext : radioButton value is NULL.");
                return;
            }
            // Abort path: the page leaves and the custom abort flag is set before the abort path
            // is queued.
            if (radioButton.IsChecked())
            {
                Leave();

                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("ProcessAbort");
            }
            else
            {
                // Retry path: only the current path is swapped, so earlier wizard pages stay in
                // place.
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("StartPage");
            }
            // Runs for both choices so the wizard loads the path just queued.
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
