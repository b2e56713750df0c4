using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// class is used to mark the completion of corresponding writes
    /// </summary>
    class FactoryZeroCompleteMethod : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public FactoryZeroCompleteMethod(ILogger logger)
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
            // The log always reports success; this page does not check any write result.
            _Log.Info("FactoryZeroCompleteMethod :: OnNext :Write value is Successful");
            callback();
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // The end page of the restore path: only Finish is available.
            Wizard.SetButtonState(MethodPageButtonState.DisablePreviousAndEnableFinish);
        }
    }
}
