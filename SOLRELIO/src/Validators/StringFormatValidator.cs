/*
 * Matches a value's text against a fixed pattern chosen by the format name: alphanumeric, numeric,
 * alphabetic, packedascii or ascii. A null value passes, and so does any other format name,
 * including null, because the switch has no default.
 */
using System.Text.RegularExpressions;
using SOLRELIO.Common;
namespace SOLRELIO.Validators
{
    public class StringFormatValidator : Validator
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
                // Format names match case-sensitively, and a new Regex is built on every call.
                // _FormatValidatorDefn must be set, since it is read for any non-null value.
                switch (_FormatValidatorDefn.format)
                {
                    case "alphanumeric":
                        {
                            // Only ASCII letters and digits match; the empty string matches too.
                            Regex regex = new Regex("^[a-zA-Z0-9]*$");
                            ValueIsVaild = regex.IsMatch(value.ToString());
                        }
                        break;
                    case "numeric":
                        {
                            // Anchored at both ends, so only digits match; it also matches
                            // the empty string.
                            Regex regex = new Regex(@"^([0-9]*)$");

                            ValueIsVaild = regex.IsMatch(value.ToString());
                        }
                        break;
                    case "alphabetic":
                        {
                            // Like numeric, this is anchored at both ends, so only letters match;
                            // it also matches the empty string.
                            Regex regex = new Regex("^([a-zA-Z]*)$");
                            ValueIsVaild = regex.IsMatch(value.ToString());
                        }
                        break;
                    case "packedascii":
                        {
                            // \W matches every non-word character. So this accepts ASCII letters,
                            // digits, underscore, whitespace and any punctuation or symbol, yet
                            // rejects letters and digits outside a-z, A-Z and 0-9, such as 'é',
                            // which .NET counts as word characters.
                            Regex regex = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                            ValueIsVaild = regex.IsMatch(value.ToString());
                        }
                        break;
                    case "ascii":
                        {
                            // Same pattern as packedascii, so the two formats accept the same
                            // text.
                            Regex regex = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                            ValueIsVaild = regex.IsMatch(value.ToString());
                        }
                        break;

                }
            }
            return (ValueIsVaild);
        }
    }
}
