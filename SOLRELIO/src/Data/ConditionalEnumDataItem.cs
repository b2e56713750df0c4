/*
 * Fills an enumeration item from one of several condition groups in its definition.
 * RefreshEnumItems reads the groups' condition names in order, asks the device which condition
 * holds, and looks that group up again by its condition. It then adds the group's children that
 * pass the IncludeIf feature check. Each entry's value is converted to the associated variable's
 * data type, its text is built from resource strings, and the entry keeps its source definition.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace SOLRELIO.Data
{
    /// <summary>
    /// The enumeration's children are condition groups, and only the first group whose condition
    /// holds on the device supplies the items.
    /// </summary>
    public class ConditionalEnumDataItem : EnumDataItem
    {
        public ConditionalEnumDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
        }

        public override void RefreshEnumItems()
        {
            // Condition names are collected in child order, so the earliest group in the
            // definition wins when several conditions hold.
            List<string> list = new List<string>();
            // This dereferences _EnumerationDefinition without a null check, so
            // AttachEnumeration(null) throws here.
            if (_EnumerationDefinition.Children != null && _EnumerationDefinition.Children.Count > 0)
            {
                // foreach casts each child to EnumGroupDefinition, so any other child type throws
                // InvalidCastException.
                foreach (EnumGroupDefinition egd in _EnumerationDefinition.Children)
                {
                    list.Add(egd.Condition);
                }

                // When no condition holds, the loop ends without adding any entry. Unlike
                // BindableSpecialEnumVariable, the current selection is not re-checked afterwards.
                foreach (string condition in list)
                {
                    // The condition text is passed to the device, which decides whether it holds.
                    bool present = _Device.IsConditionValid(condition);
                    if (present)
                    {
                        // Lookup by condition text returns the first group carrying it. Because
                        // the condition came from these same children, the group is found.
                        EnumGroupDefinition egd = GetEnumGroup(condition);
                        foreach (EnumItemDefinition eid in egd.Children)
                        {
                            if (string.IsNullOrEmpty(eid.IncludeIf) || _Device.IsFeatureSetMatch(eid.IncludeIf))
                            {
                                VariableDefinition variableDef = GetAssociatedDataItemDefinition();

                                // Value starts as the raw text and is converted only when the text
                                // is non-empty. Failed parses give false or 0, and Float uses the
                                // invariant culture with thousands separators.
                                object value = eid.Value;
                                switch (variableDef.DataType)
                                {
                                    case "Bool":
                                        {
                                            if (!string.IsNullOrEmpty(eid.Value))
                                            {
                                                bool dataValue = false;
                                                bool.TryParse(eid.Value, out dataValue);
                                                value = dataValue;
                                            }
                                        }
                                        break;

                                    // These integer types and the default case all parse as a
                                    // 32-bit int.
                                    case "Int":
                                    case "Int32":
                                    case "Byte":
                                    case "UInt16":
                                    case "UInt32":
                                        {
                                            if (!string.IsNullOrEmpty(eid.Value))
                                            {
                                                int dataValue = 0;
                                                int.TryParse(eid.Value, out dataValue);
                                                value = dataValue;
                                            }
                                        }
                                        break;

                                    case "String":
                                        value = eid.Value;
                                        break;

                                    case "Float":
                                        {
                                            if (!string.IsNullOrEmpty(eid.Value))
                                            {
                                                float dataValue = 0f;
                                                float.TryParse(eid.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dataValue);
                                                value = dataValue;
                                            }
                                        }
                                        break;

                                    default:
                                        {
                                            if (!string.IsNullOrEmpty(eid.Value))
                                            {
                                                int dataValue = 0;
                                                int.TryParse(eid.Value, out dataValue);
                                                value = dataValue;
                                            }
                                        }
                                        break;
                                }

                                string text = string.Empty;

                                // Both the prefix and the label are resource keys, and the
                                // delimiter is appended as literal text. For example, a prefix
                                // resolving to Flow, a delimiter of colon and space, and a label
                                // resolving to Rate give Flow: Rate.
                                if (!string.IsNullOrEmpty(eid.PrefixLabel))
                                {
                                    text += _ResourceProvider.GetString(eid.PrefixLabel);
                                    text += eid.Delimiter;
                                }

                                text += _ResourceProvider.GetString(eid.Label);

                                EnumItem enumItem = new EnumItem(eid.Name, value, text, _Logger);

                                // The entry keeps its source definition, which
                                // BindableSpecialEnumVariable leaves unset.
                                enumItem.EnumItemDefinition = eid;
                                AddEnumItem(enumItem);
                            }
                        }

                        // Only the first valid condition is used; any later group that also
                        // matches is ignored.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first group with this condition, or null if none has it.
        /// </summary>
        private EnumGroupDefinition GetEnumGroup(string conditionName)
        {
            foreach (EnumGroupDefinition egd in _EnumerationDefinition.Children)
            {
                if (egd.Condition == conditionName)
                {
                    return egd;
                }
            }
            // Reached only when no child has this condition.
            return null;
        }
    }
}
