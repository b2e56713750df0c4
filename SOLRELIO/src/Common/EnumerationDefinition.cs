using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An enumeration (enumerationSection): its children are the EnumItemDefinitions of the values,
    /// or EnumGroupDefinitions for enumerations that depend on a condition.
    /// </summary>
    [Serializable]
    public class EnumerationDefinition : ElementDefinition
    {
        #region Constructor

        public EnumerationDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Name of the variable that keeps the last item chosen.
        /// </summary>
        [ConfigXMLField("rememberableItem")]
        public string RememberableItem { get; set; }

        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the first item whose Value has the text form of value (3 and "3" match), or null.
        /// </summary>
        public EnumItemDefinition GetItemMatchingValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            string text = value.ToString();
            foreach (IConfigurationElement child in Children)
            {
                EnumItemDefinition item = child as EnumItemDefinition;
                if (item != null && item.Value == text)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the item with this name, or null.
        /// </summary>
        public EnumItemDefinition GetItemMatchingName(string name)
        {
            return GetElement(name) as EnumItemDefinition;
        }

        /// <summary>
        /// Returns the value of the item with this name.
        /// </summary>
        public int GetItemValue(string name)
        {
            return System.Convert.ToInt32(GetItemMatchingName(name).Value);
        }

        /// <summary>
        /// Returns the Value of the named property of the item that has this value, e.g. the
        /// density given under the item of a gas type; null when the item or property is missing.
        /// </summary>
        public object GetItemValue(string itemValue, string propertyName)
        {
            EnumItemDefinition item = GetItemMatchingValue(itemValue);
            if (item == null)
            {
                return null;
            }

            ElementDefinition property = item.GetElement(propertyName) as ElementDefinition;
            return (property != null) ? property.Value : null;
        }

        #endregion
    }
}
