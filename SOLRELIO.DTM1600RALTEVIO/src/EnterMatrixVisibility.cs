/*
 * Makes parts of the matrix-entry layout read-only from two device values, EnableLockedEDCurves
 * and EnhancedDensityMode. Both are fetched together in one asynchronous priority-0 read, started
 * after the base subscription setup. A lock flag of 1 disables
 * EnterMatrixDataWidgetConfigureLayout, and a density mode of 1 or 2 disables
 * EnterMatrixLayout2Layout; the two rules apply independently. Controls are never re-enabled here.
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
    class EnterMatrixVisibility : WidgetMediatorBase
    {
        public EnterMatrixVisibility(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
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
            _Log.Debug("EnterMatrixVisibility mediator");
            // With no widget or device, no read is issued.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            SOLRELIO.Data.ItemCollection lItemCollection = new SOLRELIO.Data.ItemCollection();
            lItemCollection.Add(new SOLRELIO.Data.Item("EnableLockedEDCurves"));
            lItemCollection.Add(new SOLRELIO.Data.Item("EnhancedDensityMode"));
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, lItemCollection,
               delegate(ReadResponse readResponse)
               {
                   // The callback runs later, so it logs an error and stops if the widget or
                   // device is gone by then.
                   if (_DeviceWidget == null || _DeviceWidget.Device == null)
                   {
                       _Log.Error("EnterMatrixVisibility :: EnableOrDisable : _DeviceWidget or _DeviceWidget.Device is null");
                       return;
                   }
                   // A bad status or missing result collection leaves every control as it is.
                   if (readResponse != null && readResponse.ResultCollection != null &&
                       StatusCode.IsGood(readResponse.Status))
                   {
                       // Both values default to 0, so a missing or null result counts as unlocked
                       // with mode 0.
                       short enableLockedEDCurves = 0;
                       short enhancedDensityMode = 0;
                       if (readResponse.ResultCollection.Contains("EnableLockedEDCurves") &&
                           readResponse.ResultCollection["EnableLockedEDCurves"].Value != null)
                       {
                           // Parses the value's text form. For example, "1" gives 1, while "1.0"
                           // fails and leaves 0.
                           short.TryParse((readResponse.ResultCollection["EnableLockedEDCurves"].Value).ToString(), out enableLockedEDCurves);
                       }
                       if (readResponse.ResultCollection.Contains("EnhancedDensityMode") &&
                           readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                       {
                           short.TryParse((readResponse.ResultCollection["EnhancedDensityMode"].Value).ToString(), out enhancedDensityMode);
                       }

                       // The outer test is the union of both rules, and each inner test picks its
                       // own control. For example, flag 0 with mode 2 disables only the layout-2
                       // control, and flag 1 with mode 0 disables only the configure layout.
                       if (enableLockedEDCurves == 1 || enhancedDensityMode == 1 || enhancedDensityMode == 2)
                       {
                           IControl enterMatrixDataWidgetConfigureLayoutControl = _DeviceWidget.GetControl("EnterMatrixDataWidgetConfigureLayout");
                           IControl enterMatrixLayout2LayoutControl = _DeviceWidget.GetControl("EnterMatrixLayout2Layout");
                           // The flag itself must be 1 here, because the outer test also passes
                           // for modes 1 and 2 alone.
                           if(enterMatrixDataWidgetConfigureLayoutControl != null && enableLockedEDCurves == 1)
                           {
                               enterMatrixDataWidgetConfigureLayoutControl.Enabled = false;
                               _Log.Debug("Fluid Density at Specified Temperature and Concentration Table is Read Only");
                           }
                           // A missing layout-2 control is skipped without logging.
                           if (enterMatrixLayout2LayoutControl != null)
                           {
                               if( enhancedDensityMode == 2 || enhancedDensityMode == 1 )
                               {
                                   enterMatrixLayout2LayoutControl.Enabled = false;
                                   _Log.Debug("Fluid Density at Reference Temperature and Specified Concentration");
                               }
                           }
                       }
                   }
               }
           );
        }
    }
}
