/*
 * Final page of a completed meter installation verification. Entering it enables the Finish and
 * Previous buttons; if the wizard or controller is missing, it logs an error and leaves the
 * buttons unchanged.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;
using System.Windows;
namespace SOLRELIO.DTM1600RALTEVIO
{
    public class MeterInstalVerifyComplete : MethodPage
    {
        public MeterInstalVerifyComplete(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyComplete :: Enter : Wizard or Controller is null.");
                return;
            }
            this.Wizard.SetButtonState(MethodPageButtonState.Finish | MethodPageButtonState.Previous);
        }
    }
}
