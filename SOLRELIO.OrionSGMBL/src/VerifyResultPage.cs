using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class VerifyResultPage is a child class of MethodPage and displays the calibration result.
    /// </summary>
    class VerifyResultPage : MethodPage
    {        
        public VerifyResultPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        #region OnCancel
        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) on the Calibration Result page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {         
            Wizard.IsMethodAborted = false;            
            base.Leave();            
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");            
            callback();            
        }
        #endregion

        /// <summary>
        /// This method is executed when user enters VerifyResultPage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }
    }
}
