/*
 * Chooses the option list for the "DiscreteInputActionCode" item when the subscription result
 * arrives, based on the world area code and printer type it contains. When both parse and the
 * printer type is not 6, area code 1 attaches one enumeration and area code 0 another. The item's
 * value is then written back through the widget controller, or 1 when it has no value. Any other
 * area code, printer type 6, or an item that is not an EnumDataItem leaves the item unchanged.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using System;


namespace SOLRELIO.DTM5700BL 
{
    /// <summary>
    /// WorldAreaCodeMediator class
    /// </summary>
    class WorldAreaCodeMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorldAreaCodeMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="dataConfiguration">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public WorldAreaCodeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger) 
        {             
            // Keeps the logger in _Log, which every error path of AfterSubscribe writes to.
            _Log = logger;
        }

        /// <summary>
        /// Set the values after the subscription is done
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The subscription event args</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            // The widget and the device are both needed to fetch the item and the enumerations, so
            // a null one ends the handler after logging.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("WorldAreaCodeMediator :: AfterSubscribe : DeviceWidget or Device is null");
                return;
            }

            // A missing response or result collection is logged, and nothing else happens.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("WorldAreaCodeMediator :: AfterSubscribe : eventArgs or eventArgs.Response or ResultCollection is null");
                return;
            }
            // The block is entered only when both keys are present with values, since both
            // are then read.
            if ((eventArgs.Response.ResultCollection.Contains("WorldAreaCode") && eventArgs.Response.ResultCollection["WorldAreaCode"].Value != null)
                && (eventArgs.Response.ResultCollection.Contains("printer_type") && eventArgs.Response.ResultCollection["printer_type"].Value != null))
            {
                ushort worldAreaCode;
                // Parsing into ushort fails on text, negatives or values over 65535. A failure in
                // either parse goes to the else branch and is logged.
                bool isWorldAreaCodeParsed = ushort.TryParse(eventArgs.Response.ResultCollection["WorldAreaCode"].Value.ToString(), out worldAreaCode);
                ushort printerType;
                bool isPrinterTypeParsed = ushort.TryParse(eventArgs.Response.ResultCollection["printer_type"].Value.ToString(), out printerType);
                if (isWorldAreaCodeParsed && isPrinterTypeParsed )
                {
                    EnumDataItem action = _DeviceWidget.GetItem("DiscreteInputActionCode") as EnumDataItem;
                    // Printer type 6, or an item that is missing or not an enumeration, skips the
                    // whole area-code choice without logging. For example, area code 1 with
                    // printer type 6 leaves the list as it was.
                    if (action != null && printerType != 6)
                    {
                        //if country code = ROW =>  RESET
                        if (worldAreaCode == 1)
                        {
                            // Area code 1 uses this print enumeration. If the configuration has no
                            // enumeration by this name, the item is left alone.
                            EnumerationDefinition enumItem = _DeviceWidget.Device.FDADeviceConfiguration.GetEnumeration("DiscreteInputActionCodeEnumerationPrint");
                            if (enumItem != null)
                            {
                                action.AttachEnumeration(enumItem);
                                // With a name and a value present, the current value is written
                                // back so it is applied under the enumeration just attached.
                                if (!string.IsNullOrEmpty(action.Name) && action.Value != null)
                                {
                                    
                                        _DeviceWidget.SetValue(action.Name, action.Value);
                                    
                                }
                                else
                                {
                                    //if null set to default 1.
                                    _DeviceWidget.SetValue(action.Name, 1);
                                    // The fallback value 1 has already been written when this
                                    // error is logged, so the log marks a substituted value, not a
                                    // skipped write.
                                    _Log.Error("WorldAreaCodeMediator :: AfterSubscribe : enumItem Value is null");
                                }
                            }
                        }
                        //if country code = NA =>  Reset;Reprint Last Ticket;Print Last Custody Transfer Ticket
                        else if (worldAreaCode == 0)
                        {
                            // Area code 0 uses a different enumeration, with the same write-back
                            // and the same fallback to 1. Other area codes, such as 2, fall
                            // through with no change.
                            EnumerationDefinition enumItem = _DeviceWidget.Device.FDADeviceConfiguration.GetEnumeration("DiscreteInputActionEnumerationPrintTick");
                            if (enumItem != null)
                            {
                                action.AttachEnumeration(enumItem);
                                if (!string.IsNullOrEmpty(action.Name) && action.Value != null)
                                {
                                        _DeviceWidget.SetValue(action.Name, action.Value);                                   
                                }                                
                                else
                                {
                                    //if null set to default 1.
                                    _DeviceWidget.SetValue(action.Name, 1);
                                    _Log.Error("WorldAreaCodeMediator :: AfterSubscribe : enumItem Value is null");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when either value fails to parse; the handler only logs and returns.
                    _Log.Error("WorldAreaCodeMediator :: AfterSubscribe : result is false");
                    return;
                }
            }
        }

    }
}
