/*
 * Validates the value the user enters for mASetOutputTo2. A number from 19.5 to 20.5 clears the
 * invalid flag, and a number outside that range marks the item invalid with the error text
 * Invalid. Text that does not parse shows a warning dialog, resets the entry to 20.00 and clears
 * the item's hot flag.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;

namespace SOLRELIO.OrionSGMBL
{
    class Trim20mAMediator : WidgetMediatorBase
    {
        public Trim20mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first. The checks that follow return early when the event item,
            // the widget or either device reference is missing.
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs == null || eventArgs.Item == null || this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                return;
            }

            if (eventArgs.Item.Name == "mASetOutputTo2")
            {
                object userValue = eventArgs.Item.UserValue;
                if (userValue != null)
                {
                    // The item is fetched from the widget by name, and the validation flags below
                    // are set on that fetched item.
                    DataItem item = _DeviceWidget.GetItem("mASetOutputTo2");

                    if (item == null)
                    {
                        _Log.Error("Trim20mAMediator :: UserValueChanged : DataItem is NULL. Returning NULL");
                        return;
                    }

                    float value = 0F;
                    // Single.TryParse uses the current culture's number format, so whether a
                    // decimal comma or point is accepted depends on system settings.
                    if (Single.TryParse(userValue.ToString(), out value))
                    {
                        // Both bounds are inclusive, so 19.5 and 20.5 pass while 19.4 or 20.6 is
                        // marked invalid. A passing value clears any earlier invalid flag.
                        if (value < 19.5 || value > 20.5)
                        {
                            item.IsInvalidData = true;
                            item.ValidationError = "Invalid";
                        }
                        else
                            item.IsInvalidData = false;
                    }
                    else
                    {
                        _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                                                 "res_ApplicationTitle",
                                                 SOLRELIOMessageBoxButtons.OK,
                                                 MessageBoxImage.Warning,
                                                 SOLRELIOMessageBoxDefaultButton.Button1,
                                                 false);


                        // The entry falls back to 20.00, the midpoint of the accepted range, and
                        // the item stops being hot.
                        item.SetUserValue("20.00");
                        item.IsHot = false;
                    }
                }
            }
        }

    }
}
