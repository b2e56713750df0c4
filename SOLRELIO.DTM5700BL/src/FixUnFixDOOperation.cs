/*
 * Handles a command that fixes or unfixes one of three outputs shown on a device widget. Execute
 * reads the name of the widget's first bindable item to pick output index 0, 1 or 2. It passes
 * that index, with the value 255 and a callback, to a DOUnfixHelper built from the same controller
 * and logger. When the helper reports a fix through the callback, the widget's fix item is set to
 * -1 and its matching present-output item to false.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700BL
{
    class FixUnFixDOOperation : OperationBase, IOperation
    {
        #region Member vairables

        /// <summary>
        /// Created once in the constructor and reused by every FixUnFixDO call of this operation.
        /// </summary>
        private DOUnfixHelper _loopHelper;

        #endregion

        #region constructor

        public FixUnFixDOOperation(IWidgetController controller, ILogger logger)
                            : base(controller, logger)
        {
            _loopHelper = new DOUnfixHelper(controller, logger);
        }
        #endregion

        #region IOperation implementation

        public bool Execute()
        {
            if (this._DeviceWidget == null ||
                this._DeviceWidget.BindableItemCollection == null)
            {
                _Log.Error("FixUnFixDOOperation :: Execute : Verification is failed.");
                return false;
            }

            // The first item's name decides the output. For example, "FixOutputTo2" maps to index
            // 1 and the "PresentOutput2" item. A name outside the three listed leaves the widget
            // untouched, yet Execute still returns true.
            if (this._DeviceWidget.BindableItemCollection[0].Name == "FixOutputTo1")
            {
                FixUnFixDO("FixOutputTo1", "PresentOutput1", 0); //OUTPUT_1
            }
            else if (this._DeviceWidget.BindableItemCollection[0].Name == "FixOutputTo2")
            {
                FixUnFixDO("FixOutputTo2", "PresentOutput2", 1); //OUTPUT_2
            }
            else if (this._DeviceWidget.BindableItemCollection[0].Name == "FixOutputTo3")
            {
                FixUnFixDO("FixOutputTo3", "PresentOutput3", 2); //OUTPUT_3
            }

            return true;
        }

        private void FixUnFixDO(string fixedOutput, string PresentOutput, int DOValue)
        {
            _loopHelper.FixUnFixDO(fixedOutput, DOValue, 255,
                                                isFix =>
                                                {
                                                    // The widget is checked again inside the callback
                                                    // because the helper invokes it later, apart from
                                                    // the check in Execute.
                                                    if (this._DeviceWidget == null)
                                                    {
                                                        _Log.Error("FixUnFixDOOperation :: FixUnFixDO : Verification is failed.");
                                                        return;
                                                    }
                                                    // When isFix is false, the callback changes nothing
                                                    // on the widget.
                                                    if (isFix)
                                                    {
                                                        this.
                                                            _DeviceWidget.SetValue(fixedOutput, -1);
                                                        this.
                                                            _DeviceWidget.SetValue(PresentOutput, false);
                                                    }
                                                });
        }
        #endregion
    }
}
