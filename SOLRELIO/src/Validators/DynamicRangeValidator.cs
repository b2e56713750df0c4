/*
 * Checks a value against a range picked at run time by the current value of another device
 * variable. InitializeValidator reads the device configuration's dynamic-range section into two
 * maps of range lists: one for definitions that name their variable, and one keyed by condition
 * name for definitions that pick a variable by condition. isValid finds the definition named by
 * dependsOn, reads the variable, takes the range whose name equals the variable's value and tests
 * the value against its bounds. Whenever a piece is missing, the value passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
namespace SOLRELIO.Validators
{
    public class DynamicRangeValidator : Validator
    {
        /// <summary>
        /// Null until InitializeValidator finds a device configuration; while it is null, isValid
        /// passes every value.
        /// </summary>
        private Section _DynamicRangeSection;
        private Dictionary<string, List<RangeDefinition>> _DynamicRangeMap;
        private Dictionary<string, List<RangeDefinition>> _ConditionalDynamicRangeMap;
        private DynamicRangeValidatorDefinition _DynamicRangeValidatorDefn = null;
        private string _DynamicRangeSectionName = "dynamicRangeSection";

        public override ValidatorDefinition Definition
        {

            // isValid needs a DynamicRangeValidatorDefinition here. With any other type the field
            // is null, and isValid dereferences it once the value and the device are non-null.
            set
            {
                _DynamicRangeValidatorDefn = value as DynamicRangeValidatorDefinition;
            }
        }

        public override void InitializeValidator()
        {
            _DynamicRangeMap = new Dictionary<string, List<RangeDefinition>>();
            _ConditionalDynamicRangeMap = new Dictionary<string, List<RangeDefinition>>();

            if (_Device != null && _Device.FDADeviceConfiguration != null)
            {
                _DynamicRangeSection = _Device.FDADeviceConfiguration.GetSection(_DynamicRangeSectionName);

                // Each foreach casts its elements, so every child of the section must be a
                // DynamicRangeDefinition, every condition's children RangeDefinitions, and so on;
                // any other type throws InvalidCastException.
                foreach (DynamicRangeDefinition rangeDefinition in _DynamicRangeSection.Children)
                {
                    // A definition with no variableName is conditional: its ranges are stored per
                    // condition, and it never enters _DynamicRangeMap.
                    if (string.IsNullOrEmpty(rangeDefinition.variableName))
                    {
                        foreach (ConditionDefinition conditionalDef in rangeDefinition.Children)
                        {
                            List<RangeDefinition> rangeDefinitions = new List<RangeDefinition>();
                            foreach (RangeDefinition cndRangeDefinition in conditionalDef.Children)
                            {
                                rangeDefinitions.Add(cndRangeDefinition);
                            }
                            // The first entry wins on a duplicate key. The conditional map is
                            // keyed by condition name alone, so equal condition names under two
                            // definitions share the first one's ranges.
                            if (!_ConditionalDynamicRangeMap.ContainsKey(conditionalDef.Name))
                            {
                                _ConditionalDynamicRangeMap[conditionalDef.Name] = rangeDefinitions;
                            }
                        }
                        continue;
                    }

                    List<RangeDefinition> list = new List<RangeDefinition>();
                    foreach (RangeDefinition rdDefinition in rangeDefinition.Children)
                    {
                        list.Add(rdDefinition);
                    }
                    if (!_DynamicRangeMap.ContainsKey(rangeDefinition.Name))
                    {
                        _DynamicRangeMap[rangeDefinition.Name] = list;
                    }
                }
            }

        }

        public override bool isValid(object value)
        {
            bool isValueWithInRange = true;

            // A null value, or no device, is valid.
            if (value != null && _Device != null)
            {               
                string dependsOnDynRange = _DynamicRangeValidatorDefn.dependsOn;

                if (!string.IsNullOrEmpty(dependsOnDynRange) && _DynamicRangeSection != null)
                {
                    bool isConditional = false;
                    object rangeValue = null;
                    DynamicRangeDefinition rangeDefinition = _DynamicRangeSection.GetElement(dependsOnDynRange) as DynamicRangeDefinition;
                    if (rangeDefinition != null)
                    {
                        string varName = rangeDefinition.variableName;
                        string ConditionName = string.Empty;

                        if (string.IsNullOrEmpty(varName))
                        {
                            isConditional = true;
                            // Conditions are tried in configuration order, and the first whose
                            // IncludeIf matches the device's feature set picks the variable. When
                            // none matches, ConditionName stays empty and the lookup below goes to
                            // the plain map, which never holds a conditional definition, so no
                            // range applies.
                            foreach (ConditionDefinition condition in rangeDefinition.Children)
                            {
                                if (_Device.IsFeatureSetMatch(condition.IncludeIf))
                                {
                                    varName = condition.variableName;
                                    ConditionName = condition.Name;
                                    break;
                                }
                            }
                        }

                        // A variable the device already holds gives its value directly; otherwise
                        // one item is read synchronously and its result is looked up by the same
                        // name.
                        IVariable variable = _Device.GetVariable(varName);
                        if (variable == null)
                        {
                            ItemCollection items = new ItemCollection();
                            Item item = new Item(varName);
                            items.Add(item);
                            DiagnosticInfoCollection diagnosticInfos;
                            ItemValueResultCollection rangeVariable = _Device.ReadSync(new OperationContext(), items, out diagnosticInfos);
                            if (rangeVariable != null)
                            {
                                ItemValueResult valueResult = rangeVariable[varName];
                                if (valueResult != null)
                                {
                                    rangeValue = valueResult.Value;
                                }
                            }
                        }
                        else
                        {
                            rangeValue = variable.Value;
                        }
                        // Without a value for the controlling variable no range can be chosen, so
                        // the value passes.
                        if (rangeValue == null)
                            return true;

                        List<RangeDefinition> rangeDef = null;
                        if (isConditional && !string.IsNullOrEmpty(ConditionName))
                        {
                            if (_ConditionalDynamicRangeMap != null && _ConditionalDynamicRangeMap.ContainsKey(ConditionName))
                            {
                                rangeDef = _ConditionalDynamicRangeMap[ConditionName];
                            }
                        }
                        else
                        {
                            if (_DynamicRangeMap != null && _DynamicRangeMap.ContainsKey(dependsOnDynRange))
                            {
                                rangeDef = _DynamicRangeMap[dependsOnDynRange];
                            }
                        }

                        if (rangeDef != null)
                        {
                            // Range names are compared ordinally and case-sensitively with the
                            // variable value's text. Example: the variable reads 2, so the range
                            // named "2" is taken; with bounds 0 and 100, "57.5" parses and goes to
                            // ValueComparer, while "abc" fails. If no range is named "2", the
                            // value is valid.
                            RangeDefinition range = rangeDef.Where(p =>
                                string.Equals(p.Name, rangeValue.ToString())).FirstOrDefault();
                            if (range != null)
                            {
                                float number;
                                bool IsNumeric = float.TryParse(value.ToString(), out number);

                                if (IsNumeric)
                                {
                                    isValueWithInRange = ValueComparer.IsValueWithInRange<float>(
                                        Convert.ToSingle(value), range.minValue, range.maxValue);
                                }
                                else
                                {
                                    isValueWithInRange = false;
                                }

                                return isValueWithInRange;
                            }
                        }
                    }
                }

            }
            return (isValueWithInRange);
        }
    }
}
