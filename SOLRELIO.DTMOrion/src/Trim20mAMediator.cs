/*
 * Validates the user's entry for the 20 mA trim point. When the mASetOutputTo2 item changes, its
 * user value is parsed as a float. Numbers from 19.5 to 20.5 are accepted and numbers outside that
 * range are flagged invalid on the item. Text that does not parse brings up a warning dialog and
 * resets the entry to 20.00.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    internal class Trim20mAMediator : WidgetMediatorBase
    {
        public Trim20mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A null argument, widget or device ends handling after the base call, and so does a
            // null user value below.
            if (eventArgs == null || eventArgs.Item == null || _DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
                return;

            if (eventArgs.Item.Name == "mASetOutputTo2")
            {
                object value = eventArgs.Item.UserValue;
                if (value != null)
                {
                    DataItem item = _DeviceWidget.GetItem("mASetOutputTo2");
                    if (item == null)
                    {
                        _Log.Error("Trim20mAMediator :: UserValueChanged : DataItem is NULL. Returning NULL");
                        return;
                    }

                    float val = 0;
                    // The value is parsed from its ToString text, so any non-null value that is
                    // not numeric text falls through to the reset below.
                    bool isValidNumber = float.TryParse(value.ToString(), out val);

                    if (isValidNumber)
                    {
                        // Both ends are inclusive: 20.5 passes, while 20.51 and 19.4 are flagged
                        // with the error text Invalid.
                        if (val < 19.5f || val > 20.5f)
                        {
                            item.IsInvalidData = true;
                            item.ValidationError = "Invalid";
                        }
                        else
                            item.IsInvalidData = false;
                        return;
                    }

                    _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                    // The hot flag is cleared after SetUserValue, so the reset item is left not
                    // hot.
                    item.SetUserValue("20.00");
                    item.IsHot = false;
                    return;
                }
            }
        }
    }
}
