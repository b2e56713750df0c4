/*
 * Value validators driven by configuration definitions. The Validator base takes a device and a
 * definition through write-only properties. Each subclass keeps the definition through an as-cast
 * to its own definition type, so the definition must be set before isValid and be of that type, or
 * the field is null. Each isValid treats a null value as valid and otherwise checks the value's
 * text. The checks cover integer and float ranges, integer digit width, string length, character
 * class and float digit counts.
 */
using System;
using System.Linq;
using SOLRELIO.Network;
using System.Xml.Serialization;
using SOLRELIO.Common;
using System.Text.RegularExpressions;

namespace SOLRELIO.Validators
{
    public abstract class Validator : IValidator
    {
        protected IDevice _Device;
        public abstract ValidatorDefinition Definition { set; }

        public IDevice Device
        {
            set
            {
                _Device = value;
            }
        }

        public virtual void InitializeValidator()
        {
        }

        public abstract bool isValid(object value);
    }

    //Int Validators
    public class IntRangeValidator : Validator
    {
        #region Variables
        private RangeValidatorDefinition _RangeValidatorDefn;
        #endregion

        #region Validator class
        public override ValidatorDefinition Definition
        {
            set
            {
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        /// <summary>
        /// The text must parse as Int32, so "3.5" and values beyond Int32 fail; a parsed value is
        /// then compared as Int64 with minValue and maxValue, so "42" against 0 to 100 passes.
        /// </summary>
        public override bool isValid(object value)
        {
            bool isValid = true;

            if(value != null)
            {
                int result;
                if(Int32.TryParse(value.ToString() , out result))
                {
                     // Convert.ToInt64 works on the original object, so a string "42" and a boxed
                     // int both reach the range check as 42.
                     isValid = Core.ValueComparer.IsValueWithInRange<Int64>(Convert.ToInt64(value), _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);
                }
                else
                {
                    isValid =false;
                }
            }

            return isValid;
        }
        #endregion
    }

    //Format validation equivalent to width for int values
    public class IntFormatValidator : Validator
    {
        #region Variables
        private FormatValidatorDefinition _FormatValidatorDefn;
        #endregion

        #region Validator class
        public override Common.ValidatorDefinition Definition
        {
            set
            {
                _FormatValidatorDefn = value as FormatValidatorDefinition;
            }
        }

        /// <summary>
        /// Counts characters after stripping leading signs and compares them with the width in
        /// format after 'd' and 'u' are trimmed from its ends. With format "4d", "+123" passes with
        /// 3 and "-12345" fails with 5. An empty format accepts any integer, and a format left
        /// non-numeric after trimming makes Convert.ToInt16 throw.
        /// </summary>
        public override bool isValid(object value)
        {
            bool isValid = true;
            if (value != null)
            {
                int result;
                if(Int32.TryParse(value.ToString(),out result))
                {
                   
                        string tmp = value.ToString().TrimStart(new char[] { '+', '-' });
                        int length = tmp.ToString().Length;
                        if (!String.IsNullOrEmpty(_FormatValidatorDefn.format))
                        {

                            string temp = _FormatValidatorDefn.format.Trim(new char[] { 'd', 'u' });
                            int format = Convert.ToInt16(temp);
                            isValid = length > format ? false : true;
                        }

                    }
                else
                {
                    isValid = false;
                }
                
            }


            return isValid;
        }
        #endregion
    }

    //String Validators
    public class StringLengthValidator : Validator
    {
        #region Variables
        private LengthValidatorDefinition _LengthValidatorDefn;
        #endregion

        #region Validator class
        public override Common.ValidatorDefinition Definition
        {
            set
            {
                _LengthValidatorDefn = value as LengthValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool isValid = true;
            if (value != null)
            {
                // Length of the Convert.ToString text, so 123 counts as 3 characters.
                int length = Convert.ToString(value).Length;
                isValid = Core.ValueComparer.IsValueWithInRange<int>(length, _LengthValidatorDefn.minLength, _LengthValidatorDefn.maxLength);
            }

            return isValid;
        }
        #endregion
    }

    public class StringFormatValidator : Validator
    {
        #region Variables
        private FormatValidatorDefinition _FormatValidatorDefn;
        #endregion

        #region Validator class
        public override Common.ValidatorDefinition Definition
        {
            set
            {
                _FormatValidatorDefn = value as FormatValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool isValidFormat = true;

            if (value != null)
            {
                String format = _FormatValidatorDefn.format;
                // Names are matched case-sensitively; an unknown or null format accepts
                // everything, and since each pattern uses *, an empty string passes every class.
                switch (format)
                {
                    case "alphanumeric":
                        Regex rAlphaNumeric = new Regex(@"^[a-zA-Z0-9]*$");
                        isValidFormat = rAlphaNumeric.IsMatch(value.ToString());
                        break;
                    case "numeric":
                        // Only ASCII digits pass, so "-5" and "1.0" fail.
                        Regex rNumeric = new Regex(@"^[0-9]*$");
                        isValidFormat = rNumeric.IsMatch(value.ToString());
                        break;
                    case "alphabetic":
                        Regex rAlphabetic = new Regex(@"^[a-zA-Z]*$");
                        isValidFormat = rAlphabetic.IsMatch(value.ToString());
                        break;
                    case "packedascii":
                        // The class adds every non-word character to ASCII letters, digits,
                        // underscore and whitespace. So "a b.!" passes, while word characters
                        // outside ASCII, such as "é", fail; ascii uses the same pattern.
                        Regex rPackedAscii = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                        isValidFormat = rPackedAscii.IsMatch(value.ToString());
                        break;
                    case "ascii":
                        Regex rAscii = new Regex(@"^[a-zA-Z0-9_\s\.\W+]*$");
                        isValidFormat = rAscii.IsMatch(value.ToString());
                        break;
                    default:
                        break;
                }
            }
            return isValidFormat;
        }
        #endregion
    }

    //Float Validators
    public class FloatRangeValidator : Validator
    {
        #region Variables
        private RangeValidatorDefinition _RangeValidatorDefn;
        #endregion

        #region Validator class
        public override Common.ValidatorDefinition Definition
        {
            set
            {
                _RangeValidatorDefn = value as RangeValidatorDefinition;
            }
        }

        public override bool isValid(object value)
        {
            bool isValid = true;

            if (value != null)
            {
                float result;
                // For string input both the parse and Convert.ToSingle read the text with the
                // current culture; "2.5" against 0 to 10 passes.
                if (float.TryParse(value.ToString() , out result))
                    isValid = Core.ValueComparer.IsValueWithInRange<float>(Convert.ToSingle(value), _RangeValidatorDefn.minValue, _RangeValidatorDefn.maxValue);
                else
                    isValid=false;
            }

            return isValid;
        }
        #endregion
    }

    public class FloatFormatValidator : Validator
    {
        #region Variables
        private FormatValidatorDefinition _FormatValidatorDefn;
        #endregion

        #region Validator class
        public override Common.ValidatorDefinition Definition
        {
            set
            {
                _FormatValidatorDefn = value as FormatValidatorDefinition;
            }
        }


        /// <summary>
        /// Format gives major and minor digit counts with an optional trailing f or F, and it must
        /// contain a dot, since formats[1] is read. Format "5.2f" builds
        /// ^[-+]?[0-9]{0,5}(\.[0-9]{0,2})?$, so "123.45" passes and "123.456" fails. "1e3" parses
        /// as a float but fails the pattern.
        /// </summary>
        public override bool isValid(object value)
        {
            bool isValid = true;
            if (value != null)
            {
                string strValue = value.ToString().Trim();
                float result;
                if (!float.TryParse(strValue, out result))
                {
                    return false;
                }
                //valid value
                if (!String.IsNullOrEmpty(_FormatValidatorDefn.format))
                {
                    string[] formats = _FormatValidatorDefn.format.Split(new char[] { '.' });
                    string major = formats[0];
                    string minor = formats[1];
                    minor = minor.TrimEnd(new char[] { 'f', 'F' }); // removing the F and f from the float length
                    string pattern = @"^[-+]?[0-9]{0," + major + "}(\\.[0-9]{0," + minor + "})?$";
                    Regex regex = new Regex(pattern);
                    // The pattern is matched against the untrimmed text, so whitespace around the
                    // number that TryParse accepted makes the match fail.
                    isValid = regex.IsMatch(value.ToString());
                }
            }
            return isValid;
        }
        #endregion
    }
}
