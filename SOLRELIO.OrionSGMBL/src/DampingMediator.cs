using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Damping feature
    /// after writting damping values into device,
    /// shows a warning message that the user has to acknowledge
    /// </summary>
    internal class DampingMediator : WidgetMediatorBase, IWidgetMediator
    {
        public DampingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// This method called after writting any changes made in user values.
        /// </summary>
        /// <param name="eventArgs">Event arguments that passed with the event. </param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return;
            }

            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
                if (eventArgs.ItemResultCollection.Contains("SNS_DampingDensity") ||
                    eventArgs.ItemResultCollection.Contains("TemperatureInternalDamping") ||
                    eventArgs.ItemResultCollection.Contains("DEN_VelocityDamping") ||
                    eventArgs.ItemResultCollection.Contains("DEN_ViscosityDamping") ||
                    eventArgs.ItemResultCollection.Contains("AddedDampingOnSecondaryMaOutput") ||
                    eventArgs.ItemResultCollection.Contains("AddedDampingOnPrimaryMaOutput"))
                {
                    // The message and title are resource keys, not literal text.
                    this._DeviceWidget.Device.ShowUserDialog("res_Warning_set_to_nearest_possible_value", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                }
            }
        }
    }
}
