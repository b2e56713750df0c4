/*
 * First page of the temperature calibration wizard: OnNext picks the slope or offset branch from a
 * screen item and lets the wizard advance once a device is present, while OnCancel redirects the
 * wizard to the cancel path.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;
using SOLRELIO.Data;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// This is method page for Temperature Calibration method page
    /// </summary>    
    internal class TemperatureCalibrationMethod : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the TemperatureCalibrationMethod class.
        /// </summary>
        /// <param name="logger">logger reference</param>
        public TemperatureCalibrationMethod(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// next
        /// </summary>
        /// <param name="callback">callback function</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            DataItemCollection BindableItemCollection = (this.Controller as WidgetController).BindableItemCollection;
            if (BindableItemCollection != null && BindableItemCollection["TemperatureCalSlopeAndOffset_Str16_Screen"] != null && BindableItemCollection["TemperatureCalSlopeAndOffset_Str16_Screen"].UserValue != null)
            {
                // A UserValue that converts to true adds OffsetFlow and false adds SlopeFlow; if
                // the item or its UserValue is missing, no path is added but the callback still
                // runs.
                if (Convert.ToBoolean(BindableItemCollection["TemperatureCalSlopeAndOffset_Str16_Screen"].UserValue))
                {
                    Wizard.AddMethodPath("OffsetFlow");
                }
                else
                {
                    Wizard.AddMethodPath("SlopeFlow");
                }
            }

            callback.Invoke();
        }

        /// <summary>
        /// cancel
        /// </summary>
        /// <param name="callback">callback function</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // The aborted flag is cleared and the current path dropped before CancelFlow is added,
            // so the cancel path takes the place of this method's remaining pages.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
