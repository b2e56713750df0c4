/*
 * Holds an enumeration item whose shown value follows another item. UpdateRelatedItem compares the
 * related item's value with each enumeration entry. On a match it reads from the device the
 * variable named by that entry, stores the result in a cached data item kept per name, and copies
 * that item's Text into Value. The cache lives in _BindableItemCollection, which is disposed with
 * this item. SetValue maps any incoming value onto an enumeration entry; for Bool items it falls
 * back so that "1" selects the "True" entry.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    /// <summary>
    /// It represents an enumeration dataitem whose value is taken from a related dataitem.
    /// When the enumeration value matches, the related dataitem named by the enumeration entry is read
    /// from the device and its text becomes the value of this dataitem.
    /// e.g. Unit depending on the changes of the Enumuration dataitem
    /// </summary>
    public class BindablePVDataItem : EnumDataItem
    {
        /// <summary>
        /// indicates the item collections. <SOLRELIO.Data.IDataItem>
        /// </summary>
        private DataItemCollection _BindableItemCollection;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dataItemDefinition"></param>
        /// <param name="device"></param>
        /// <param name="stringProvider"></param>
        /// <param name="logger"></param>
        public BindablePVDataItem(VariableDefinition dataItemDefinition,IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // GetOrCreateBindableDataItem also recreates the cache when it is null, as it is after
            // Dispose.
            _BindableItemCollection = new DataItemCollection();
        }

        /// <summary>
        /// gets the databitem from the collection or creates a new dataitem
        /// </summary>
        /// <param name="dataItemName"></param>
        /// <returns></returns>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem dataItem = null;
            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }
            // Each name is cached once, so later updates for the same entry reuse the item instead
            // of asking the device to create a new one.
            if (_BindableItemCollection.Contains(dataItemName))
            {
                // The 'as' cast yields null when the stored item is not a DataItem;
                // UpdateRelatedItem then leaves its loop without setting Value.
                dataItem = _BindableItemCollection[dataItemName] as DataItem;
            }
            else
            {
                dataItem = _Device.CreateBindableDataItem(dataItemName);
                _BindableItemCollection.Add(dataItem);
            }
            return dataItem;
        }

        /// <summary>
        /// Updates the value from the related item
        /// </summary>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            // Entries are scanned in order. The first entry whose value text equals the related
            // value, and whose device read succeeds, sets Value.
            foreach (EnumItem enumeration in Enumeration)
            {
                // A null value in any entry reached before a match, or a null related value, ends
                // the whole update with a logged error and leaves Value unchanged.
                if (enumeration.Value == null || itemValueResult.Value == null)
                {
                    _Logger.Error("Enumeration item value missing");
                    return;
                }

                // Values are compared as ToString text, so an int 3 and a string "3" match.
                if (enumeration.Value.ToString() == itemValueResult.Value.ToString())
                {
                    // The entry's Name also serves as the name of the device variable to read;
                    // with no definition for it, the update stops before any read.
                    VariableDefinition unitTagDefinition = _Device.GetVariableDefinition(enumeration.Name);
                    if (unitTagDefinition == null)
                    {
                        _Logger.Error("Not able to find the unit tag");
                        return;
                    }
                    object data=null;
                    // If the read fails or returns null, the loop goes on to later entries instead
                    // of stopping.
                    StatusCode statusCode = _Device.Read(enumeration.Name, out data);
                    if (StatusCode.IsGood(statusCode) && data != null)
                    {
                        var dataItem = GetOrCreateBindableDataItem(enumeration.Name);
                        if (dataItem == null) break;
                        dataItem.Value = data;
                        // Assigning Value calls SetValue. The read text is therefore matched
                        // against the entries again, or kept as-is with no entry selected when
                        // nothing matches.
                        Value = dataItem.Text;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// SetValue
        /// </summary>
        /// <param name="value">value to be set</param>
        public override void SetValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool isSetup = false;
            try
            {
                // An EnumItem is taken directly as the selection, without checking that it belongs
                // to Enumeration.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        if (enumItem.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = enumItem;
                            _UserValue = CurrentEnumDataValue.Value;
                            isSetup = true;
                            break;
                        }
                    }

                    // Bool fallback: "1" selects the entry whose value text is "True", and any
                    // other unmatched value selects the "False" entry. For example, 0 selects the
                    // "False" entry when one exists.
                    if (!isSetup && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string val = "False";
                            if (value.ToString() == "1")
                            {
                                val = "True";
                            }

                            foreach (EnumItem enumItem in Enumeration)
                            {
                                if (enumItem.Value.ToString() == val.ToString())
                                {
                                    CurrentEnumDataValue = enumItem;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    isSetup = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _Logger.Error("SetValue Exception occured" + ex);
                        }
                    }

                    // When no entry matched, the raw value is kept and the current selection is
                    // cleared.
                    if (!isSetup)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Error in SetValue " + ex);
            }
            // Value and Text are raised even after a logged exception, so bindings re-read
            // whatever state was reached.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// The cached bindable items are disposed before base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_BindableItemCollection != null)
                {
                    _BindableItemCollection.Dispose();
                    _BindableItemCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
