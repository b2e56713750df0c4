using System;
using System.Globalization;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// Compares values of a data item by the data type of its definition, and checks values
    /// against the range bounds of the validators.
    /// </summary>
    public class ValueComparer
    {
        private readonly string _DataType;

        private readonly ILogger _Log;

        public ValueComparer(string dataType, ILogger logger)
        {
            _DataType = dataType;
            _Log = logger;
        }

        /// <summary>
        /// Numbers compare by value, anything else by its text; null is less than any value.
        /// </summary>
        public int Comapre(object first, object second)
        {
            if (first == null || second == null)
            {
                return (first == null ? 0 : 1) - (second == null ? 0 : 1);
            }

            try
            {
                switch ((_DataType ?? string.Empty).ToLowerInvariant())
                {
                    case "string":
                    case "packed":
                    case "date":
                    case "datetime":
                        break;
                    default:
                        return Convert.ToDouble(first, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(second, CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                if (_Log != null)
                {
                    _Log.Debug("ValueComparer::Comapre: values of type " + _DataType + " compared as text: " + ex.Message);
                }
            }
            return string.CompareOrdinal(Convert.ToString(first, CultureInfo.InvariantCulture), Convert.ToString(second, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// True when minimum &lt;= value &lt;= maximum, the bounds converted to the value's type.
        /// </summary>
        public static bool IsValueWithInRange<T>(T value, object minimum, object maximum) where T : IComparable
        {
            T min = (T)Convert.ChangeType(minimum, typeof(T), CultureInfo.InvariantCulture);
            T max = (T)Convert.ChangeType(maximum, typeof(T), CultureInfo.InvariantCulture);
            return value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0;
        }
    }
}
