namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class for Trim 4mA 
    /// </summary>
    internal class Trim4mAMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the Trim4mAMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="Controller">The object implementing Widget controller</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public Trim4mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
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
                _Log.Error("Trim4mAMediator :: UserValueChanged : verification value is NULL");
                return;
            }

            // Only the 4 mA trim entry is validated. Other items pass through with just the base
            // handling.
            if (eventArgs.Item.Name == "mASetOutputTo1")
            {
                Object value1 = eventArgs.Item.UserValue;
                if (value1 != null)
                {
                    DataItem output1 = this._DeviceWidget.GetItem("mASetOutputTo1");

                    if (output1 == null || output1.Value == null)
                    {
                        _Log.Error("Trim4mAMediator :: UserValueChanged : mASetOutputTo1 value is NULL");
                        return;
                    }

                    float val = 0;
                    if (Single.TryParse(value1.ToString(), out val))
                    {
                        // Accepted range is 3.5 to 4.5 mA inclusive. Out-of-range entries are
                        // flagged invalid but kept, so the user can correct them.
                        if (val < 3.5 || val > 4.5)
                        {
                            output1.IsInvalidData = true;
                            output1.ValidationError = "Invalid";
                        }
                        else
                        {
                            output1.IsInvalidData = false;
                        }
                    }
                    else
                    {
                        // Unparsable text triggers a warning and resets the entry to 4.00.
                        // Clearing the hot flag keeps the reset from counting as a user edit.
                        this._DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                        output1.SetUserValue("4.00");
                        output1.IsHot = false;
                    }
                }
            }
        }
    }
}
