/*
 * Builds the selectable items of an enum variable from its enumeration definition, where an item
 * that names a SpecialEnumName takes its display text from a device read instead of the resource
 * provider. RefreshEnumItems first reads the definition's RememberableItem synchronously. It then
 * walks the definition's children, converting each raw value to the associated data item's type
 * and adding plain items at once and special items from an asynchronous read callback. The names
 * of special items go into one collection shared by those callbacks and by the selection check at
 * the end. Last, the remembered value is written back to the device asynchronously.
 */
using System;
using System.Globalization;
using NLog;
using System.Linq;


using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Enum data item whose item texts may come from device variables rather than localized labels;
    /// when the definition names an enum, the base constructor's AttachEnumeration already runs
    /// this class's RefreshEnumItems.
    /// </summary>
    public class BindableSpecialEnumVariable : EnumDataItem
    {
        public BindableSpecialEnumVariable(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // Repeats the assignment EnumDataItem makes before it attaches the enumeration, so
            // RefreshEnumItems called from the base constructor already has a logger.
            this.logger = logger;
        }

        /// <summary>
        /// Appends items without clearing the list, since AttachEnumeration clears it before
        /// calling this. Unlike the base version, items here get no EnumItemDefinition, the prefix
        /// is joined with a space rather than localized and delimited, and Definition.IsSort is not
        /// applied.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Holds the RememberableItem value read before the rebuild; it stays null if the read
            // returns no result, and then null is what gets written back at the end.
            object rememberValue = null;
            // Names of items whose text awaits an asynchronous read; every read callback below
            // captures this same collection, and the final selection check consults it.
            ItemCollection specialNames = new ItemCollection();
            if (_EnumerationDefinition != null && !string.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item(_EnumerationDefinition.RememberableItem));
                DiagnosticInfoCollection diagnosticInfoCollection;
                // Read synchronously, so the value is captured before any item is built or any
                // asynchronous read below is issued.
                ItemValueResultCollection itemValueResultCollection = _Device.ReadSync(new OperationContext(), itemCollection, out diagnosticInfoCollection);
                if (itemValueResultCollection != null)
                {
                    ItemValueResult itemValueResult = itemValueResultCollection.FirstOrDefault();
                    if (itemValueResult != null)
                    {
                        rememberValue = itemValueResult.Value;
                    }
                }
            }
            if (_EnumerationDefinition != null)
            {
                foreach (EnumItemDefinition enumerationItemDefinition in _EnumerationDefinition.Children)
                {
                    if (string.IsNullOrEmpty(enumerationItemDefinition.IncludeIf) || _Device.IsFeatureSetMatch(enumerationItemDefinition.IncludeIf))
                    {
                        // DataType comes from the StandardUnit tag when the definition has one, so
                        // the conversion below follows that tag's type rather than this variable's
                        // own.
                        VariableDefinition dataItemDefinition = GetAssociatedDataItemDefinition();
                        object unitValue = enumerationItemDefinition.Value;
                        // An empty Value keeps the raw string as the item value in every branch. A
                        // failed parse gives the type's default: for Bool, "1" gives false because
                        // bool.TryParse accepts only true/false text; for Int, "4000000000"
                        // overflows int and gives 0.
                        switch (dataItemDefinition.DataType)
                        {

                            case "Bool":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    bool boolValue = false;
                                    bool.TryParse(enumerationItemDefinition.Value, out boolValue);
                                    unitValue = boolValue;
                                }
                                break;
                            case "Int":
                            case "Int32":
                            case "Byte":
                            case "UInt16":
                            case "UInt32":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    int intValue = 0;
                                    int.TryParse(enumerationItemDefinition.Value, out intValue);
                                    unitValue = intValue;
                                }
                                break;

                            case "String":

                                unitValue = enumerationItemDefinition.Value;
                                break;
                            case "Float":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    float floatValue = 0;
                                    // Invariant culture with thousands separators: "1,234.5" gives
                                    // 1234.5 whatever the current culture is.
                                    float.TryParse(enumerationItemDefinition.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue);
                                    unitValue = floatValue;
                                }
                                break;

                            // Any other data type is parsed as an integer, as in the Int branch.
                            default:
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    int intValue = 0;
                                    int.TryParse(enumerationItemDefinition.Value, out intValue);
                                    unitValue = intValue;
                                }
                                break;
                        }
                        string displayText = string.Empty;
                        if (!string.IsNullOrEmpty(enumerationItemDefinition.SpecialEnumName))
                        {
                            ItemCollection itemCollection = new ItemCollection();
                            itemCollection.Add(new Item(enumerationItemDefinition.SpecialEnumName));
                            // Stores the item's Name, not its SpecialEnumName; the callbacks map
                            // it back through GetItemMatchingName.
                            specialNames.Add(new Item(enumerationItemDefinition.Name));
                            // The delegate handles the response to the read of this one special
                            // variable, but walks every name collected in specialNames so far,
                            // adding an item for each whose SpecialEnumName appears in this
                            // response.
                            _Device.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                            {
                                // Nothing is added when the device reference is gone or the
                                // response carries no results.
                                if (_Device != null && readResponse != null && readResponse.ResultCollection != null)
                                {
                                    foreach (Item specialName in specialNames)
                                    {
                                        // The definition can be detached between issuing the read
                                        // and handling it; the callback then stops without adding
                                        // anything.
                                        if (_EnumerationDefinition == null)
                                        {
                                            logger.Error("BindableSpecialEnumVariable :: ReadAsync : EnumerationDefinition is Null");
                                            return;
                                        }
                                        EnumItemDefinition enumItemDefinition = _EnumerationDefinition.GetItemMatchingName(specialName.Name);
                                        if (readResponse.ResultCollection.Contains(enumItemDefinition.SpecialEnumName))
                                        {
                                            // The result is looked up by SpecialEnumName, as in
                                            // the Contains check. A null value
                                            // ends the whole callback, skipping the remaining
                                            // names.
                                            object unitValue1 = readResponse.ResultCollection[enumItemDefinition.SpecialEnumName].Value;
                                            if (readResponse.ResultCollection[enumItemDefinition.SpecialEnumName].Value == null)
                                            {
                                                logger.Error("BindableSpecialEnumVariable :: ReadAsync : Read Response Resultcollection value is Null");
                                                return;
                                            }
                                            if (unitValue1 != null)
                                            {
                                                // Example: a read value of 42 with PrefixLabel
                                                // "Custom" yields the text "Custom 42"; PrefixLabel
                                                // is used as is, not looked up as a resource.
                                                displayText = unitValue1.ToString();

                                                if (enumItemDefinition != null && !string.IsNullOrEmpty(enumItemDefinition.PrefixLabel))
                                                {
                                                    displayText = enumItemDefinition.PrefixLabel + " " + displayText;
                                                }
                                                // The item value is unitValue as converted in the
                                                // loop iteration that issued this read.
                                                EnumItem enumerationItem = new EnumItem(enumItemDefinition.Name, unitValue, displayText, logger);
                                                AddEnumItem(enumerationItem);
                                            }
                                        }
                                    }
                                }
                            });


                        }
                        else
                        {
                            // Returning here ends RefreshEnumItems entirely: later definition
                            // items, the selection check and the RememberableItem write-back are
                            // all skipped.
                            if (_ResourceProvider == null)
                            {
                                logger.Error("BindableSpecialEnumVariable :: Resource Provider is Null");
                                return;
                            }
                            // Label is a resource key looked up through the provider, so the text
                            // follows the current culture.
                            displayText = _ResourceProvider.GetString(enumerationItemDefinition.Label);
                            if (!string.IsNullOrEmpty(enumerationItemDefinition.PrefixLabel))
                            {
                                displayText = enumerationItemDefinition.PrefixLabel + " " + displayText;
                            }
                            EnumItem enumerationItem = new EnumItem(enumerationItemDefinition.Name, unitValue, displayText, logger);
                            AddEnumItem(enumerationItem);
                        }

                    }
                }
            }
            // Only the synchronously added items are in the list at this point; a selection of
            // an item still awaiting its special read is kept, as its callback adds it.
            if (CurrentEnumDataValue != null && !Enumeration.Contains(CurrentEnumDataValue) && !specialNames.Contains(CurrentEnumDataValue.Name))
            {
                CurrentEnumDataValue = null;
            }

            // Writes back the value read at the start; the empty delegate ignores the write
            // response.
            if (_EnumerationDefinition != null && !string.IsNullOrEmpty(_EnumerationDefinition.RememberableItem))
            {
                ItemValueCollection itemValueCollection = new ItemValueCollection();
                itemValueCollection.Add(new ItemValue(_EnumerationDefinition.RememberableItem, rememberValue));
                _Device.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writeResponse)
                {
                    // nothing to do
                });
            }

        }
    }
}
