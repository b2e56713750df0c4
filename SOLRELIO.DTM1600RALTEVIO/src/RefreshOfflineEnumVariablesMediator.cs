/*
 * After each read, attaches enumerations to enum items and sets their values again, so enum fields
 * show the values just read. AfterReadItems walks the response results. For each result that maps
 * to an EnumDataItem with an enum definition, it takes that enumeration from the device's FDA
 * configuration, attaches it to the item, and then sets the widget value.
 */
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Implements a the Enum value set functionality.
    /// </summary>
    public class RefreshOfflineEnumVariablesMediator : WidgetMediatorBase
    {

        public RefreshOfflineEnumVariablesMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
           
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(string.Format("{0} :: AfterReadItems : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.", GetType().Name));
                return;
            }

            // Results whose name is not an enum item of this widget, or whose item has no enum
            // definition, are skipped without logging.
            foreach (var controls in eventArgs.Response.ResultCollection)
            {
            
                if (_DeviceWidget == null)
                {
                    return;
                }
           
                var tempControl = _DeviceWidget.GetControl(controls.Name);

                EnumDataItem dataItem = _DeviceWidget.GetItem(controls.Name) as EnumDataItem;

                if (dataItem != null)
                {
                    if (dataItem.Definition.Enum != null)
                    {
                        // The lookup returns the first result with this name. If names repeat, the
                        // first result's value is used for every match.
                        var enumResult = eventArgs.Response.ResultCollection.Where(RC => RC.Name == controls.Name).FirstOrDefault();

                        if (enumResult != null && enumResult.Value != null)
                        {
                            // The enumeration is attached before SetValue, so the value is set
                            // once the item's enum list is in place.
                            dataItem.AttachEnumeration(base.Device.FDADeviceConfiguration.GetEnumeration(dataItem.Definition.Enum));
                            _DeviceWidget.SetValue(dataItem.Name, enumResult.Value);
                        }
                        else
                        {
                            // A null value is logged with the item name, and the item keeps its
                            // earlier enumeration and value.
                            _Log.Error(string.Format("{0} :: AfterReadItems : itemValuResult or itemValuResult.Value is Null , Name = {1}.", GetType().Name, controls.Name));
                        }
                    }
                }

            }

        }
    }
}
