/*
 * Builds the selectable entries of an enumeration-backed item from its enumeration definition.
 * RefreshEnumItems walks each child definition and skips any whose IncludeIf feature set the
 * device does not match. For each remaining child it converts the value text to the associated
 * variable's data type, resolves the label through the resource provider, and adds the resulting
 * entry. After the walk, a current selection that is no longer in Enumeration is cleared.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System;
using System.Globalization;
using SOLRELIO.Localization;
using SOLRELIO.Network;

namespace SOLRELIO.Data
{
    public class BindableSpecialEnumVariable : EnumDataItem
    {
        public BindableSpecialEnumVariable(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Unlike the base version, this keeps the raw PrefixLabel joined with a space, adds items
        /// without a duplicate check, skips sorting and does not set EnumItemDefinition.
        /// Alternate-value matching in SetValue therefore never applies to these items.
        /// </summary>
        public override void RefreshEnumItems()
        {
            // Declared once outside the loop, but every included child reassigns it before use, so
            // no value carries over from the previous child.
            object value = null;
            if (_EnumerationDefinition != null)
            {
                foreach (EnumItemDefinition eid in _EnumerationDefinition.Children)
                {
                    if (string.IsNullOrEmpty(eid.IncludeIf) || _Device.IsFeatureSetMatch(eid.IncludeIf))
                    {
                        // The associated definition is fetched again for each included child, and
                        // its DataType picks the conversion below.
                        VariableDefinition variableDef = GetAssociatedDataItemDefinition();

                        // The raw text is the default, so an empty or null Value text stays as it
                        // is under every data type.
                        value = eid.Value;
                        switch (variableDef.DataType)
                        {
                            case "Bool":
                                {
                                    if (!string.IsNullOrEmpty(eid.Value))
                                    {
                                        bool dataValue = false;
                                        // bool.TryParse accepts only True or False, in any letter
                                        // case. Any other text, such as 1, leaves false.
                                        bool.TryParse(eid.Value, out dataValue);
                                        value = dataValue;
                                    }
                                }
                                break;

                            // All these integer types, and the default case, parse as a 32-bit
                            // int. Text that fails to parse becomes 0.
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
                                        // Parsing uses the invariant culture and allows a
                                        // thousands separator, so 1,250.5 becomes 1250.5.
                                        // Unparsable text becomes 0.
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

                         // A null resource provider stops the whole refresh, and items already
                         // added stay in the list.
                         if(_ResourceProvider==null)
                         {
                             _Logger.Error("BindableSpecialEnumVariable :: Resource Provider is Null");
                             return;
                         }


                        // The label is a resource key, while PrefixLabel is used as literal text.
                        // For example, prefix Tank before a label resolving to Level gives Tank
                        // Level.
                        text = _ResourceProvider.GetString(eid.Label);

                        if (!string.IsNullOrEmpty(eid.PrefixLabel))
                        {
                            text = eid.PrefixLabel + " " + text;
                        }

                        
                        EnumItem enumItem = new EnumItem(eid.Name, value, text, _Logger);

                        AddEnumItem(enumItem);
                    }
                }
            }

            // A selection that the refreshed list no longer holds is dropped, so the item never
            // points at an entry missing from Enumeration.
            if (CurrentEnumDataValue != null)
            {
                if (!Enumeration.Contains(CurrentEnumDataValue))
                {
                    CurrentEnumDataValue = null;
                }
            }
        }
    }
}
