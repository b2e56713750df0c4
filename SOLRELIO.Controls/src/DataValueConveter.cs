/*
 * Converts a bound value into display text for a WPF binding. Values are formatted only when the
 * target type is string. A hot data item is shown as plain text. Otherwise a formatter name and a
 * format string are each taken from the control's definition first and then from the data item's
 * definition, and the formatter is looked up through the controller's device. Errors are logged
 * and the value is passed back unchanged. ConvertBack does no conversion.
 */
using System;
using System.Windows.Data;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System.Globalization;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Data Value Conversion Based on resource property
    /// </summary>
    public class DataValueConveter : IValueConverter
    {
        /// <summary>
        /// Intialize a new instance of <see cref="DataValueConveter"/>
        /// </summary>
        public DataValueConveter()
        {

        }

        // Represent the data item for that particular converter
        public DataItem DataItem
        {
            get;
            set;
        }

        public UI.IWidgetController Controller
        {
            get;
            set;
        }

        public UI.IControl Control
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the String with the given format.
        /// </summary>
        /// <param name="value">The input value.</param>
        /// <returns>Returns formatted string.</returns>
        public string Format(Object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                return value.ToString();
            }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Convert DataItem Text by Formatter and FormatString
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only string targets are formatted. For any other target type the value is
                // returned as it came in.
                if (targetType == typeof(String))
                {
                    if (value != null)
                    {
                        string formatter = "";

                        // When the item is hot, any formatter or format string is skipped and the
                        // value's ToString result is returned.
                        if (DataItem != null && DataItem.IsHot)
                        {
                            return value.ToString();
                        }

                        // The formatter name is chosen in priority order: the control definition's
                        // Formatter, then the data item definition's Formatter, then its DataType.
                        // For example, if both Formatter fields are blank but DataType is set, the
                        // DataType string is used as the formatter name.
                        if (Control != null && Control.Definition != null && !string.IsNullOrWhiteSpace(Control.Definition.Formatter))
                        {
                            formatter = Control.Definition.Formatter;
                        }

                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.Formatter))
                        {
                            formatter = DataItem.Definition.Formatter;
                        }
                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.DataType))
                        {
                            formatter = DataItem.Definition.DataType;
                        }

                        string formatString = "";

                        // The format string is chosen the same way but has no third fallback. If
                        // both are blank, an empty string is passed to the formatter.
                        if (Control != null && Control.Definition != null && !string.IsNullOrWhiteSpace(Control.Definition.FormatString))
                        {
                            formatString = Control.Definition.FormatString;
                        }
                        else if (DataItem != null && DataItem.Definition != null && !string.IsNullOrWhiteSpace(DataItem.Definition.FormatString))
                        {
                            formatString = DataItem.Definition.FormatString;
                        }

                        if (!string.IsNullOrWhiteSpace(formatter))
                        {
                            // A non-blank formatter name needs Controller and its Device to be
                            // set. If either is null, the catch below logs the exception and the
                            // raw value is returned instead of a string.
                            var converter = Controller.Device.GetFormatter(formatter);
                            // When no formatter is registered under that name, the code falls
                            // through to the value's ToString result.
                            if (converter != null)
                            {
                                return converter.Format(value, formatString);
                            }
                        }
                        return value.ToString();
                    }
                    else
                        return string.Empty;
                }
                else
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                // Any failure during formatting is logged here and then the original, unconverted
                // value is returned.
                Log.Error("Exception Captured", ex);
            }
            return value;
        }

        /// <summary>
        /// Values edited in the target are passed back to the source as they are.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
