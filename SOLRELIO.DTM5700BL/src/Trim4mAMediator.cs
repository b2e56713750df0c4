/*
 * Checks the value typed into "mASetOutputTo1" for the 4 mA trim. A number from 3.5 to 4.5
 * inclusive is accepted, and any other number marks the item invalid. Text that does not parse as
 * a float brings up a warning dialog and puts the entry back to "4.00".
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using System;
using System.Windows;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Trim4mAMediator class
    /// </summary>
    class Trim4mAMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        public Trim4mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Covers the event that occurs when the user changes a value of the data items held by the control(s) that this mediator mediates for.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The data item event args</param>
        public override void UserValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            // Base handling runs first; the code below only flags the item or resets its entry,
            // and only for "mASetOutputTo1".
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs == null || eventArgs.Item == null || _DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("Trim4mAMediator :: UserValueChanged : verification value is NULL");
                return;
            }
            //Added to validate the mA Output Temporary value for correct trim
            if (eventArgs.Item.Name == "mASetOutputTo1")
            {
                object userValue = eventArgs.Item.UserValue;
                if (userValue != null)
                {
                    DataItem item = _DeviceWidget.GetItem("mASetOutputTo1");
                    // The item fetched by name must exist and already hold a current Value.
                    // Otherwise the error is logged, and the entry is neither flagged nor reset,
                    // even if the typed text cannot be parsed.
                    if (item == null || item.Value == null)
                    {
                        _Log.Error("Trim4mAMediator :: UserValueChanged : mASetOutputTo1 value is NULL");
                        return;
                    }
                    float tempValue = 0;
                    // Single.TryParse with no culture given uses the current culture's number
                    // format, so the decimal separator follows the user's settings.
                    if (Single.TryParse(userValue.ToString(), out tempValue))
                    {
                        // Bounds are inclusive: 3.5 and 4.5 pass, while 3.4 or 4.6 are flagged
                        // "Invalid". A valid number such as 4.2 clears a flag left by an earlier
                        // bad entry.
                        if (tempValue < 3.5 || tempValue > 4.5)
                        {
                            item.IsInvalidData = true;
                            item.ValidationError = "Invalid";
                            return;
                        }
                        else
                        {
                            item.IsInvalidData = false;
                            return;
                        }
                    }
                    // Reached only when parsing fails, for example with "4,x". The user sees a
                    // warning box, the entry becomes "4.00" and IsHot is cleared.
                    _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK,
                        MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1);
                    item.SetUserValue("4.00");
                    item.IsHot = false;
                }
            }
        }
    }
}
