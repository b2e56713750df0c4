/*
 * Final page of the density calibration flow: Next only logs and moves on, while Cancel clears the
 * abort flag and replaces the current wizard path with the method-complete path before invoking
 * the callback.
 */
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class DensityCalibrationComplete : MethodPage
    {
        public DensityCalibrationComplete(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
                     _Log.Info("DensityCalibrationComplete :: OnNext :Write value is Successful");
                     // Next does not change the wizard's queued path; it logs and hands control
                     // straight back.
                     callback();
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
                    base.OnCancel(callback);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("MethodCompleteFlow");
                    callback();
        }
    }
}
