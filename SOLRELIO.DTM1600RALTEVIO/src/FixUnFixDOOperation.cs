/*
 * Sets a digital output through a DOUnfixHelper and updates the widget's values when the helper
 * reports the output as fixed. Execute checks the widget's first bindable item, and for
 * "FixOutputTo2" it passes the state to the helper.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FixUnFixDOOperation : OperationBase
    {
        DOUnfixHelper _loopHelper;
        public FixUnFixDOOperation(IWidgetController controller, Logger logger)
            : base(controller, logger)
        {
            _loopHelper = new DOUnfixHelper(controller, logger);
        }

        public override bool Execute()
        {
            if (_DeviceWidget == null || _DeviceWidget.BindableItemCollection == null)
            {
                _Log.Error("FixUnFixDOOperation :: Execute : Verification is failed.");
                return false;
            }
            // Only the first item's name is examined; any other name does nothing and still
            // returns true.
            if (_DeviceWidget.BindableItemCollection[0].Name == "FixOutputTo2")
            {
                FixUnFixDO("FixOutputTo2", "PresentOutput2", 0xFF);
            }
            return true;

        }

        private void FixUnFixDO(string fixedOutput, string PresentOutput, int DOState)
        {
            // The callback rechecks the widget. When isFix is true, it writes -1 to the
            // fixed-output item and false to the present-output item.
            _loopHelper.FixUnFixDO(DOState, new ResultCallback(delegate (bool isFix)
            {
                if (_DeviceWidget == null)
                {
                    _Log.Error("FixUnFixDOOperation :: FixUnFixDO : Verification is failed.");
                    return;
                }
                if (isFix)
                {
                    _DeviceWidget.SetValue(fixedOutput, (-1));
                    _DeviceWidget.SetValue(PresentOutput, false);
                }
            }));
        }

    }
}
