/*
 * Handles the abort step with no Next logic of its own. Cancel clears the aborted flag, replaces
 * the current method path with "CancelFlow" and calls back so the wizard loads that flow.
 */
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;

using System.Windows;
namespace SOLRELIO.DTM5700BL
{
    class ProcessAbortPage : MethodPage
    {
        #region Methods

        public ProcessAbortPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
