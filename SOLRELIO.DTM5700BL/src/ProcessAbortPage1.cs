/*
 * Only overrides Enter: after the base entry handling, it sets the wizard buttons to the Completed
 * state, and skips that when no wizard is attached.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    class ProcessAbortPage1 : MethodPage
    {
        public ProcessAbortPage1(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            if (Wizard != null)
            {
                Wizard.SetButtonState(MethodPageButtonState.Completed);
            }
        }

    }
}
