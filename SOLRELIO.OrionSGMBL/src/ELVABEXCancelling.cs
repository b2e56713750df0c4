using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class ELVABEXCancelling is a child class of MethodPage.
    /// </summary>
    class ELVABEXCancelling : MethodPage
    {
        public ELVABEXCancelling(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button).
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            // Unlike the other pages, this does not call Leave or set any abort flag before
            // replacing the pages.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("MethodCompleteFlow");
            callback();
        }
    }
}
