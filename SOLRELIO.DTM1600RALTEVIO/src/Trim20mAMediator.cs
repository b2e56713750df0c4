namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using System.Windows;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class for Trim 20mA 
    /// </summary>
    internal class Trim20mAMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the Trim20mAMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="Controller">The object implementing Widget controller</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public Trim20mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Handles the UserDataItemValueChanged event of all values.
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A DataItemEventArgs object that provides information about the event</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs == null || eventArgs.Item == null || this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("Trim20mAMediator :: UserValueChanged :verification value is NULL");
                return;
            }

            // Only the 20 mA trim entry is validated.
            if (eventArgs.Item.Name == "mASetOutputTo2")
            {
                Object value2 = eventArgs.Item.UserValue;
                if (value2 != null)
                {
                    DataItem output2 = this._DeviceWidget.GetItem("mASetOutputTo2");

                    // Unlike the 4 mA page, a null current value is allowed here, since only the
                    // item itself must exist.
                    if (output2 == null)
                    {
                        _Log.Error("Trim20mAMediator :: UserValueChanged : mASetOutputTo2 value is NULL");
                        return;
                    }

                    float val = 0;

                    if (Single.TryParse(value2.ToString(), out val))
                    {
                        // Accepted range is 19.5 to 20.5 mA inclusive. Out-of-range entries are
                        // flagged invalid but kept.
                        if (val < 19.5 || val > 20.5)
                        {
                            output2.IsInvalidData = true;
                            output2.ValidationError = "Invalid";
                        }
                        else
                        {
                            output2.IsInvalidData = false;
                        }
                    }
                    else
                    {
                        // Unparsable text triggers a warning and resets the entry to 20.00, with
                        // the hot flag cleared so it is not treated as a pending edit.
                        this._DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                        output2.SetUserValue("20.00");
                        output2.IsHot = false;
                    }
                }
            }
        }
    }
}
