/*
 * Accepts a value that parses as an int and that ValueComparer finds within the definition's
 * bounds, compared as long. Text that doesn't parse fails, and null passes.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
namespace SOLRELIO.Validators
{
    public class IntRangeValidator : Validator
    {
        private RangeValidatorDefinition _RangeValidatorDefn = null;

        public override ValidatorDefinition Definition
        {

            set
            {
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool isValueWithInRange = true;
            if (value != null)
            {
                int number;
                // The int parse gates the check even though the comparison uses long, so
                // "3000000000" fails before any range check. The definition must be a
                // RangeValidatorDefinition.
                bool IsNumeric = int.TryParse(value.ToString(), out number);

                if (IsNumeric)
                {
                    isValueWithInRange = ValueComparer.IsValueWithInRange<long>(
                        Convert.ToInt64(value), _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);
                }
                else
                {
                    isValueWithInRange = false;
                }
            }
            return (isValueWithInRange);
        }
    }
}
