/*
 * The only behavior here is on cancel: it clears the aborted flag and replaces the current method
 * path with the safe flow rather than the cancel flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class SafeCancel : MethodPage
    {
        public SafeCancel(Logger logger) : base(logger)
        {
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("SafeFlow");
            callback();
        }
    }
}
