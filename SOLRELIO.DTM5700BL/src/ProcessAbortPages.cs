using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Terminal page for the abort flows; it adds nothing beyond the base behaviour on entry.
    /// </summary>
    internal class ProcessAbortPages : MethodPage
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="logger"></param>
        public ProcessAbortPages(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called when the page is entered by the wizard.
        /// </summary>
        public override void Enter()
        {
            base.Enter();                      
        }
    }
}
