/*
 * Starts the discrete-output fix/unfix helper over outputs 0 to 255. Its callback then resets the
 * device widget so that no output reads as fixed.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

/// <summary>
/// FixUnFixDOOperation.cs
/// Performs operations used to fix & unfix DO(Discrete Output)
/// </summary>
namespace SOLRELIO.DTMOrion
{
    internal class FixUnFixDOOperation : OperationBase
    {
        private DOUnfixHelper _loopHelper;

        public FixUnFixDOOperation(IWidgetController controller, Util.ILogger logger)
            : base(controller, logger)
        {
            _loopHelper = new DOUnfixHelper(controller, logger);
        }

        public bool Execute()
        {
            int _DOFixLower = 0;
            int _DOFixUpper = 255;

            // The callback ignores isFix: each call writes -1 and clears PresentOutput1 when that
            // item exists.
            _loopHelper.FixUnFixDO(_DOFixLower, _DOFixUpper, delegate (bool isFix)
            {
                _DeviceWidget.SetValue("FixOutputTo1", -1); // writing -1 to indicate that no loop is fixed currently
                DataItem item = _DeviceWidget.GetItem("PresentOutput1");
                if (item != null)
                {
                    item.SetValue(false);
                }
            });
            // Returns true whatever the helper reports.
            return true;
        }
    }
}
