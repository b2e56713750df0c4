/*
 * A wizard page whose only behaviour is Cancel: after the base handler runs, it clears
 * IsMethodAborted and replaces the current method path with SafeFlow.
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
    class SafeCancel : MethodPage
    {
        public SafeCancel(ILogger logger)
            : base(logger)
        {

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("SafeFlow");
            callback.Invoke();
        }
    }

}
