/*
 * Shows or hides the EquationSelType control according to EnhancedDensityMode. The check runs
 * once, when subscription is initialized, through a single asynchronous read of that item.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;


namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// This class is ConfigureMatrixWidgetMediator class, inherits WidgetMediatorBase
    /// </summary>
    class ConfigureMatrixWidgetMediator : WidgetMediatorBase
    {
        /// <summary>
        /// ConfigureMatrixWidgetMediator
        /// </summary>
        public ConfigureMatrixWidgetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            //for showing Equation SelectionType when enhanced density mode is enabled.
            HandleEquationLabel();
        }
        /// <summary>
        /// Method to Handle Equation Control when enhanced density mode is enabled.
        /// </summary>
        private void HandleEquationLabel()
        {
            if (_DeviceWidget == null ||  _DeviceWidget.Device == null)
            {
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("EnhancedDensityMode"));
            // The read is asynchronous, so the visibility is set later, in the callback, and not
            // before InitializeSubscription returns.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // The widget and device are checked again because the callback runs after the read
                // completes.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }
                // The panel changes only when the read status is good and a value came back;
                // otherwise its visibility stays as it was.
                if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection.Contains("EnhancedDensityMode"))
                    {
                        if (readResponse.ResultCollection["EnhancedDensityMode"].Value != null)
                        {
                            // The value is converted to an unsigned 16-bit number; 2 shows the
                            // panel, and any other number, for example 1, hides it.
                            bool isVisible = (Convert.ToUInt16(readResponse.ResultCollection["EnhancedDensityMode"].Value) == 2) ? true : false;
                            IControl panel = _DeviceWidget.GetControl("EquationSelType");
                            if (panel != null) panel.Visible = isVisible;
                        }
                    }
                }
            });
        }
    }

}
