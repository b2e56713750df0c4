/*
 * Mediator for a batcher widget. Its overrides for device value changes, completed reads and user
 * edits only pass the event on to the base mediator. Its one helper reduces the preset-unit item
 * to the text before the first slash.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class BatcherSpecialunit : WidgetMediatorBase
    {
        public BatcherSpecialunit(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);




        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

        }
        /// <summary>
        /// Takes the text of FlowSource_ConfigurePresetsByUnit, splits it on "/" and writes back
        /// the first part. For example, "kg/h" becomes "kg". Empty entries are dropped before the
        /// first part is taken, so "/h" gives "h".
        /// </summary>
        private void UpdateDynamicUnit()
        {
            // Without the device widget there is no item to read, so the helper logs an error and
            // stops.
            if (_DeviceWidget == null)
            {
                _Log.Error("BatcherSpecialunit :: UpdateDynamicUnit : DeviceWidget is Null");
                return;
            }
            DataItem item = _DeviceWidget.GetItem("FlowSource_ConfigurePresetsByUnit");
            if (item != null && !string.IsNullOrEmpty(item.Text))
            {
                string[] itemText = item.Text.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                if (!string.IsNullOrEmpty(itemText[0]))
                {
                    item.SetValue(itemText[0]);
                }
            }

        }
    }
}
