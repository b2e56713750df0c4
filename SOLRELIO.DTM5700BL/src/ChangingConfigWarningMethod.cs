using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// class which inherits MethodPage method
    /// </summary>
    class ChangingConfigWarningMethod : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public ChangingConfigWarningMethod(ILogger logger)
            : base(logger)
        {
            // _Log is assigned again after the base constructor has received it.
            _Log = logger;
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback">cancel callback</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Only Cancel is overridden; Next and Enter use the base page behaviour.
            base.OnCancel(callback);
            //Overrides the base class API and process when Cancel button is Pressed
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
