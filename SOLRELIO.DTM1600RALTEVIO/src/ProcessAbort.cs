/*
 * Final page for an aborted process: after the base entry logic runs, only the Finish button is
 * left available.
 */
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class ProcessAbort : MethodPage
    {
        public ProcessAbort(Logger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.FinishOnly);
        }
    }
}
