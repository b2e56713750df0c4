/*
 * Shows or hides the EquationSelType control depending on the device's EnhancedDensityMode. When
 * subscriptions are set up, the mediator queues an asynchronous read of that single item. Once the
 * reply arrives, it makes the control visible only when the mode equals 2.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Common;
using System;
using WinForms = System.Windows.Forms;

namespace SOLRELIO.DTMOrion
{
    internal class ConfigureMatrixWidgetMediator : WidgetMediatorBase
    {
        public ConfigureMatrixWidgetMediator(string name,
          IWidgetController dataConfiguration, WidgetDefinition widgetDefinition
          , ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        #region Method
        /// <inheritdoc/>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The check runs once per subscription setup, and this class does not watch later
            // changes to the mode.
            this.HandleEquationLabel();
        }
        #endregion

        private void HandleEquationLabel()
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new SOLRELIO.Data.Item("EnhancedDensityMode"));

            this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext { Priority = 0 },
                items, (readResponse) =>
                {
                    // The callback runs only when the read completes, so the widget and device are
                    // checked again before any control is touched.
                    if (_DeviceWidget is null || _DeviceWidget.Device is null)
                    {
                        return;
                    }

                    // The control is left untouched when the read fails, returns no results or
                    // lacks the item. Otherwise a mode of 1 hides the control and a mode of 2
                    // shows it.
                    if (readResponse is not null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                    {
                        var densityModeValue = readResponse.ResultCollection["EnhancedDensityMode"].Value;
                        if (densityModeValue is not null)
                        {
                            var densityMode = System.Convert.ToUInt16(densityModeValue);
                            bool matrixVisibility = (densityMode == 2) ? true : false;
                            var matrixControl = this._DeviceWidget.GetControl("EquationSelType");
                            if (matrixControl is not null)
                            {
                                matrixControl.Visible = matrixVisibility;
                            }
                        }
                    }
                });
        }
    }
}
