/*
 * Accepts a value that parses as an int and, when a format is set, whose text without leading
 * signs is no longer than the format's number. Text that doesn't parse fails, and null passes.
 */
using System;
using SOLRELIO.Common;
namespace SOLRELIO.Validators
{
    public class IntFormatValidator : Validator
    {
        private FormatValidatorDefinition _FormatValidatorDefn = null;

        public override ValidatorDefinition Definition
        {
            set
            {
                _FormatValidatorDefn = value as FormatValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool ValueIsVaild = true;

            if (value != null)
            {
                int number;
                bool IsNumeric = int.TryParse(value.ToString(), out number);

                if (IsNumeric)
                {

                    string TempData;
                    TempData = value.ToString().TrimStart(new char[] { '+', '-' });
                    int TempLength = TempData.Length;

                    if (!String.IsNullOrEmpty(_FormatValidatorDefn.format))
                    {
                        // 'd' and 'u' are trimmed from both ends, so "4d" gives 4; any other
                        // letter makes Convert.ToInt16 throw FormatException. With 4, "-1234"
                        // passes and "12345" fails, and leading zeros or spaces that the parse
                        // allowed count toward the length.
                        string totalStringValue = _FormatValidatorDefn.format.Trim(new char[] { 'd', 'u' });
                        int totalLength = Convert.ToInt16(totalStringValue);

                        ValueIsVaild = (TempLength > totalLength) ? false : true;
                    }


                }
                else
                {
                    ValueIsVaild = false;
                }
            }
            return (ValueIsVaild);
        }
    }
}
