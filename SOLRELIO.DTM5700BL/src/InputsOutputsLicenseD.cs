/*
 * Routes the wizard on Next by whether the device reports the IsChannelELicensed feature. On
 * Cancel it swaps the current method path for CancelFlow.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class InputsOutputsLicenseD : MethodPage
    {
        public InputsOutputsLicenseD(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("InputsOutputsLicenseA :: OnNext : Controller is Null");
                return;
            }

            // When licensed, ChannelEFlow is added without removing queued pages. Otherwise all
            // pages are removed first, so only ChannelENotLicensedFlow follows.
            if (Controller.Device.IsFeatureEnabled("IsChannelELicensed"))
            {
                Wizard.AddMethodPath("ChannelEFlow");
            }
            else
            {
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelENotLicensedFlow");
                }
            }

            callback.Invoke();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // IsMethodAborted is cleared after the base cancel handling, and only the current path
            // is removed before CancelFlow is added.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
