using System;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    ///  Class Slope&OffsetTemperatureCalibrationMethod is a child class of MethodPage.
    /// </summary>
    class TemperatureCalibrationMethod : MethodPage
    {
        public TemperatureCalibrationMethod(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// This method is executed when user navigate to next page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            //Get the FEO User Value to check which among Slope and Offset cal the user has chosen
            DataItemCollection defaultBindable = (Controller as WidgetController).BindableItemCollection;
            if (defaultBindable != null && defaultBindable["TemperatureCalSlopeAndOffset_Str16_Screen"] != null
                    && defaultBindable["TemperatureCalSlopeAndOffset_Str16_Screen"].UserValue != null)
            {
                if (Convert.ToBoolean(defaultBindable["TemperatureCalSlopeAndOffset_Str16_Screen"].UserValue))
                {
                    Wizard.AddMethodPath("OffsetFlow");
                }
                else
                {
                    Wizard.AddMethodPath("SlopeFlow");
                }
            }

            callback();
        }

        /// <summary>
        /// This method is executed when user click 'Cancel' button.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            // Only the current method path is removed, unlike the other cancel handlers that clear
            // all pages.
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
