/*
 * Passes construction straight to the shared widget mediator base and reacts to no device value
 * changes.
 */
using System.Windows;
using System.Windows.Controls;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Controls;

using SOLRELIO.DeviceUI.Mediators;



namespace SOLRELIO.DTM5700BL
{
    internal class DeviceStatusMediator : WidgetMediatorBase
    {
        int count = 0;

        public DeviceStatusMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// The empty override means the base handling of device value changes is not run for this
        /// widget.
        /// </summary>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
        }
    }
}
