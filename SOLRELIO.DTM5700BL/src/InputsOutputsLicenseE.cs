/*
 * On Next, adds SafeMethodFlow without any licence check or removal of queued pages, then
 * continues. On Cancel, clears IsMethodAborted, removes the current method path and adds
 * CancelFlow.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class InputsOutputsLicenseE : MethodPage
    {
        public InputsOutputsLicenseE(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Unlike the other channel pages, there are no null checks.
            Wizard.AddMethodPath("SafeMethodFlow");
            callback.Invoke();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

    }
}
