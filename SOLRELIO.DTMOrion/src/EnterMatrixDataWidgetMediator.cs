using System.Text;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Mediator that updates labels based Molecular weight present state
    /// </summary>
    internal class EnterMatrixDataWidgetMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the EnterMatrixDataWidgetMediator class.
        /// </summary>
        /// <param name="name">Name unqiue to device and loop.</param>
        /// <param name="dataConfiguration">The WidgetController instance.</param>
        /// <param name="widgetDefinition">The WidgetDefinition.</param>
        /// <param name="logger">logger reference</param>
        public EnterMatrixDataWidgetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Initialize all the requird Datasubscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Both concentration fields get the same unit, set once when subscriptions are
            // created; a later feature change does not update them.
            SetLabelUnit("CurveTemperature1Concentration2");
            SetLabelUnit("CurveTemperature1Concentration1");
        }

        /// <summary>
        /// Set the label unit based on Concentration Units.
        /// </summary>
        /// <param name="name">Widget name.</param>
        private void SetLabelUnit(string name)
        {
            // A missing control, or one that is not a TextControl, is skipped without error.
            TextControl tModel = _DeviceWidget.GetControl(name) as TextControl;
            if (tModel != null)
            {
                // With the feature on, the unit shows the "gPermol" resource; otherwise the unit
                // is cleared rather than left stale.
                if (Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    tModel.SetUnitText(Device.ResourceProvider.GetString("gPermol"));
                }
                else
                {
                    tModel.SetUnitText(string.Empty);
                }
            }
        }
    }
}
