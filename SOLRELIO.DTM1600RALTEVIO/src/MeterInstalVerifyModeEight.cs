/*
 * Wizard page that branches the meter installation verification. Next swaps the current method
 * path for the meter verification start path, while Cancel drops all pages and routes to the
 * cancel path.
 */
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
   public class MeterInstalVerifyModeEight : MethodPage
    {
        public MeterInstalVerifyModeEight(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // When the wizard or controller is null, callback is never invoked, so the wizard is
            // not advanced.
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyModeEight :: OnNext : Wizard or Controller is null.");
                return;
            }
            // Removing the current path first makes MeterVerificationStart replace it rather than
            // be added after it.
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("MeterVerificationStart");
            callback();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyModeEight :: OnCancel : Wizard or Controller is null.");
                return;
            }
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelPath");
            callback();
            return;
        }
    }
}
