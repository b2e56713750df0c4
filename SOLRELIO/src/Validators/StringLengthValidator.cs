/*
 * Accepts a value whose text length ValueComparer finds within the definition's minimum and
 * maximum length. Null passes.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
namespace SOLRELIO.Validators
{
    public class StringLengthValidator : Validator
    {
        private LengthValidatorDefinition _LengthValidatorDefn = null;

        public override ValidatorDefinition Definition
        {
            set
            {
                _LengthValidatorDefn = value as LengthValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool bIsValueWithInBoundind = true;
            if (value != null)
            {
                // Non-string values are measured by their text, so the number 12345 counts as
                // length 5. The definition must be a LengthValidatorDefinition.
                int InputLength = System.Convert.ToString(value).Length;
                bIsValueWithInBoundind = ValueComparer.IsValueWithInRange<int>
                        (InputLength, _LengthValidatorDefn.minLength, _LengthValidatorDefn.maxLength);

            }
            return bIsValueWithInBoundind;
        }
    }
}
