/*
 * Widget mediator whose constructor stores the logger in _Log and whose AfterReadItems override
 * only forwards to the base, adding no behaviour of its own after items are read.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class ChannelsMediator : WidgetMediatorBase
    {
        public ChannelsMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
        : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
    }
}
