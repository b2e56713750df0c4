/*
 * Handles Cancel by clearing the abort flag and replacing the current method path with SafeFlow
 * before invoking the callback, so the wizard continues along that route.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class SafeCancel : MethodPage
    {
        public SafeCancel(ILogger logger)
            : base(logger)
        { }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("SafeFlow");
            callback();
        }
    }
}
