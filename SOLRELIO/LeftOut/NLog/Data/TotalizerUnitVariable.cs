using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Localization;
using NLog;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents the Totalizer Unit Variable data item.
    /// </summary>
    /// <remarks></remarks>
    public class TotalizerUnitVariable : DataItem
    {
        #region Members
        /// <summary>
        /// dataItemDef.SpecialUnit names the tag whose value selects the totalizer source. That
        /// value is kept in TotalizerSourcevalue.
        /// </summary>
        VariableDefinition dataItemDef;
        IResourceProvider StringProvider;
        int TotalizerSourcevalue;
        IDevice _device;
        String FormattedText = String.Empty;
        DataItem _UnitdataItem;
        /// <summary>
        /// These names track the unit tag on the shared "TotalizerUnitAssignment" subscription. The
        /// old name is removed from that subscription when the next unit item is created.
        /// </summary>
        public String OldUnitdataItemName = String.Empty;
        public String NewUnitdataItemName = String.Empty;
        /// <summary>
        /// This caches bindable unit items by tag name, so each is created and subscribed only once
        /// per instance.
        /// </summary>
        Dictionary<String, DataItem> DataItemDictionary = new Dictionary<String, DataItem>();
        #endregion

        #region Ctor
        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="EnumDataItem" />.
        /// </summary>
        /// <remarks>
        /// This data item is a similar to 'SpecialUnit' variable or a PV Unit. It's value varies based on the value from another tag. 
        /// In a way, the value for this data item is not dependent on anything on UI. But it is linked to another tag in the device.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public TotalizerUnitVariable(VariableDefinition dataItemDefinition, SOLRELIO.Network.IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            dataItemDef = dataItemDefinition;
            StringProvider = stringProvider;
            _device = device;
            // The source tag is read and watched only when the device returns a subscription.
            // Otherwise the text stays empty.
            IDeviceDataSubscription TotalizerSubscription = device.GetOrCreateSubscription("TotalizerSourceSubscription");
            if (TotalizerSubscription != null)
            {
                // The source is read directly so a unit is shown before the first subscription
                // event.
                TotalizerSourcevalue = device.ReadValue<int>(dataItemDef.SpecialUnit);

                UpdateUnit();
                // The handler is attached before Subscribe, so no event raised by subscribing is
                // missed.
                TotalizerSubscription.DeviceSubscriptionEvent += DataSubscription_DeviceSubscriptionEvent;

                //Add the subcriptionItems
                if (!(TotalizerSubscription.ContainsItem(dataItemDef.SpecialUnit)))
                {
                    TotalizerSubscription.AddItem(new Item(dataItemDef.SpecialUnit));
                }
                TotalizerSubscription.Subscribe();
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Override for getting the formatted value for the bindable Totalizer unit
        /// </summary>
        /// <returns>string of the bindable TotalizerUnitVariable</returns>
        public override string GetFormatedText()
        {
            return FormattedText;
        }

        /// <summary>
        /// The unit is resolved through a chain: source value, then the item of
        /// TotalizerSourceConfigurationEnumeration, then the variable named by that item, then its
        /// Unit tag, then the bindable unit item. If any link is missing or empty, the previous
        /// text stays in place.
        /// </summary>
        private void UpdateUnit()
        {
            if (_device == null)
            {
                return;
            }
            // This 'TotalizerSourceConfigurationEnumeration' is a variable defined in FDADeviceConfiguration.xml
            EnumerationDefinition TotalizerSourceConfigEnumDef = _device.FDADeviceConfiguration.GetEnumeration("TotalizerSourceConfigurationEnumeration");
            EnumItemDefinition TotalizerSourceEnumerationItem = TotalizerSourceConfigEnumDef.GetItemMatchingValue(TotalizerSourcevalue);
            if (TotalizerSourceEnumerationItem != null)
            {
                VariableDefinition TotalizerSourceVariable = this._device.GetVariableDefinition(TotalizerSourceEnumerationItem.Name);
                if (TotalizerSourceVariable != null && TotalizerSourceVariable.Unit != null && !(String.IsNullOrEmpty(TotalizerSourceVariable.Unit)))
                {
                    VariableDefinition unitVaribale = this._Device.GetVariableDefinition(TotalizerSourceVariable.Unit);
                    if (unitVaribale != null)
                    {
                        // The names shift only when the unit tag actually changes. Repeated
                        // updates with the same source therefore keep OldUnitdataItemName pointing
                        // at the tag used before the last change.
                        if (unitVaribale.Name != NewUnitdataItemName)
                        {
                            OldUnitdataItemName = NewUnitdataItemName;
                            NewUnitdataItemName = unitVaribale.Name;
                        }
                        _UnitdataItem = GetOrCreateBindableDataItem(unitVaribale.Name);

                        if (_UnitdataItem != null)
                        {
                            // A unit item with no text yet is filled from a direct device read, so
                            // the shown text is not empty on first use.
                            if (String.IsNullOrEmpty(_UnitdataItem.Text))
                            {
                                int UnitValue = _Device.ReadValue<int>(_UnitdataItem.Name);
                                _UnitdataItem.SetValue(UnitValue);
                            }

                            ForceSetDeviceValue(_UnitdataItem.Text);
                            // Text and FormattedText get the same value, so bindings and
                            // GetFormatedText agree.
                            this.Text = this.FormattedText = _UnitdataItem.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This returns the cached item when one exists and its tag is still on the shared
        /// subscription. Otherwise the shared subscription is changed: the previous unit tag is
        /// removed, the new one is added, and the handler is attached.
        /// </summary>
        DataItem GetOrCreateBindableDataItem(String dataItemName)
        {
            DataItem dataItem;
            if (DataItemDictionary.TryGetValue(dataItemName, out dataItem))
            {
                IDeviceDataSubscription CachedSubscription = _Device.GetOrCreateSubscription("TotalizerUnitAssignment");
                if (CachedSubscription == null || CachedSubscription.ContainsItem(dataItemName))
                {
                    return dataItem;
                }
            }
            else
            {
                dataItem = _Device.CreateBindableDataItem(dataItemName);

                DataItemDictionary[dataItemName] = dataItem;
            }

            IDeviceDataSubscription UnitSubscription = _Device.GetOrCreateSubscription("TotalizerUnitAssignment");

            if (UnitSubscription != null)
            {
                if (!String.IsNullOrEmpty(OldUnitdataItemName) && UnitSubscription.ContainsItem(OldUnitdataItemName))
                {
                    UnitSubscription.RemoveItem(OldUnitdataItemName);
                }

                if (!(UnitSubscription.ContainsItem(dataItemName)))
                {
                    UnitSubscription.AddItem(new Item(dataItemName));
                }

                // The handler is removed before it is added, so this instance keeps one handler on
                // the shared subscription.
                UnitSubscription.DeviceSubscriptionEvent -= DeviceDataSubscription_DeviceSubscriptionEvent;
                UnitSubscription.DeviceSubscriptionEvent += DeviceDataSubscription_DeviceSubscriptionEvent;

                UnitSubscription.Subscribe();
            }

            return dataItem;
        }

        private void DeviceDataSubscription_DeviceSubscriptionEvent(Object sender, SubscriptionEvent eventArgs)
        {
            // Only the result for the current unit tag is applied. Results for other tags on the
            // same subscription are ignored.
            if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && eventArgs.Response.ResultCollection.Contains(NewUnitdataItemName))
            {
                ItemValueResult item = (eventArgs.Response.ResultCollection)[NewUnitdataItemName];
                if (item != null && item.Value != null)
                {
                    int UnitValue = Convert.ToInt16(item.Value);
                    if (_UnitdataItem != null)
                    {
                        _UnitdataItem.SetUserValue(UnitValue);
                    }
                }
            }
        }

        void DataSubscription_DeviceSubscriptionEvent(Object sender, SubscriptionEvent eventArgs)
        {
            // Any change of the source tag re-resolves the unit. A value that fails to convert is
            // swallowed, and the previous unit stays.
            if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && dataItemDef != null && dataItemDef.SpecialUnit != null && eventArgs.Response.ResultCollection.Contains(dataItemDef.SpecialUnit))
            {
                ItemValueResult item = (eventArgs.Response.ResultCollection)[dataItemDef.SpecialUnit];

                try
                {
                    TotalizerSourcevalue = Convert.ToInt16(item.Value);
                    UpdateUnit();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
