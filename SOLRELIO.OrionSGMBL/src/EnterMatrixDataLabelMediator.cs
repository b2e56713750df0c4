/*
 * Sets the gas entry labels and units from the GasPurityVariable enum item once the subscription
 * is in place. The string form of the item value picks the text. With "1", both gas fields get the
 * gPermol unit and the MW labels. With "0" or "2", the units are cleared and the SG or RD labels
 * are used. Nothing in this class applies the text again when the item changes later.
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
    internal class EnterMatrixDataLabelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public EnterMatrixDataLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Both helpers read the same GasPurityVariable item, so the units and labels always
            // agree with each other.
            SetUnits("PrimaryGas", "SecondaryGas", "GasPurityVariable");
            SetLabels("PureGastext", "SecondGastext", "GasPurityVariable");
        }

        

        /// <summary>
        /// Finds the two text controls and the enum item by name. If any of them is missing or the
        /// item has no value, it returns and leaves the units unchanged.
        /// </summary>
        private void SetUnits(string primaryName,string secondaryName,string gasPurity)
        {
            TextControl primaryControl = _DeviceWidget.GetControl(primaryName) as TextControl;
            TextControl secondaryControl = _DeviceWidget.GetControl(secondaryName) as TextControl;
            EnumDataItem item = _DeviceWidget.GetItem(gasPurity) as EnumDataItem;
            if (primaryControl == null || secondaryControl == null || gasPurity == null || item == null || item.Value == null)
            {
                return;
            }
            // The value is compared through its string form. Only "1" gets the gPermol unit, and
            // every other value, including "0" and "2", sets the units to an empty string.
            if (item.Value.ToString() == "1")
            {
                primaryControl.SetUnitText(this.Device.ResourceProvider.GetString("gPermol"));
                secondaryControl.SetUnitText(this.Device.ResourceProvider.GetString("gPermol"));
            }
            else
            {
                primaryControl.SetUnitText(string.Empty);
                secondaryControl.SetUnitText(string.Empty);
            }
        }

        /// <summary>
        /// Chooses the resource keys for the pure gas and second gas labels from the same enum
        /// value that SetUnits reads.
        /// </summary>
        private void SetLabels(string namePure, string nameSecond,string gasPurity)
        {
            // The resource provider is needed for every label, so without it the method leaves
            // both blocks as they are.
            if (_DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                return;
            }
            StaticTextBlock tbPureGas = _DeviceWidget.GetControl(namePure) as StaticTextBlock;
            StaticTextBlock tbSecondGas = _DeviceWidget.GetControl(nameSecond) as StaticTextBlock;
            EnumDataItem item = _DeviceWidget.GetItem(gasPurity) as EnumDataItem;
            if (tbPureGas == null || tbSecondGas == null || item == null || item.Value == null)
            {
                return;
            }
            // Three separate comparisons are used here. A value other than "0", "1" or "2" matches
            // none of them, so the existing label text stays.
            if (item.Value.ToString() == "1")
            {

                tbPureGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterMWPuregas"));
                tbSecondGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterMWSecondgas"));
            }
            if (item.Value.ToString() == "0")
            {
                tbPureGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterSGPuregas"));
                tbSecondGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterSGSecondgas"));
            }
            if (item.Value.ToString() == "2")
            {
                tbPureGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterRDPuregas"));
                tbSecondGas.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_EnterRDSecondgas"));
            }
        }
    }
}
