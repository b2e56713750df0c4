using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Shows or hides the 4 mA and 20 mA source-value fields according to MilliampInputSource.
    /// </summary>
    class mAInputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="mAInputMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Controller">The Controller.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        /// <param name="logger">The logger.</param>
        public mAInputMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Updates the UI controls hide / show for mA Input.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            // All three controls must exist, otherwise nothing is shown or hidden.
            IControl poISourceAtMin = _DeviceWidget.GetControl("mAISourceValueAt4mA");
            IControl poISourceAtMax = _DeviceWidget.GetControl("mAISourceValueAt20mA");
            IControl poIDamping = _DeviceWidget.GetControl("MAIDamping");
            if (poISourceAtMin == null || poISourceAtMax == null || poIDamping == null)
            {
                return;
            }

            // The value is compared as text: a source of 251 hides only the 4 mA and 20 mA fields;
            // MAIDamping stays as it was.
            if (_DeviceWidget.GetItem("MilliampInputSource").Value.ToString() == "251")
            {
                _DeviceWidget.HideControl(poISourceAtMin);
                _DeviceWidget.HideControl(poISourceAtMax);
                return;
            }
            // Any other source shows all three controls, MAIDamping included.
            _DeviceWidget.ShowControl(poISourceAtMin);
            _DeviceWidget.ShowControl(poISourceAtMax);
            _DeviceWidget.ShowControl(poIDamping);

        }

        /// <summary>
        /// Updates the UI controls hide / show for mA Input.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Same logic as UserValueChanged, so user edits and device updates leave the fields in
            // the same state.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            IControl poISourceAtMin = _DeviceWidget.GetControl("mAISourceValueAt4mA");
            IControl poISourceAtMax = _DeviceWidget.GetControl("mAISourceValueAt20mA");
            IControl poIDamping = _DeviceWidget.GetControl("MAIDamping");
            if (poISourceAtMin == null || poISourceAtMax == null || poIDamping == null)
            {
                return;
            }

            // GetItem's result and its Value are used without a null check.
            if (_DeviceWidget.GetItem("MilliampInputSource").Value.ToString() == "251")
            {
                _DeviceWidget.HideControl(poISourceAtMin);
                _DeviceWidget.HideControl(poISourceAtMax);
                return;
            }
            _DeviceWidget.ShowControl(poISourceAtMin);
            _DeviceWidget.ShowControl(poISourceAtMax);
            _DeviceWidget.ShowControl(poIDamping);

        }

    }
}
