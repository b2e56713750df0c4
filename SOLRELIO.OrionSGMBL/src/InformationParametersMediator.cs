/*
 * Checks SensorSerialNumber and FinalAssemblyNumber just before a write reaches the device. A
 * value that is missing, does not parse as an integer, or lies outside 0 to 16777215 is removed
 * from the pending write collection. The rest of the batch still goes through. If either value was
 * rejected, one information box tells the user the allowed range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;

using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;
namespace SOLRELIO.OrionSGMBL
{
    internal class InformationParametersMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public InformationParametersMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Both flags start as true, so an item that is absent from this write counts as valid
            // and never triggers the message.
            bool isSensorNumValid = true;
            bool isFinalAssemblyNumValid = true;
            // Without a widget or device the method returns silently. Null event data, in
            // contrast, is logged as an error.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs == null || eventArgs.ItemValueCollection == null)
            {
                _Log.Error("InformationParametersMediator :: BeforeWriteItems : eventArgs is NULl");
                return;
            }
            if (eventArgs.ItemValueCollection.Contains("SensorSerialNumber"))
            {
                ItemValue item = eventArgs.ItemValueCollection["SensorSerialNumber"];
                isSensorNumValid = ValidateRange(item);

                if (!isSensorNumValid)
                {
                    // Removing the entry drops only this value from the write. The other items in
                    // the same batch are still written.
                    eventArgs.ItemValueCollection.Remove("SensorSerialNumber");
                }

            }

            if (eventArgs.ItemValueCollection.Contains("FinalAssemblyNumber"))
            {
                ItemValue item = eventArgs.ItemValueCollection["FinalAssemblyNumber"];
                isFinalAssemblyNumValid = ValidateRange(item);

                if (!isFinalAssemblyNumValid)
                {
                    eventArgs.ItemValueCollection.Remove("FinalAssemblyNumber");
                }

            }
            // One message box is shown even when both values fail.
            if ((!isSensorNumValid) || (!isFinalAssemblyNumValid))
            {
                MessageBox.Show(this.Device.ResourceProvider.GetString("EnterIntbw0_16777215"), this.Device.ResourceProvider.GetString("res_ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Parses the string form of the value and accepts it only within the inclusive range 0 to
        /// 16777215. For example, "16777215" passes, while "16777216", "-1", "12.5" and a null item
        /// or value all fail.
        /// </summary>
        private bool ValidateRange(ItemValue item)
        {
            int minValue = 0;
            int maxValue = 16777215;
            bool isValid = true;
            if (item != null && item.Value != null)
            {
                int value = 0;


                if (int.TryParse(item.Value.ToString(), out value))
                {
                    if (value < minValue || value > maxValue)
                    {
                        isValid = false;
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }
    }
}
