using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// MethodPage that sets the wizard buttons to read-only
    /// </summary>
    class ButtonDisablePage : MethodPage
    {
        /// <summary>
        /// Method Page constructor
        /// </summary>
        /// <param name="logger"></param>
        public ButtonDisablePage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// On Next, set the buttons to read-only and continue
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Moves on at once, leaving the wizard buttons read-only for the following pages.
            this.Wizard.SetButtonState(MethodPageButtonState.ReadOnly);
            callback.Invoke();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

    }
}
