/*
 * Joins the messages of a list of WPF validation errors into one multi-line string, one error per
 * line, for use as tooltip text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace SOLRELIO.Controls
{
    public class ErrorsToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StringBuilder tooltipText = new StringBuilder();
            // Any value that is not a ReadOnlyCollection<ValidationError>, including null,
            // produces an empty string.
            ReadOnlyCollection<ValidationError> errorCollection = value as ReadOnlyCollection<ValidationError>;

            if (errorCollection != null)
            {
                // Errors with null content are skipped, and AppendLine leaves a trailing newline
                // after the last message.
                foreach (ValidationError error in errorCollection.Where(e => e.ErrorContent != null))
                    tooltipText.AppendLine(error.ErrorContent.ToString());
            }
            return tooltipText.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
