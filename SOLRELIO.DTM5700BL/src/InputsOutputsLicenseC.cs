/*
 * Routes the wizard on Next by whether the device reports the IsChannelDLicensed feature. On
 * Cancel it swaps the current method path for CancelFlow.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class InputsOutputsLicenseC : MethodPage
    {
        public InputsOutputsLicenseC(ILogger logger) : base(logger)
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

            // When licensed, ChannelDFlow is added without removing queued pages. Otherwise all
            // pages are removed first, so only ChannelDNotLicensedFlow follows.
            if (Controller.Device.IsFeatureEnabled("IsChannelDLicensed"))
            {
                Wizard.AddMethodPath("ChannelDFlow");
            }
            else
            {
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("ChannelDNotLicensedFlow");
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
