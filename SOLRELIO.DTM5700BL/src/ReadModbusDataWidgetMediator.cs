/*
 * After subscribing, reads the Modbus data type and starting address from the device. When either
 * item is present with a null value, writes the values 2 and 120 to the Modbus over HART data type
 * and starting address items. A successful write is followed by a read of the data type, data
 * value and starting address. The steps are chained through AsyncIO callbacks, so each request
 * starts only after the previous one completes.
 */
using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Controls;

using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.DTM5700DTM.Enums;



namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class <see cref="ReadModbusDataWidgetMediator"/> provides implementation of UI mediator for ReadModbusData tool
    /// </summary>
    internal class ReadModbusDataWidgetMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public ReadModbusDataWidgetMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;

        }

        public override void InitializeSubscription()
        {
            // Base subscription setup runs before the reads start.
            base.InitializeSubscription();

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item(Commands.CommunicationProps.ModbusHartDataType));
            itemCollection.Add(new Item(Commands.CommunicationProps.ModbusStartingAddress));

            // The read uses priority 0 and the widget's session ID, and its callback holds the
            // rest of the sequence.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = _DeviceWidget.SessionID }, itemCollection,
                delegate (SOLRELIO.Client.ReadResponse readResponse)
                {
                    // A missing or empty response ends the chain with no write.
                    if (readResponse != null
                    && readResponse.ResultCollection != null
                    && readResponse.ResultCollection.Count > 0)
                    {
                        // An item absent from the result does not trigger the write; only an item
                        // that is present with a null value does.
                        if ((readResponse.ResultCollection.Contains(Commands.CommunicationProps.ModbusStartingAddress)
                            && readResponse.ResultCollection[Commands.CommunicationProps.ModbusStartingAddress].Value == null)
                            ||
                           (readResponse.ResultCollection.Contains(Commands.CommunicationProps.ModbusHartDataType)
                            && readResponse.ResultCollection[Commands.CommunicationProps.ModbusHartDataType].Value == null))
                        {
                            ItemValueCollection itemValueCollection = new ItemValueCollection();
                            itemValueCollection.Add(new ItemValue(Commands.CommunicationProps.ModbusOverHartDataType, 2));
                            itemValueCollection.Add(new ItemValue(Commands.CommunicationProps.ModbusOverHartStartingAddress, 120));

                            // The write context carries priority 0 but no session ID, unlike the
                            // read requests.
                            _DeviceWidget.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, itemValueCollection,
                               delegate (SOLRELIO.Client.WriteResponse writeResponse)
                               {
                                   // The widget and device are checked only once the write has
                                   // completed, before the next read is issued.
                                   if (_DeviceWidget == null
                                   || _DeviceWidget.Device == null)
                                   {
                                       return;
                                   }

                                   // The follow-up read happens only when the write status counts
                                   // as good; a failed write ends the chain without logging.
                                   if (writeResponse != null
                                   && SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status))
                                   {
                                       ItemCollection itemCollectionData = new ItemCollection();
                                       itemCollectionData.Add(new Item(Commands.CommunicationProps.ModbusHartDataType));
                                       itemCollectionData.Add(new Item(Commands.CommunicationProps.ModbusDataValue));
                                       itemCollectionData.Add(new Item(Commands.CommunicationProps.ModbusStartingAddress));

                                       _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = _DeviceWidget.SessionID }, itemCollectionData,
                                          delegate (SOLRELIO.Client.ReadResponse readRsesponse)
                                          {
                                              if (readRsesponse != null)
                                              {
                                                  StatusCode.IsGood(readRsesponse.Status);
                                              }
                                          });
                                   }
                               });
                        }
                    }
                });
        }
    }
}
