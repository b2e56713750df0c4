/*
 * Builds the choice list of an enumeration from groups that each carry a device condition.
 * RefreshEnumItems reads the groups' conditions in definition order and asks the device about each
 * one. It takes items only from the first group whose condition is valid, which it looks up again
 * through GetEnumGroup. Each kept item has its stored text converted to the data type of the
 * associated variable, gets a display text built from localized labels, and is passed to
 * AddEnumItem. When there are no groups or no condition is valid, nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NLog;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Enumeration whose children are groups, each tied to a device condition. Only the first group
    /// whose condition is valid, in definition order, provides choices. Unlike the base class, this
    /// does not drop a stale selection or sort the list.
    /// </summary>
    public class ConditionalEnumDataItem : EnumDataItem
    {
        public ConditionalEnumDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // The logger is also kept in the logger field, which RefreshEnumItems passes to each
            // EnumItem it creates.
            this.logger = logger;
        }

        public override void RefreshEnumItems()
        {
            List<string> conditionNames = new List<string>();
            // Throws if no enumeration definition is attached, because _EnumerationDefinition is
            // dereferenced without a null check.
            if (_EnumerationDefinition.Children != null && _EnumerationDefinition.Children.Count > 0)
            {
                foreach (EnumGroupDefinition enumGroupDefinition in _EnumerationDefinition.Children)
                {
                    conditionNames.Add(enumGroupDefinition.Condition);
                }
                // Conditions are tested in definition order, and testing stops at the first valid
                // one, so IsConditionValid is not called for the conditions after it.
                foreach (string conditionName in conditionNames)
                {
                    bool isValid = _Device.IsConditionValid(conditionName);
                    if (isValid)
                    {
                        // With duplicate conditions, the first group carrying that condition is
                        // used.
                        EnumGroupDefinition enumGroupDefinition = GetEnumGroup(conditionName);
                        foreach (EnumItemDefinition enumerationItemDefinition in enumGroupDefinition.Children)
                        {
                            // An item with no IncludeIf is always kept. Otherwise the device's
                            // feature-set match decides.
                            if (string.IsNullOrEmpty(enumerationItemDefinition.IncludeIf) || _Device.IsFeatureSetMatch(enumerationItemDefinition.IncludeIf))
                            {
                                VariableDefinition dataItemDefinition = GetAssociatedDataItemDefinition();
                                // value starts as the raw text. In every non-String case below it
                                // stays that null or empty text when the text is empty.
                                object value = enumerationItemDefinition.Value;
                                switch (dataItemDefinition.DataType)
                                {

                                    // bool.TryParse accepts only "True" or "False" in any letter
                                    // case, so text such as "1" gives false.
                                    case "Bool":
                                        if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                        {
                                            bool boolValue = false;
                                            bool.TryParse(enumerationItemDefinition.Value, out boolValue);
                                            value = boolValue;
                                        }
                                        break;
                                    // All these integer types are parsed as int. Text that does
                                    // not parse, or lies outside the int range such as
                                    // "4294967295" for UInt32, gives 0.
                                    case "Int":
                                    case "Int32":
                                    case "Byte":
                                    case "UInt16":
                                    case "UInt32":
                                        if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                        {
                                            int intValue = 0;
                                            int.TryParse(enumerationItemDefinition.Value, out intValue);
                                            value = intValue;
                                        }
                                        break;

                                    case "String":

                                        value = enumerationItemDefinition.Value;
                                        break;
                                    // Parsing uses the invariant culture with thousands separators
                                    // allowed, so "1,234.5" becomes 1234.5 on any system. Text
                                    // that does not parse gives 0.
                                    case "Float":
                                        if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                        {
                                            float floatValue = 0;
                                            float.TryParse(enumerationItemDefinition.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue);
                                            value = floatValue;
                                        }
                                        break;


                                    // Any other data type name is parsed like the integer types.
                                    default:
                                        if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                        {
                                            int intValue = 0;
                                            int.TryParse(enumerationItemDefinition.Value, out intValue);
                                            value = intValue;
                                        }
                                        break;
                                }

                                // With a prefix, the text is the localized prefix, then the
                                // delimiter as written, then the localized label. For example, a
                                // prefix resolving to "Mode", the delimiter ": " and a label
                                // resolving to "Auto" give "Mode: Auto". Without a prefix, only
                                // the localized label is used.
                                string displayText = string.Empty;
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.PrefixLabel))
                                {
                                    displayText += _ResourceProvider.GetString(enumerationItemDefinition.PrefixLabel);
                                    displayText += enumerationItemDefinition.Delimiter;
                                }
                                displayText += _ResourceProvider.GetString(enumerationItemDefinition.Label);
                                EnumItem enumerationItem = new EnumItem(enumerationItemDefinition.Name, value, displayText, logger);
                                enumerationItem.EnumItemDefinition = enumerationItemDefinition;
                                AddEnumItem(enumerationItem);
                            }
                        }
                        // Stops after the first valid condition, so later groups are never merged
                        // in.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no group has the condition. The caller only asks for conditions taken
        /// from these same groups.
        /// </summary>
        private EnumGroupDefinition GetEnumGroup(string conditionName)
        {
            // Groups are searched in definition order, and conditions are matched by ordinal
            // string equality.
            foreach (EnumGroupDefinition variableDefinition in _EnumerationDefinition.Children)
            {
                if (variableDefinition.Condition == conditionName) { return variableDefinition; }
            }
            return null;
        }


    }
}
