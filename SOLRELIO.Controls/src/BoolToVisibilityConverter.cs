/*
 * Maps a nullable bool to Visibility and back, with an optional boolean converter parameter that
 * inverts the mapping and a settable visibility that stands for false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SOLRELIO.Controls
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            // Collapsed is the default for false; setting FalseEquivalent to Hidden keeps the
            // element's layout space.
            FalseEquivalent = Visibility.Collapsed;
        }
        
        public Visibility FalseEquivalent { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value stays null through the inversion, since !null is null, so it maps to
            // FalseEquivalent.
            Boolean? visible = (Boolean?)value;

            // Only a boxed bool inverts; a XAML ConverterParameter="True" arrives as a string and
            // is ignored.
            if ((parameter is Boolean) && ((Boolean)parameter))
                visible = !visible;

            if (visible == true)
                return Visibility.Visible;
            else
                return FalseEquivalent; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;

            // Hidden is folded into Collapsed so both read as false; for example, Hidden with
            // inversion becomes Collapsed, then Visible, and returns true.
            if (visibility == Visibility.Hidden)
                visibility = Visibility.Collapsed;

            if ((parameter is Boolean) && ((Boolean)parameter))
                visibility = visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;

            return visibility == Visibility.Visible;
        }
    }
}
