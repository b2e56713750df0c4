/*
 * Sets the visibility of the NomAOutputsAssignedtoChannelC text once the widget is subscribed,
 * deciding from three device feature flags.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// RoutineMaintenanceWidgetMediator class.
    /// </summary>
    public class RoutineMaintenanceWidgetMediator : WidgetMediatorBase
    {
        /// <summary>
        /// RoutineMaintenanceWidgetMediator Constructor.
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="dataConfiguration">DataIController</param>
        /// <param name="widgetDefinition">WidgetDefinition</param>
        public RoutineMaintenanceWidgetMediator
        (
            string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The logger also goes to the base constructor; _Log is what this class logs through.
            _Log = logger;
        }

        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender">sendre</param>
        /// <param name="eventArgs">EventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // The text shows when IsChannelBSecondaryOutput is off and either meter verification
            // is unlicensed or no enhanced core processor is connected. Example: channel B
            // secondary off, meter verification licensed and enhanced processor connected falls to
            // the else branch and hides it; channel B secondary on always hides it.
            if ((!Device.IsFeatureEnabled("IsChannelBSecondaryOutput") && !Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed")))
            {
                HideOrShowControl("NomAOutputsAssignedtoChannelC", true);
            }
            else if (!Device.IsFeatureEnabled("IsChannelBSecondaryOutput") && Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed") && !Device.IsFeatureEnabled("IsEnhancedCoreProcessorConnected"))
            {
                HideOrShowControl("NomAOutputsAssignedtoChannelC", true);
            }
            else
            {
                HideOrShowControl("NomAOutputsAssignedtoChannelC", false);
            }

        }

        /// <summary>
        /// Hides or show control
        /// </summary>
        /// <param name="name">Controlname</param>
        /// <param name="status">status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // status is assigned straight to Visible, so true shows the control; a missing
            // control, or one that is not a StaticTextBlock, is left unchanged.
            IControl control = _DeviceWidget.GetControl(name);

            if (control != null)
            {
                StaticTextBlock widget = control as StaticTextBlock;

                if (widget != null)
                {
                    widget.Visible = status;
                }
            }
        }
    }
}
