/*
 * Shows the outcome page of a meter installation verification that was cancelled while running. On
 * entry it sets the buttons to Cancel, waits two seconds, and swaps the aborting message for the
 * failure message. It then offers Finish and Previous.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;
using System.Threading;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class MeterInstalVerifyCancelAtProgress : MethodPage
    {
        public MeterInstalVerifyCancelAtProgress(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyCancelAtProgress :: Enter : Wizard or Controller is null.");
                return;
            }
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Previous);
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel);
            // Sleep blocks the calling thread for 2000 ms, so the message swap and the Finish
            // button only follow after that delay.
            System.Threading.Thread.Sleep(2000);
            HideOrShowControl("AbortingMessage", false);
            HideOrShowControl("FailedMessage", true);
            this.Wizard.SetButtonState(MethodPageButtonState.Finish);
            this.Wizard.SetButtonState(MethodPageButtonState.Finish | MethodPageButtonState.Previous);
        }
        /// <summary>
        /// Sets Visible only when the controller returns a control of that name and it is a
        /// StaticTextBlock; a missing control or any other control type makes the call do nothing.
        /// </summary>
        void HideOrShowControl(string name, bool status)
        {
            IControl _Contrl = this.Controller.GetControl(name);
            if (_Contrl != null)
            {
                StaticTextBlock _StaticTextBlock = _Contrl as StaticTextBlock;
                if (_StaticTextBlock != null)
                {
                    _StaticTextBlock.Visible = status;
                }
            }
        }
    }
}
