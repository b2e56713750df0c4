/*
 * Entry page of the inputs and outputs method. Next queues the channel A flow and, only when
 * channel B is licensed, the channel B flow after it, while Cancel replaces the current path with
 * CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.DTM;
using System.Windows;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class InputsOutputsMethod : MethodPage
    {
        #region Constructor

        public InputsOutputsMethod(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Overrides

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // The base handler runs before the checks; if the controller or device is missing, the
            // page logs and never calls callback.
            base.OnNext(callback);

            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("InputsOutputsLicenseA :: OnNext : Controller is Null");
                return;
            }

            // Channel A is queued first whenever the checks pass, so channel B, when licensed,
            // runs after it.
            Wizard.AddMethodPath("ChannelAFlow");
            if (Controller.Device.IsFeatureEnabled("IsChannelBLicensed"))
            {
                Wizard.AddMethodPath("ChannelBFlow");
            }
            callback();
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Base cancel runs first, then IsMethodAborted is cleared and CancelFlow replaces the
            // current path before callback.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
