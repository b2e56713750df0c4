using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    /// <summary>
    /// Precison formatter
    /// </summary>
    public class PrecisionFormatter : FormatterBase
    {
        /// <summary>
        /// PrecisionFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public PrecisionFormatter(IDevice device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            // The precision variables are read once at start so that Format can find their values
            // on the device. The read is asynchronous; the callback logs on a good status and then
            // marks the formatter initialized.
            List<string> precisionVariables = _Device.FDADeviceConfiguration.GetPrecisionVariables();
            ItemCollection readItems = new ItemCollection();
            foreach (string variable in precisionVariables)
            {
                if(false == readItems.Contains(variable))
                {
                    readItems.Add(new Item(variable));
                }
            }

            _Device.ReadAsync(new OperationContext() { Priority=1},readItems,readResponse=>
                                                                                {
                                                                                    if(readResponse != null)
                                                                                        if(StatusCode.IsGood(readResponse.Status))
                                                                                        {
                                                                                            _Log.Debug("PrecisionFormatter :: Initialize: Precision Formatter read");
                                                                                        }
                                                                                    _IsInitialized = true;
                                                                                    OnFormatterInitialized();
                                                                                });
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="precisionVariable"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string precisionVariable)
        {
            string res = string.Empty;
            if (value == null)
                return string.Empty;
            // Without a precision variable, the value is shown as its plain text.
            if (string.IsNullOrEmpty(precisionVariable))
                return value.ToString();

            // A precision variable that exists but has no value yet leaves res empty, so the cell
            // shows nothing until a value arrives.
            IVariable precision = _Device.GetOrCreateVariable(precisionVariable);

            if (precision != null && precision.Value != null)
            {
                // A precision value outside the Int16 range throws OverflowException, and nothing
                // in this method catches it.
                Int16 precVal = Convert.ToInt16(precision.Value);
                string precStr = GetPrecision(precVal);
                res = SOLRELIOUtility.FormatFloat(value, precStr, _Log);
            }
            return res;
        }

        /// <summary>
        /// Precision 0 to 5 maps to that many decimals, for example 2 gives "0.00". Negative or
        /// larger values fall back to five decimals.
        /// </summary>
        private string GetPrecision(int precisionValue)
        {
            string precStr = "0.00000";
            if (precisionValue == 0)
                precStr = "0";
            else if (precisionValue == 1)
                precStr = "0.0";
            else if (precisionValue == 2)
                precStr = "0.00";
            else if (precisionValue == 3)
                precStr = "0.000";
            else if (precisionValue == 4)
                precStr = "0.0000";
            else if (precisionValue == 5)
                precStr = "0.00000";
            else
                precStr = "0.00000";
            return precStr;
        }
    }

    /// <summary>
    /// StringFormatter
    /// </summary>
    public class StringFormatter : FormatterBase
    {
        /// <summary>
        /// StringFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public StringFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                    return value.ToString().ToString();
                return string.Empty;
            }
            catch (Exception ex)
            {
                _Log.Exception("PrecisionFormatter :: Initialize: Exception Captured", ex);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Shows only the leading part of a unit text.
    /// </summary>
    public class UnitFormatter : FormatterBase
    {

        /// <summary>
        /// UnitFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public UnitFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    string val = value.ToString();
                    if (!string.IsNullOrEmpty(val))
                    {
                        // Only the text before the first slash is kept, so "m3/h" shows "m3".
                        // Empty entries are dropped, so "/s" shows "s". A value made only of
                        // slashes leaves no entries; ss[0] then throws, and the catch returns an
                        // empty string.
                        string[] ss = val.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        if (!string.IsNullOrEmpty(ss[0]))
                            return ss[0];
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("PrecisionFormatter :: Initialize: Terminal Image Could not found", ex);
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Digital Port Control Reg formatter to format AlphaNumeric Character from value
    /// </summary>
    public class AlphaNumericFormatter : FormatterBase
    {
        /// <summary>
        /// AlphaNumericFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public AlphaNumericFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                // This removes every character that is not a letter, digit or space, in either
                // case. It also removes an "s" that directly follows a quote. "AB-12'x" becomes
                // "AB12x".
                Regex rgx = new Regex("(?:[^a-z0-9 ]|(?<=['\"])s)",RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                string temp = rgx.Replace(value.ToString(), string.Empty);
                return rgx.Replace(value.ToString(), string.Empty);
            }
            catch(Exception ex)
            {
                _Log.Exception("Exception Captured", ex);
            }
            // This is reached only when the step above throws. For a null value it converts to 0
            // and shows "0.00000" in the current culture.
            return string.Format("{0:0.00000}", Convert.ToDouble(value));
        }
    }
    /// <summary>
    /// Class for Integer conversion and Formatting
    /// </summary>
    public class IntFormatter : FormatterBase
    {
        /// <summary>
        /// Integer Formatter
        /// </summary>
        /// <param name="device">device instance</param>
        /// <param name="definition">definition for the cell</param>
        /// <param name="logger">logger to log errors</param>
        public IntFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"> </param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !String.IsNullOrEmpty(formatString))
                {
                    // Convert.ToInt32 rounds half to even before formatting, so 2.5 shows as 2.
                    // With "D4", 7 shows as "0007". A value that does not convert falls to the
                    // catch and shows its raw text.
                    string formattedString = string.Format("{0:" + formatString.ToString() + "}", Convert.ToInt32(value));
                    return formattedString;
                }
                // With no format string the value keeps its own text. A null value gives an empty
                // string here.
                return string.Format("{0}", value);
            }
            catch (Exception ex)
            {
                _Log.Exception("PrecisionFormatter :: Initialize: Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return null;
        }
    }

    /// <summary>
    /// FloatFormatter
    /// </summary>
    public class FloatFormatter : FormatterBase
    {
        /// <summary>
        /// FloatFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public FloatFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            string res = string.Empty;
            // A null value or a missing format string gives an empty string, not the raw value.
            if (value == null || string.IsNullOrEmpty(formatString))
                return res;

            double floatValue;
            // TryParse uses the current culture. Text that does not parse yields an empty string,
            // not the raw value.
            bool parseSuccess =  double.TryParse(value.ToString(), out floatValue);
            if(parseSuccess)
            {
                // The default double text switches to exponent notation for very small or very
                // large values, for example 1E-05. Only those values take this branch.
                if(floatValue.ToString().ToLower().Contains("e"))
                {
                    // The bounds are float literals widened to double, so they match the float
                    // approximations of 0.00001 and 0.00009, not the exact decimals. Inside that
                    // range the value still gets the configured format; outside it, for example
                    // 1.5E-07, it shows nine exponent digits as "1.500000000e-007".
                    if (floatValue >= 0.00001f && floatValue <= 0.00009f)
                        res = Format(floatValue, formatString);
                    else
                        res = floatValue.ToString("e9");
                }
                else
                    res = Format(floatValue, formatString);
            }
            return res;
        }

        /// <summary>
        /// Formats the Fvalue to the given format
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formatString"></param>
        /// <returns></returns>
        string Format(double value, string formatString)
        {
            string res = value.ToString();
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Error("FormatterBase::Format: formatString is Empty, Returning a String without Formatting");
                return res;
            }
            int prc = GetPrcision(formatString);
            // The value is cut to the format's digits before string.Format, so the display never
            // rounds up. With "0.00", 1.239 becomes 1.23 rather than "1.24".
            double temp = Truncate(value, prc);
            res = string.Format("{0:" + formatString + "}",temp);
            return res;
        }

        /// <summary>
        /// Every character after the first dot counts as a digit. "0.000" gives 3, so only digit
        /// placeholders should follow the dot. A format without a dot gives 0, which truncates to a
        /// whole number: 2.9 shows as 2.
        /// </summary>
        int GetPrcision(string formatString)
        {
            int res = 0;
            if (!formatString.Contains('.'))
            {
                _Log.Error(String.Format("FormatterBase::GetPrcision: Failed to get Precision for {0}, Returning Zero", formatString));
                return res;
            }
            formatString = formatString.Trim();
            int indexOfDot = formatString.IndexOf('.');
            formatString = formatString.Substring(indexOfDot + 1, formatString.Length - (indexOfDot + 1));
            res = formatString.Length;
            return res;
        }

        double Truncate(double value, int precision)
        {
            double res = value;
            double multiplier = Math.Pow(10, precision);
            // Math.Truncate cuts toward zero, so -1.239 with two digits becomes -1.23. With 2
            // digits, 1.239 becomes 123.9 after scaling, 123 after truncation, and 1.23 after
            // scaling back.
            res = Math.Truncate(double.Parse((value * multiplier).ToString("G15"))) / multiplier;
            return res;
        }
    }

    /// <summary>
    /// Shows integral values as hexadecimal with a "0x" prefix.
    /// </summary>
    public class HexaFormatter : FormatterBase
    {
        /// <summary>
        /// Hexa Formatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public HexaFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null || !String.IsNullOrEmpty(formatString))
                {
                    // Only integral types honour "X", so 255 gives "0xFF". A string value ignores
                    // the format and is prefixed as it is. A double throws, and the catch returns
                    // the plain text.
                    string formattedString = "0x" + string.Format("{0:X}", value);
                    return formattedString;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("HexaFormatter: Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }

    /// <summary>
    /// Shows a value given in seconds as microseconds.
    /// </summary>
    public class MicroSecFormatter : FormatterBase
    {
        /// <summary>
        /// MicroSecFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public MicroSecFormatter(IDevice device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted Value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                float valueFloat;
                if(float.TryParse(value.ToString(), out valueFloat))
                {
                    // The value is taken as seconds and scaled to microseconds, so 0.0015 gives
                    // 1500. Float keeps about seven significant digits, so large inputs lose
                    // precision.
                    valueFloat *= 1000000; ;
                    string formattedString = string.Format("{0:" + formatString + "}", valueFloat);
                    return formattedString;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("MicroSecFormatter : Exception Captured", ex);
            }
            if (value != null && !String.IsNullOrEmpty(value.ToString()))
            {
                try
                {
                    return string.Format("{0:0.00000}", Convert.ToDouble(value));
                }
                catch (Exception ex)
                {
                    _Log.Exception("MicroSecFormatter : Exception Captured", ex);
                    return value.ToString();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Shows either a DateTime or a count of seconds from 1 January 1996.
    /// </summary>
    public class DateFormatter : FormatterBase
    {
        /// <summary>
        /// DateFormatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public DateFormatter(IDevice device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>Formatted value</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                // A value that is already a DateTime takes formatString as a plain pattern and
                // skips the 1996 offset and the zero check.
                if (value is DateTime)
                {
                    DateTime time = Convert.ToDateTime(value);
                    string formattedString = time.ToString(formatString);
                    return formattedString;
                }

                // A value here is a count of seconds from 1 January 1996, so 86400 shows as 2
                // January 1996. A value that cannot convert to a number throws here and falls to
                // the catch, which returns the raw text.
                TimeSpan span = TimeSpan.FromSeconds(Convert.ToDouble(value));

                // Zero means no date and shows "None". Convert.ToInt32 rounds, so 0.4 also shows
                // "None". A null value converts to 0 in both calls, so it shows "None" too.
                if (Convert.ToInt32(value) == 0)
                    return "None";

                DateTime initTime = new DateTime(1996, 1, 1);
                DateTime date = new DateTime(span.Ticks);
                date = initTime + span;


                // For a nonzero count without a format string, the result is empty rather than a
                // default date text.
                if (string.IsNullOrEmpty(formatString))
                    return string.Empty;

                // formatString is used as a composite format with the date as item 0, for example
                // "{0:dd.MM.yyyy}", not as a bare date pattern like the DateTime branch above
                // uses.
                return string.Format(formatString, date);
            }
            catch (Exception ex)
            {
                _Log.Exception("DateFormatter : Exception Captured", ex);
            }
            return value.ToString();
        }
    }

    /// <summary>
    /// Every value formats to an empty string.
    /// </summary>
    public class FloatByteFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatByteFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public FloatByteFormatter(IDevice device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns></returns>
        public override string Format(object value, string formatString)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Generic Formatter
    /// </summary>
    public class GenericFormatter : FormatterBase
    {
        /// <summary>
        /// Generic Formatter
        /// </summary>
        /// <param name="device"></param>
        /// <param name="definition"></param>
        /// <param name="logger"></param>
        public GenericFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }
        /// <summary>
        /// Initialize the Formatter
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">value to Format</param>
        /// <param name="formatString"></param>
        /// <returns>FormatterValue</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                    return value.ToString();
            }
            catch (Exception ex)
            {
                _Log.Exception("GenericFormatter : Exception Captured", ex);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Convert to two decimal format to support double decimal software version format.
    /// </summary>
    public class TwoDecimalSoftwareVersionFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoDecimalSoftwareVersionFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public TwoDecimalSoftwareVersionFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>The formated string.</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                   return string.Format("{0:0.0}", Convert.ToDouble(value) / 10d);
            }
            catch (Exception ex)
            {
                _Log.Exception("TwoDecimalSoftwareVersionFormatter : Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }
    /// <summary>
    /// Shows a hardware revision, or a not available text for zero.
    /// </summary>
    class HardwareRevisionFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareRevisionFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public HardwareRevisionFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>The formated string.</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if(value != null)
                {
                    // Only the exact text "0" counts as not available. "00" or "0.0" is shown as
                    // it is. The resource lookup sits inside the try, so a failure there shows the
                    // raw value.
                    if (value.ToString() == "0")
                    {
                        return _Device.ResourceProvider.GetString("NotAvailable");
                    }
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("HardwareRevisionFormatter Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }
    /// <summary>
    /// Convert to two decimal format to support double decimal software version format.
    /// </summary>
    class TwoDecimalVersionFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoDecimalVersionFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public TwoDecimalVersionFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>The formated string.</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    // The raw value is divided by 10 but shown with two decimals, so 123 gives
                    // "12.30". Conversion errors are swallowed without logging, and the raw text
                    // is returned.
                    return string.Format("{0:0.00}", Convert.ToDouble(value) / 10d);
                }
            }
            catch (Exception)
            {
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }

    /// <summary>
    /// Convert to two decimal format to support double decimal software version format.
    /// </summary>
    public class TwoDecimalSoftwareRevisionFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoDecimalSoftwareRevisionFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public TwoDecimalSoftwareRevisionFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>The formated string.</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                    return string.Format("{0:0.00}", Convert.ToDouble(value)/100d);
            }
            catch (Exception ex)
            {
                _Log.Exception("TwoDecimalSoftwareRevisionFormatter Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }

    /// <summary>
    /// Convert to two decimal format to support double decimal software version format.
    /// </summary>
    public class ThreeDecimalVersionFormatter : FormatterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThreeDecimalVersionFormatter"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="definition">The definition.</param>
        /// <param name="logger">The logger.</param>
        public ThreeDecimalVersionFormatter(IDevice device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {
        }

        /// <summary>
        /// Initializes the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the given value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>The formated string.</returns>
        public override string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                    if (_Device.IsFeatureEnabled("IsSimulation")) 
                        return string.Format("{0:0.00}", Convert.ToDouble(value) / 10d);
                    else
                        return string.Format("{0:0.00}", Convert.ToDouble(value) / 100d);
            }
            catch (Exception ex)
            {
                _Log.Exception("ThreeDecimalVersionFormatter Exception Captured", ex);
            }
            if (value != null)
                return value.ToString();
            return string.Empty;
        }
    }
}
