using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Entry page for input/output set-up; queues channel A (whose last page routes channel B) or, when
    /// A is not licensed, its not-licensed flow.
    /// </summary>
    class InputsOutputsMethod: MethodPage
    {
        public InputsOutputsMethod(ILogger logger) : base(logger)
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

            // Channel B is queued by the last page of either flow (VariableMappingA or
            // InputsOutputsLicenseA).
            if (Controller.Device.IsFeatureEnabled("IsChannelALicensed"))
            {
                Wizard.AddMethodPath("ChannelAFlow");
            }
            else
            {
                // Unlike the per-channel pages, the queued pages are not removed before this flow
                // is added.
                Wizard.AddMethodPath("ChannelANotLicensedFlow");
            }
            
            callback.Invoke();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Cancel swaps the current path for CancelFlow without marking the method as aborted.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
