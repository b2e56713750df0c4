/*
 * Sets the ChannelAPort1 item of the widget to the localized string under
 * res_EThernetChannelAPort1 when the mediator initializes, and then calls ClearHotItem for that
 * item. If _DeviceWidget is null, nothing runs, not even base.Initialize.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System.Text;
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;

    using SOLRELIO.Common;

    /// <summary>
    /// This class initilizes UI widget with default value of related data item 
    /// </summary>
    public class WriteDefaultMediatorPort1 : WidgetMediatorBase
    {

        #region Constructors
        public WriteDefaultMediatorPort1(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Methods
        public override void Initialize()
        {
            if (_DeviceWidget == null)
            {
                return;
            }
            base.Initialize();
            // The user value comes from Device.ResourceProvider, so it follows the resource text
            // for the active language.
            _DeviceWidget.SetUserValue("ChannelAPort1", Device.ResourceProvider.GetString("res_EThernetChannelAPort1"));
            _DeviceWidget.ClearHotItem("ChannelAPort1");
        }
        #endregion Public methods

    }

}
