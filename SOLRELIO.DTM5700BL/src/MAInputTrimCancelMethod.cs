/*
 * A wizard page whose only behaviour is Cancel: it flags a custom abort, clears all queued pages,
 * queues the InputrimCompletedFlow path and then calls back.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class mAInputTrimCancelMethod : MethodPage
    {
        #region Constructor
        public mAInputTrimCancelMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Functions

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("InputrimCompletedFlow");
            callback();
        }

        #endregion
    }
}
