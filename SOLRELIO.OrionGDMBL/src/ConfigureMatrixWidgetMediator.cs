/*
 * Reads the enhanced density mode from the device whenever the widget's subscription is set up,
 * and the callback of that asynchronous read shows the EquationSelType control for mode 2 and
 * hides it for any other value.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using System.Windows;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.OrionGDMBL
{
    /// <summary>
    /// Shows the equation selector only when the enhanced density mode is 2.
    /// </summary>
    internal class ConfigureMatrixWidgetMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConfigureMatrixWidgetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after the base subscription setup, so each time subscription is initialized one
            // new read is issued.
            HandleEquationLabel();

        }

        private void HandleEquationLabel()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;


            ItemCollection itemColl = new ItemCollection();
            itemColl.Add(new Item("EnhancedDensityMode"));

            // Priority 0, and the result is applied only when the status is good and the item is
            // present; otherwise visibility stays as it was.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, itemColl, readResponse =>
                {
                    // The widget or device can be gone by the time the read completes, so both are
                    // checked again inside the callback.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                        return;


                    if (readResponse != null && readResponse.ResultCollection != null
                      && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                    {
                        object Value = (readResponse.ResultCollection["EnhancedDensityMode"]).Value;
                        if (Value != null)
                        {
                            // Convert.ToUInt16 throws on non-numeric or negative values; for
                            // example 2 gives true, while 1 or 3 gives false and hides the
                            // control.
                            bool Visible = (Convert.ToUInt16(Value) == 2) ? true : false;
                            IControl con = _DeviceWidget.GetControl("EquationSelType");
                            if (con != null)
                            {
                                // A missing control is skipped without logging.
                                con.Visible = Visible;
                            }
                        }
                    }
                });


        }
    }
}
