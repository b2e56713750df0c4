/*
 * Satisfies the formatter contract but ignores both arguments, returning an empty string for every
 * input.
 */
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    public class FloatByteFormatter : FormatterBase, IValueFormatter
    {
        public FloatByteFormatter(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public string Format(object value, string formatString)
        {
            return string.Empty;
        }
    }
}
