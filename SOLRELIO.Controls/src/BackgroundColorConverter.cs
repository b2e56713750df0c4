/*
 * Turns a bound Color into a radial gradient brush that blends from a fixed grey at the centre out
 * to the bound color, which fills the remaining rim; only one-way binding is supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    public class BackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the binding supplies anything other than a boxed Color,
            // including null.
            Color backgroundColor = (Color)value;

            RadialGradientBrush brush = new RadialGradientBrush();

            GradientStop stop1 = new GradientStop();
            stop1.Offset = .982;
            stop1.Color = backgroundColor;

            GradientStop stop2 = new GradientStop();
            // This stop keeps the default Offset of 0, so the grey sits at the centre and the
            // blend reaches the bound color at 0.982.
            stop2.Color = Color.FromArgb(255, 175, 178, 176);

            brush.GradientStops.Add(stop1);
            brush.GradientStops.Add(stop2);

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
