/*
 * Accepts a value that parses as a float and, when a format such as "5.2f" is set, has at most
 * that many digits before and after the decimal point. Null passes.
 */
using System;
using System.Text.RegularExpressions;
using SOLRELIO.Common;
namespace SOLRELIO.Validators
{
    public class FloatFormatValidator : Validator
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
                var strValue = value.ToString().Trim();
                float number;
                bool IsNumeric = float.TryParse(strValue, out number);

                if (!IsNumeric)
                    return false;

                if (!String.IsNullOrEmpty(_FormatValidatorDefn.format))
                {
                    // The format needs a '.', or format[1] throws IndexOutOfRangeException. For
                    // "5.2f" the pattern is ^[-+]?[0-9]{0,5}(\.[0-9]{0,2})?$, so "123.45" passes,
                    // "123.456" fails, and "1e5" fails even though it parses.
                    string[] format = _FormatValidatorDefn.format.Split(new char[] { '.' });
                    string totalLength = format[0];
                    string decimalLength = format[1];

                    decimalLength = decimalLength.TrimEnd(new char[] { 'f', 'F' });

                    string strRegEx = "^[-+]?[0-9]{0," + totalLength + "}(\\.[0-9]{0," + decimalLength + "})?$";

                    Regex regex = new Regex(strRegEx);
                    // The pattern tests the untrimmed text, so spaces that the trimmed parse
                    // accepted still fail here.
                    ValueIsVaild = regex.IsMatch(value.ToString());

                }
            }
            return (ValueIsVaild);
        }
    }
}
