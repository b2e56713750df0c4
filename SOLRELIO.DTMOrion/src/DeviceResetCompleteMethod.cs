namespace SOLRELIO.DTMOrion
{
    using SOLRELIO.Util;
    using SOLRELIO.Controls;

    /// <summary>
    /// Method to display Device Reset Complete Message.
    /// </summary>
    class DeviceResetCompleteMethod:MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public DeviceResetCompleteMethod(ILogger logger) :base(logger)
        {
            
        }

        /// <summary>
        /// ProcessWizard use this method to initilize UI
        /// </summary>
        public override void Enter()
        {
            // Base initialization runs before the button state is set, and the button step is
            // skipped when no wizard is attached.
            base.Enter();

            if (Wizard == null)
                return;

            //Enable navigation buttons at last we need to do it in UI thread
            Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Wait);
        }

    }
}
