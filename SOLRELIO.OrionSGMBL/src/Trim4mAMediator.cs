/*
 * Validates the value the user enters for mASetOutputTo1. A number from 3.5 to 4.5 clears the
 * invalid flag, and a number outside that range marks the item invalid with the error text
 * Invalid. Text that does not parse shows a warning dialog, resets the entry to 4.00 and clears
 * the item's hot flag.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.OrionSGMBL
{
    class Trim4mAMediator : WidgetMediatorBase
    {
        public Trim4mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Base handling runs first. The checks that follow return early when the event item,
            // the widget or either device reference is missing.
            if (eventArgs == null || eventArgs.Item == null || this._DeviceWidget == null || this._DeviceWidget.Device == null || this.Device == null)
            {
                return;
            }

            if (eventArgs.Item.Name == "mASetOutputTo1")
            {
                object userValue = eventArgs.Item.UserValue;
                if (userValue != null)
                {
                    DataItem item = _DeviceWidget.GetItem("mASetOutputTo1");

                    if (item == null)
                    {
                        _Log.Error("Trim4mAMediator :: UserValueChanged : DataItem is NULL. Returning NULL");
                        return;
                    }

                    float value = 0F;
                    // TryParse uses the current culture, so an entry such as 4,2 parses only where
                    // a comma is the decimal separator. Otherwise it takes the warning path.
                    if (Single.TryParse(userValue.ToString(), out value))
                    {
                        // Both bounds are inclusive, so 3.5 and 4.5 pass while 3.4 or 4.6 is
                        // marked invalid. A passing value clears any earlier invalid flag.
                        if (value < 3.5 || value > 4.5)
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
                        
                        
                        // The entry falls back to 4.00, the midpoint of the accepted range, and
                        // the item stops being hot.
                        item.SetUserValue("4.00");
                        item.IsHot = false;
                    }
                }
            }
        }

        }
}
