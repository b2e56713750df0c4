/*
 * Lets the user choose how to continue after a calibration problem. On Next, a checked "Abort"
 * radio button replaces the pages with the process abort flow, and a checked "Fixandretry" button
 * replaces them with the start calibration flow. OnCancel swaps in the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    class ProblemDetectedFlowPage : MethodPage
    {
        public ProblemDetectedFlowPage(ILogger logger) : base(logger)
        {
            System.Diagnostics.Debug.WriteLine("ProblemDetectedFlowPage");
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Enable);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("ProblemDetectedFlowPage :: OnNext: <<<");
            if (Controller == null || Controller.Device == null)
                return;

            // The two buttons are checked in turn. If neither is checked, or a control is missing,
            // Next does nothing and the callback is not invoked.
            SOLRELIORadioButton abort = Controller.GetControl("Abort") as SOLRELIORadioButton;
            if (abort != null && abort.IsChecked())
            {
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("ProcessAbortFlow");
                callback.Invoke();
            }

            SOLRELIORadioButton setAndRetry = Controller.GetControl("Fixandretry") as SOLRELIORadioButton;
            if (setAndRetry != null && setAndRetry.IsChecked())
            {
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("StartCalibrationFlow");
                callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.RemoveAllPages();
            Wizard.IsCustomMethodAbort = true;
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
