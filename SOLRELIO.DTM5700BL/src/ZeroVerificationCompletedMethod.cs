using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// class is used to write the corresponding values for completing Zero calibration
    /// </summary>
    class ZeroVerificationCompletedMethod : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public ZeroVerificationCompletedMethod(Util.ILogger logger)
            : base(logger)
        {
            // _Log is assigned again after the base constructor has received it.
            _Log = logger;
        }

        /// <summary>
        /// Method is used to check whether the method path has ended or not and in process
        /// </summary>
        /// <param name="callback">callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // This page writes nothing; Next only moves on.
            callback();
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // The end page of the flow: Previous is disabled, so the technician can only finish.
            Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndEnableFinish);
        }
    }
}
