/*
 * Sets the unit text of the two concentration entry controls once the subscription is in place.
 * When the device reports the IsOrionMolecularWeight feature, they show the gPermol resource
 * string. Otherwise the unit text is cleared.
 */
using System;
using System.Text;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    internal class EnterMatrixDataWidgetMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public EnterMatrixDataWidgetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetLabelUnit("CurveTemperature1Concentration2");
            SetLabelUnit("CurveTemperature1Concentration1");
        }

        /// <summary>
        /// A name that does not resolve to a TextControl is skipped without any message. The other
        /// call still runs.
        /// </summary>
        private void SetLabelUnit(string name)
        {
            TextControl tx = _DeviceWidget.GetControl(name) as TextControl;
            if (tx != null)
            {
                // The feature flag is read on every call, so each control reflects the device
                // state at subscription time.
                if (this.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    tx.SetUnitText(this.Device.ResourceProvider.GetString("gPermol"));
                }
                else
                {
                    tx.SetUnitText(string.Empty);
                }
            }
        }
    }
}
