using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The client (FDA) device configuration: the device's variables (variableSection) and their
    /// enumerations (enumerationSection), with featureSection, formatterSection, validatorSection,
    /// conditionSection and dynamicRangeSection read by the device's managers through GetSection.
    /// </summary>
    public class FDADeviceConfiguration : Configuration.Configuration
    {
        #region Constants

        private const string VariableSectionName = "variableSection";
        private const string EnumerationSectionName = "enumerationSection";

        #endregion

        #region Constructors

        public FDADeviceConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the variable with this name, or null.
        /// </summary>
        public FDAVariableDefinition GetDataItemTag(string name)
        {
            Section section = GetSection(VariableSectionName);
            if (section == null)
            {
                _Log.Error("FDADeviceConfiguration::GetDataItemTag: no " + VariableSectionName);
                return null;
            }
            return section.GetElement(name) as FDAVariableDefinition;
        }

        /// <summary>
        /// Returns the enumeration with this name, or null.
        /// </summary>
        public EnumerationDefinition GetEnumeration(string name)
        {
            Section section = GetSection(EnumerationSectionName);
            if (section == null)
            {
                _Log.Error("FDADeviceConfiguration::GetEnumeration: no " + EnumerationSectionName);
                return null;
            }
            return section.GetElement(name) as EnumerationDefinition;
        }

        /// <summary>
        /// Resource key of the label of the item with this value in the variable's enumeration;
        /// empty when the variable, its enumeration or the item is missing.
        /// </summary>
        public string GetEnumLabel(string variableName, string value)
        {
            FDAVariableDefinition variable = GetDataItemTag(variableName);
            if (variable == null || string.IsNullOrEmpty(variable.Enum))
            {
                return string.Empty;
            }

            EnumerationDefinition enumeration = GetEnumeration(variable.Enum);
            EnumItemDefinition item = (enumeration != null) ? enumeration.GetItemMatchingValue(value) : null;
            return (item != null && item.Label != null) ? item.Label : string.Empty;
        }

        /// <summary>
        /// Resource key of the text of a unit code of the variable: the label of the item with
        /// this code in the enumeration of the variable's unit variable; empty when any link is
        /// missing.
        /// </summary>
        public string GetUnitText(string variableName, int unitCode)
        {
            FDAVariableDefinition variable = GetDataItemTag(variableName);
            if (variable == null || string.IsNullOrEmpty(variable.Unit))
            {
                return string.Empty;
            }
            return GetEnumLabel(variable.Unit, unitCode.ToString());
        }

        /// <summary>
        /// Names of the variables that hold the precision of other variables (their
        /// DynamicPrecision), each once, in configuration order.
        /// </summary>
        public List<string> GetPrecisionVariables()
        {
            List<string> precisionVariables = new List<string>();
            Section section = GetSection(VariableSectionName);
            if (section == null)
            {
                return precisionVariables;
            }

            foreach (VariableDefinition variable in section.Children.OfType<VariableDefinition>())
            {
                if (!string.IsNullOrEmpty(variable.DynamicPrecision) && !precisionVariables.Contains(variable.DynamicPrecision))
                {
                    precisionVariables.Add(variable.DynamicPrecision);
                }
            }
            return precisionVariables;
        }

        /// <summary>
        /// The validators listed under the variable, in configuration order; empty when the
        /// variable has none or is not defined.
        /// </summary>
        public List<ValidatorDefinition> GetValidators(string variableName)
        {
            FDAVariableDefinition variable = GetDataItemTag(variableName);
            if (variable == null)
            {
                return new List<ValidatorDefinition>();
            }
            return variable.Children.OfType<ValidatorDefinition>().ToList();
        }

        #endregion
    }
}
