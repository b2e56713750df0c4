/*
 * Formats numbers with a caller-supplied .NET format string, truncating rather than rounding to
 * the decimals that string shows. The public Format parses to double and sends exponent-sized
 * values to e9 scientific text, except a small band near 1E-05. Everything else goes through the
 * private overload, which counts decimals via GetPrcision and cuts the value via Truncate before
 * formatting.
 */
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.Localization
{
    public class FloatFormatter : FormatterBase, IValueFormatter
    {
        public FloatFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Null value, empty format or unparsable text all give an empty string.
        /// </summary>
        public string Format(object value, string formatString)
        {
            string result = string.Empty;

            if (value == null || string.IsNullOrEmpty(formatString))
            {
                return result;
            }

            double doubleValue;

            bool succeeded = double.TryParse(value.ToString(), out doubleValue);

            if (succeeded == true)
            {
                // Default double text uses exponent form at extreme magnitudes, e.g. 0.00001
                // prints as 1E-05.
                if (doubleValue.ToString().ToLower().Contains("e"))
                {
                    // The float-literal bounds are widened to double, so values in this band keep
                    // the caller's format instead of exponent text.
                    if (doubleValue >= 0.00001f && doubleValue <= 0.00009f)
                    {
                        // Calls the private double overload, not itself, because double is the
                        // closer match.
                        result = Format(doubleValue, formatString);
                    }
                    else
                    {
                        // Display the value in E Format (Scientific, Exponential Format)
                        result = doubleValue.ToString("e9");
                    }
                }
                else
                {
                    result = Format(doubleValue, formatString);
                }
            }
            return result;
        }

        private string Format(double value, string formatString)
        {
            string result = value.ToString();

            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Error("FormatterBase::Format: formatString is Empty, Returning a String without Formatting");
                return result;
            }
            int precision = GetPrcision(formatString);
            double truncatedValue = Truncate(value, precision);
            result = string.Format("{0:" + formatString + "}", truncatedValue);

            return result;
        }

        private int GetPrcision(string formatString)
        {
            int precision = 0;

            if (!formatString.Contains('.'))
            {
                _Log.Error(string.Format("FormatterBase::GetPrcision: Failed to get Precision for {0}, Returning Zero", formatString));
                return precision;
            }
            formatString = formatString.Trim();

            int index = formatString.IndexOf('.');
            formatString = formatString.Substring(index + 1, formatString.Length - (index + 1));

            precision = formatString.Length;
            return precision;
        }

        private double Truncate(double value, int precision)
        {
            double result = value;
            double numberFloatingPoints = (double)Math.Pow(10, precision);
            // Example: 2.675 with precision 2 scales to 267.49999999999997, G15 makes it 267.5,
            // truncation gives 267, result 2.67; -1.239 truncates toward zero to -1.23.
            result = Math.Truncate(double.Parse((value * numberFloatingPoints).ToString("G15"))) / numberFloatingPoints;
            return result;
        }
    }
}
