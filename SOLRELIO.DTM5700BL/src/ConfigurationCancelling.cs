/*
 * A wizard page whose only behaviour is Cancel: after the base handler runs, it clears
 * IsMethodAborted and replaces the current method path with CancelFlow before invoking the
 * callback.
 */
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class ConfigurationCancelling : MethodPage
    {
        public ConfigurationCancelling(ILogger logger)
            : base(logger)
        {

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
