/*
 * Handles Cancel on a wizard page by clearing the abort flag, replacing the current method path
 * with CancelFlow and only then invoking the callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class ConfigurationCancelling : MethodPage
    {
        public ConfigurationCancelling(ILogger logger)
            : base(logger)
        { }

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
