using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Mediator to change the Specific gravity group label between
    /// specific gravity, relative density and molecular weight depending on the enabled feature
    /// </summary>
    public class MeasurementMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public MeasurementMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is the key method which will be called
        /// when Widget created.  All initialization and item preparation
        /// should be done here.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // If the "SpecificGravity" control is missing or is not a GroupBoxLayout, myGroupbox
            // is null and SetLabelText throws.
            GroupBoxLayout myGroupbox = this._DeviceWidget.GetControl("SpecificGravity") as GroupBoxLayout;
            if (Device.IsFeatureEnabled("IsOrionSpecificGravity")) {
                myGroupbox.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("res_SPGrav"));
            }
            else if (Device.IsFeatureEnabled("IsOrionRelativeDensity")) {
                myGroupbox.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("RelativeDensity"));
            }
            else {
                myGroupbox.SetLabelText(this._DeviceWidget.ResourceProvider.GetString("MolecularWeight"));
            }
        }
    }
}
