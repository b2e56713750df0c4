/*
 * Collects the names of items whose device values change and counts subscription callbacks, then
 * refreshes thirty-two enum configuration items once both conditions are met. DeviceValueChanged
 * records each changed item name once in _TotalizerLst and resets the subscription counter to
 * zero. AfterSubscribe increments the counter and, on exactly the third call since the last reset,
 * runs ListedTotalizerRefreshItems. That method calls RefreshEnumItems for ConfigItem1 through
 * ConfigItem32 only when the list holds all thirty names it checks: fourteen device labels,
 * fourteen user-defined names and two enable flags. GetPrefixLabel maps totalizer and inventory
 * configuration names to localized resource strings.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using NLog;

    using SOLRELIO.Common;

    /// <summary>
    /// Class to update the enumset based on its dependency
    /// </summary>
    internal partial class InputAssemblyFeatureRefresherMediator : WidgetMediatorBase
    {
        #region Private fields

        private bool IsLabelUpdated = false;
        /// <summary>
        /// Counts AfterSubscribe calls since the most recent device value change; only the value 3
        /// triggers the refresh.
        /// </summary>
        private int _SubscriptionCount = 0;

        /// <summary>
        /// Holds each changed item name at most once; ListedTotalizerRefreshItems tests it for the
        /// full set of required names.
        /// </summary>
        private List<String> _TotalizerLst = new List<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Intializes a new instance of InputAssemblyFeatureRefresherMediator
        /// </summary>
        /// <param name="name">string, Logical name of the widget.</param>
        /// <param name="dataConfiguration">IWidgetController, Reference to the widget controller.</param>
        /// <param name="widgetDefinition">WidgetDefinition, Reference to the widget defination.</param>
        /// <param name="logger">Logger, Logger object for logging purpose.</param>
        public InputAssemblyFeatureRefresherMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Records the name of the data item whose device value changed.
        /// </summary>
        /// <param name="sender">widget data item object</param>
        /// <param name="eventArgs">data item event args object</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Restarts the count, so a refresh needs three more AfterSubscribe calls after the
            // latest value change. For example: change, subscribe, subscribe, change, subscribe
            // leaves the count at 1 and no refresh runs.
            _SubscriptionCount = 0;

            // The Contains check keeps duplicates out, so repeated changes of the same item do not
            // grow the list.
            if (!_TotalizerLst.Contains(eventArgs.Item.Name))
            { _TotalizerLst.Add(eventArgs.Item.Name); }

            // The name is recorded before this type check, so a non-enum item still counts toward
            // the required set; the check only logs an error.
            if (!(eventArgs.Item is EnumDataItem))
            {
                _Log.Error("FeatureRefresherItem :: DeviceValueChanged : verification value is NULL ");
                return;
            }
        }

        /// <summary>
        /// Method checks the listed Totalizer name, if it contains the related labels,
        /// it will get update corresponding labels to FRX file enums.
        /// </summary>
        private void ListedTotalizerRefreshItems()
        {
            // Every one of the thirty names must have been seen. If even one, such as enable_api,
            // is absent, none of the config items are refreshed.
            if (_TotalizerLst.Contains("Totalizer1Devicelabel")
                && _TotalizerLst.Contains("Totalizer2Devicelabel")
                && _TotalizerLst.Contains("Totalizer3Devicelabel")
                && _TotalizerLst.Contains("Totalizer4Devicelabel")
                && _TotalizerLst.Contains("Totalizer5Devicelabel")
                && _TotalizerLst.Contains("Totalizer6Devicelabel")
                && _TotalizerLst.Contains("Totalizer7Devicelabel")
                && _TotalizerLst.Contains("Totalizer8InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer9InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer10InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer11InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer12InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer13InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer14InvDevicelabel")
                && _TotalizerLst.Contains("Totalizer1UserDefinedName")
                && _TotalizerLst.Contains("Totalizer2UserDefinedName")
                && _TotalizerLst.Contains("Totalizer3UserDefinedName")
                && _TotalizerLst.Contains("Totalizer4UserDefinedName")
                && _TotalizerLst.Contains("Totalizer5UserDefinedName")
                && _TotalizerLst.Contains("Totalizer6UserDefinedName")
                && _TotalizerLst.Contains("Totalizer7UserDefinedName")
                && _TotalizerLst.Contains("Totalizer8InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer9InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer10InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer11InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer12InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer13InvUserDefinedName")
                && _TotalizerLst.Contains("Totalizer14InvUserDefinedName")
                && _TotalizerLst.Contains("CM_enable")
                && _TotalizerLst.Contains("enable_api")
                )
            {
                // All thirty-two config items are refreshed in order, one call each, with no
                // condition per item.
                RefreshEnumItems("ConfigItem1");
                RefreshEnumItems("ConfigItem2");
                RefreshEnumItems("ConfigItem3");
                RefreshEnumItems("ConfigItem4");
                RefreshEnumItems("ConfigItem5");
                RefreshEnumItems("ConfigItem6");
                RefreshEnumItems("ConfigItem7");
                RefreshEnumItems("ConfigItem8");
                RefreshEnumItems("ConfigItem9");
                RefreshEnumItems("ConfigItem10");
                RefreshEnumItems("ConfigItem11");
                RefreshEnumItems("ConfigItem12");
                RefreshEnumItems("ConfigItem13");
                RefreshEnumItems("ConfigItem14");
                RefreshEnumItems("ConfigItem15");
                RefreshEnumItems("ConfigItem16");
                RefreshEnumItems("ConfigItem17");
                RefreshEnumItems("ConfigItem18");
                RefreshEnumItems("ConfigItem19");
                RefreshEnumItems("ConfigItem20");
                RefreshEnumItems("ConfigItem21");
                RefreshEnumItems("ConfigItem22");
                RefreshEnumItems("ConfigItem23");
                RefreshEnumItems("ConfigItem24");
                RefreshEnumItems("ConfigItem25");
                RefreshEnumItems("ConfigItem26");
                RefreshEnumItems("ConfigItem27");
                RefreshEnumItems("ConfigItem28");
                RefreshEnumItems("ConfigItem29");
                RefreshEnumItems("ConfigItem30");
                RefreshEnumItems("ConfigItem31");
                RefreshEnumItems("ConfigItem32");
            }
        }
        /// <summary>
        /// Returns the resource string for a totalizer or inventory configuration name. It returns
        /// an empty string when the device or resource provider is missing, when the name is null
        /// or empty, or when the name matches no case.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string prefixLabel = string.Empty;

            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return prefixLabel;
            }

            // The case labels must match item names exactly, including the spelling
            // "ConfigInventry". They map to resource keys spelled "configinventory".
            switch (itemName)
            {
                case ("ConfigTotalizer1"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;
                case ("ConfigTotalizer2"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;
                case ("ConfigTotalizer3"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;
                case ("ConfigTotalizer4"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;
                case ("ConfigTotalizer5"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;
                case ("ConfigTotalizer6"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;
                case ("ConfigTotalizer7"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;
                case ("ConfigInventry1"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case ("ConfigInventry2"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case ("ConfigInventry3"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case ("ConfigInventry4"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case ("ConfigInventry5"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case ("ConfigInventry6"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case ("ConfigInventry7"):
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory7");
                    break;

            }
            return prefixLabel;
        }

        /// <summary>
        /// Called after widget subscribe
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The subscription event</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The counter is compared with 3 for equality, so the fourth and later calls do
            // nothing until DeviceValueChanged resets it to zero.
            _SubscriptionCount++;
            if (_SubscriptionCount == 3)
            {
                ListedTotalizerRefreshItems();
            }
        }
        #endregion Methods
    }
}
