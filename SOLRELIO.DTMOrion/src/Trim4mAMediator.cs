/*
 * Validates the user's entry for the 4 mA trim point. When the mASetOutputTo1 item changes, its
 * user value is parsed as a float. Numbers from 3.5 to 4.5 are accepted and numbers outside that
 * range are flagged invalid on the item. Text that does not parse brings up a warning dialog and
 * resets the entry to 4.00.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Common;

namespace SOLRELIO.DTMOrion
{
    internal class Trim4mAMediator : WidgetMediatorBase
    {
        public Trim4mAMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A null argument, widget or device ends handling after the base call, and so does a
            // null user value below.
            if (eventArgs == null || eventArgs.Item == null || _DeviceWidget == null || _DeviceWidget.Device == null|| Device == null)
                return;

            if (eventArgs.Item.Name == "mASetOutputTo1")
            {
                object value = eventArgs.Item.UserValue;
                if (value != null)
                {
                    DataItem item = _DeviceWidget.GetItem("mASetOutputTo1");
                    if (item == null)
                    {
                        _Log.Error("Trim4mAMediator :: UserValueChanged : DataItem is NULL. Returning NULL");
                        return;
                    }

                    float val = 0;
                    // The value is parsed from its ToString text, so any non-null value that is
                    // not numeric text falls through to the reset below.
                    bool isValidNumber = float.TryParse(value.ToString(), out val);

                    if (isValidNumber)
                    {
                        // Both ends are inclusive: 4.5 passes, while 4.51 and 3.4 are flagged with
                        // the error text Invalid.
                        if (val < 3.5f || val > 4.5f)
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
                    item.SetUserValue("4.00");
                    item.IsHot = false;
                    return;
                }
            }
        }
    }
}
