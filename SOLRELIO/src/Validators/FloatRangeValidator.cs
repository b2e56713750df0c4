/*
 * Accepts a value whose text parses as a float and whose converted value ValueComparer finds
 * within the definition's minimum and maximum. Text that doesn't parse fails, and null passes.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
namespace SOLRELIO.Validators
{
    public class FloatRangeValidator : Validator
    {
        private RangeValidatorDefinition _RangeValidatorDefn = null;

        public override ValidatorDefinition Definition
        {

            set
            {
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        /// <summary>
        /// The definition must be a RangeValidatorDefinition, since a non-null value dereferences
        /// it. TryParse only gates; the number compared comes from Convert.ToSingle on the original
        /// value.
        /// </summary>
        public override bool isValid(object value)
        {
            bool isValueWithInRange = true;
            if (value != null)
            {
                float number;
                bool IsNumeric = float.TryParse(value.ToString(), out number);

                if (IsNumeric)
                {
                    isValueWithInRange = ValueComparer.IsValueWithInRange<float>(
                        Convert.ToSingle(value), _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);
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
