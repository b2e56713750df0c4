/*
 * Mediator for a channels widget that adds no behaviour of its own. The constructor passes
 * everything to WidgetMediatorBase and keeps the logger in _Log, and AfterReadItems only forwards
 * to the base handler.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
namespace SOLRELIO.DTM1600RALTEVIO
{
    class ChannelsMediator : WidgetMediatorBase
    {
        public ChannelsMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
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
