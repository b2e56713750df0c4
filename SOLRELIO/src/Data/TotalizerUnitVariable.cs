/*
 * Derives the unit text of a totalizer from two device values delivered through one subscription.
 * The source value selects a source variable whose unit variable becomes a cached, subscribed
 * bindable data item. The HART unit code is looked up in a HART enumeration, and code 253 goes
 * through a special-unit string variable instead. Each update writes the resulting text into the
 * device value, Text, and the field that GetFormatedText returns. Both paths write the same field,
 * so whichever event is handled last decides what is shown.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    public class TotalizerUnitVariable : DataItem
    {
        #region Global
        private VariableDefinition _DataItemDef;
        private IResourceProvider _StringProvider;
        /// <summary>
        /// Unit data items created by GetOrCreateBindableDataItem, keyed by variable name; entries
        /// are never removed.
        /// </summary>
        private Dictionary<String, DataItem> _DataItemDictionary = new Dictionary<string, DataItem>();
        private int _TotalizerSourcevalue;
        private int _TotalizerUnitvalue;
        /// <summary>
        /// Old and new unit names let the previous unit variable be dropped from the assignment
        /// subscription; both start empty.
        /// </summary>
        public string OldUnitdataItemName = string.Empty;
        public string NewUnitdataItemName = string.Empty;
        private DataItem _UnitdataItem;
        /// <summary>
        /// Shared by both update paths and empty until the first subscription event is handled.
        /// </summary>
        private string FormattedText = string.Empty;
        private IDevice _device;

        #endregion

        #region ctor

        public TotalizerUnitVariable(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger) : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
            _DataItemDef = dataItemDefinition;
            _StringProvider = stringProvider;
            _device = device;
            // Both handlers listen on this one subscription, and each picks out its own item. The
            // SpecialUnit item feeds the source path and the HARTUnit element feeds the unit code
            // path.
            IDeviceDataSubscription subscription = device.GetOrCreateSubscription("TotalizerunitCodeSubscription");
            if (subscription != null)
            {
                subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(UnitDataSubscription_DeviceSubscriptionEvent);
                subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(DataSubscription_DeviceSubscriptionEvent);
                // Subscribe is called only when the HARTUnit element exists, so a definition with
                // only SpecialUnit adds the item without calling Subscribe here.
                if (!String.IsNullOrEmpty(_DataItemDef.SpecialUnit) && !subscription.ContainsItem(_DataItemDef.SpecialUnit))
                {
                    subscription.AddItem(new Item(_DataItemDef.SpecialUnit));
                }
                ElementDefinition element = _DataItemDef.GetElement("HARTUnit") as ElementDefinition;
                if (element != null)
                {
                    if (!subscription.ContainsItem(element.Value))
                    {
                        subscription.AddItem(new Item(element.Value));
                    }
                    subscription.Subscribe();
                }
            }
        }

        #endregion

        #region public Methods

        public override string GetFormatedText()
        {
            return FormattedText;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Finds the enumeration entry matching the cached source value, takes the unit variable of
        /// the variable it names, and uses that unit item's current text. Any missing step returns
        /// without changing FormattedText.
        /// </summary>
        private void UpdateUnit()
        {
            if (_device == null)
            {
                return;
            }
            EnumerationDefinition enumDefinition = _device.FDADeviceConfiguration.GetEnumeration("Totalizer4SourceConfigurationEnumeration");
            if (enumDefinition == null)
            {
                return;
            }
            EnumItemDefinition item = enumDefinition.GetItemMatchingValue(_TotalizerSourcevalue);
            if (item == null)
            {
                return;
            }
            VariableDefinition variableDef = _device.GetVariableDefinition(item.Name);
            if (variableDef != null && !String.IsNullOrEmpty(variableDef.Unit))
            {
                VariableDefinition unitVariableDefinition = _device.GetVariableDefinition(variableDef.Unit);
                if (unitVariableDefinition != null)
                {
                    // The old name shifts only when the unit variable changes: after unit A then
                    // B, Old is A and New is B, and a second B event keeps Old at A.
                    if (unitVariableDefinition.Name != NewUnitdataItemName)
                    {
                        OldUnitdataItemName = NewUnitdataItemName;
                        NewUnitdataItemName = unitVariableDefinition.Name;
                    }
                    // Must follow the name update, because GetOrCreateBindableDataItem removes
                    // OldUnitdataItemName from the subscription.
                    _UnitdataItem = GetOrCreateBindableDataItem(unitVariableDefinition.Name);
                    if (_UnitdataItem != null)
                    {
                        ForceSetDeviceValue(_UnitdataItem.Text);
                        Text = FormattedText = _UnitdataItem.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Code 253 bypasses the enumeration and uses GetSpecialUnit. Otherwise the first HART
        /// entry whose value converts to the cached code supplies its localized label, and no match
        /// leaves the previous text in place.
        /// </summary>
        private void UpdateHARTUnit()
        {
            if (_TotalizerUnitvalue == 253)
            {
                FormattedText = GetSpecialUnit();
                ForceSetDeviceValue(FormattedText);
                Text = FormattedText;
                return;
            }
            if (_device == null)
            {
                return;
            }
            EnumerationDefinition enumDefinition = _device.FDADeviceConfiguration.GetEnumeration("TotalizerUnitCodeHartEnumeration");
            if (enumDefinition == null)
            {
                return;
            }
            foreach (EnumItemDefinition item in enumDefinition.Children)
            {
                if (Convert.ToInt16(item.Value) == _TotalizerUnitvalue)
                {
                    FormattedText = _device.ResourceProvider.GetString(item.Label);
                    ForceSetDeviceValue(FormattedText);
                    Text = FormattedText;
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a string variable by the SpecialUnit value. 0, 26 and 219 select
        /// SpecialMassTotalOrInventUnit_Str8; 5, 16, 23 and 29 select the Volume one; 62 selects
        /// the GSV one. For example 16 reads SpecialVolumeTotalOrInventUnit_Str8, and any unlisted
        /// value returns empty.
        /// </summary>
        private string GetSpecialUnit()
        {
            string specialUnitVariable = string.Empty;
            string textToUpdate = string.Empty;
            if (_device == null || _DataItemDef == null || String.IsNullOrEmpty(_DataItemDef.SpecialUnit))
            {
                return string.Empty;
            }
            short specialUnit = _device.ReadValue<short>(_DataItemDef.SpecialUnit);
            switch (specialUnit)
            {
                case 0:
                case 26:
                case 219:
                    specialUnitVariable = "SpecialMassTotalOrInventUnit_Str8";
                    break;
                case 5:
                case 16:
                case 23:
                case 29:
                    specialUnitVariable = "SpecialVolumeTotalOrInventUnit_Str8";
                    break;
                case 62:
                    specialUnitVariable = "SpecialGSVTotalOrInventUnit_Str8";
                    break;
                default:
                    break;
            }
            if (!String.IsNullOrEmpty(specialUnitVariable))
            {
                textToUpdate = _device.ReadValue<string>(specialUnitVariable);
            }
            return textToUpdate;
        }


        /// <summary>
        /// Returns null for an empty name or a missing device. A cached item is added back to the
        /// subscription if it was removed.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            if (_DataItemDictionary == null || _device == null || String.IsNullOrEmpty(dataItemName))
            {
                return null;
            }
            if (_DataItemDictionary.ContainsKey(dataItemName))
            {
                // A cached item absent from the assignment subscription is added back in place of
                // OldUnitdataItemName, so switching back to an earlier unit subscribes it again.
                IDeviceDataSubscription cachedSubscription = _device.GetOrCreateSubscription("TotalizerUnitAssignment");
                if (cachedSubscription != null && !cachedSubscription.ContainsItem(dataItemName))
                {
                    if (!string.IsNullOrEmpty(OldUnitdataItemName) && cachedSubscription.ContainsItem(OldUnitdataItemName))
                    {
                        cachedSubscription.RemoveItem(OldUnitdataItemName);
                    }
                    cachedSubscription.AddItem(new Item(dataItemName));
                    cachedSubscription.Subscribe();
                }
                return _DataItemDictionary[dataItemName];
            }
            // New items get the same swap, and the value handler is removed before it is added so
            // this instance attaches it once.
            DataItem item = _device.CreateBindableDataItem(dataItemName);
            if (item != null)
            {
                _DataItemDictionary[dataItemName] = item;
                IDeviceDataSubscription subscription = _device.GetOrCreateSubscription("TotalizerUnitAssignment");
                if (subscription != null)
                {
                    if (!string.IsNullOrEmpty(OldUnitdataItemName) && subscription.ContainsItem(OldUnitdataItemName))
                    {
                        subscription.RemoveItem(OldUnitdataItemName);
                    }
                    if (!subscription.ContainsItem(dataItemName))
                    {
                        subscription.AddItem(new Item(dataItemName));
                    }
                    subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(DeviceDataSubscription_DeviceSubscriptionEvent);
                    subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(DeviceDataSubscription_DeviceSubscriptionEvent);
                    subscription.Subscribe();
                }
            }
            return item;
        }

        #endregion

        #region callbackmethods

        /// <summary>
        /// Takes the HART unit code from the HARTUnit element's item when present and non-null;
        /// other results in the event are ignored.
        /// </summary>
        private void UnitDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
            {
                ElementDefinition element = _DataItemDef.GetElement("HARTUnit") as ElementDefinition;
                if (element != null && element.Value != null)
                {
                    if (eventArgs.Response.ResultCollection.Contains(element.Value))
                    {
                        ItemValueResult result = eventArgs.Response.ResultCollection[element.Value];
                        if (result != null && result.Value != null)
                        {
                            _TotalizerUnitvalue = Convert.ToInt16(result.Value);
                            UpdateHARTUnit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the SpecialUnit item's value as the source selector passed to UpdateUnit.
        /// </summary>
        private void DataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null && _DataItemDef != null && !String.IsNullOrEmpty(_DataItemDef.SpecialUnit))
            {
                if (eventArgs.Response.ResultCollection.Contains(_DataItemDef.SpecialUnit))
                {
                    ItemValueResult result = eventArgs.Response.ResultCollection[_DataItemDef.SpecialUnit];
                    if (result != null && result.Value != null)
                    {
                        _TotalizerSourcevalue = Convert.ToInt16(result.Value);
                        UpdateUnit();
                    }
                }
            }
        }


        /// <summary>
        /// Passes the current unit variable's value to the cached unit item as a user value. Only
        /// NewUnitdataItemName is looked up, so values for the old unit or other names are ignored.
        /// </summary>
        private void DeviceDataSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.Response != null && eventArgs.Response.ResultCollection != null)
            {
                if (eventArgs.Response.ResultCollection.Contains(NewUnitdataItemName))
                {
                    ItemValueResult result = eventArgs.Response.ResultCollection[NewUnitdataItemName];
                    if (result != null && result.Value != null)
                    {
                        int resultvalue = Convert.ToInt16(result.Value);
                        if (_UnitdataItem != null)
                        {
                            _UnitdataItem.SetUserValue(resultvalue);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
