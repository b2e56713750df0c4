/*
 * Disables the WATERREFTEMP and WATERREFDENS controls when the device's EnhancedDensityMode value
 * is 1, 3, 5 or 7. The value is fetched once, by an asynchronous priority-1 read started after the
 * base subscription setup. These controls are only ever disabled here, never re-enabled, so any
 * other mode leaves them in whatever state they already have.
 */
using NLog;
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class DeriveVariableMediator : WidgetMediatorBase
    {
        public DeriveVariableMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            EnableOrDisable();
        }

        private void EnableOrDisable()
        {
            _Log.Debug("DeriveVariableMediator Mediator");
            // With no widget or device, no read is issued.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            SOLRELIO.Data.ItemCollection lItemCollection = new SOLRELIO.Data.ItemCollection();
            lItemCollection.Add(new SOLRELIO.Data.Item("EnhancedDensityMode"));
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 1 }, lItemCollection,
               delegate(ReadResponse readResponse)
               {             
                   // The callback runs later, so the widget and device are checked again before
                   // any control is touched.
                   if (_DeviceWidget == null || _DeviceWidget.Device == null)
                   {
                       return;
                   }
                   // A bad status, a missing result or a null value leaves both controls
                   // unchanged.
                   if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status))
                   {
                       if (readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                       {
                           object val = readResponse.ResultCollection["EnhancedDensityMode"].Value;
                           if (val != null)
                           {
                               // For example, mode 3 disables both controls, while mode 0 or 2
                               // changes nothing. Convert.ToInt16 throws if the value cannot be
                               // converted to a 16-bit integer.
                               if (Convert.ToInt16(val) == 1 || Convert.ToInt16(val) == 3 ||
                                   Convert.ToInt16(val) == 5 || Convert.ToInt16(val) == 7)
                               {
                                   IControl waterRefTempControl = _DeviceWidget.GetControl("WATERREFTEMP");
                                   IControl waterRefDensControl = _DeviceWidget.GetControl("WATERREFDENS");

                                   // Both controls must exist; if either is missing, neither is
                                   // disabled.
                                   if (waterRefTempControl != null && waterRefDensControl != null)
                                   {                                   
                                       waterRefTempControl.Enabled = waterRefDensControl.Enabled = false;
                                   
                                   }
                               }
                           }
                       }                      
                   }
               }
           );
        }
    }
}
