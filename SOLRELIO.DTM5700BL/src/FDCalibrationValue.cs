using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Represents the "Enter Value" method page.
    /// </summary>
    class FDCalibrationValue : MethodPage
    {
        /// <summary>
        /// Creates a new instance of the <see cref="FDCalibrationValue"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public FDCalibrationValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Implements the base Enter call back.
        /// </summary>
        public override void Enter()
        {
            // Runs when the value entry page is shown and resets the reference density field to
            // 0.0000, so a value from an earlier run is not offered again.
            DataItem highDensityValue = Controller.GetItem("HIGH_DENSITY_VALUE");
            if (null == highDensityValue)
            {
                _Log.Error("FlowDensityCalibration :: OnNext : Verification value is NULL.");
                return;
            }
            // Only the client-side item is set here; the value reaches the instrument when the
            // calibration page writes it.
            highDensityValue.SetDeviceValue(new ItemValueResult { Name = "HIGH_DENSITY_VALUE", Value = "0.0000" });
        }

        /// <summary>
        /// Implements the base OnCancel call back.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The aborted flag is cleared before the cancel flow replaces the current path.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            return;
        }
    }
}
