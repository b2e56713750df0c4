/*
 * Turns a bound double into a transform group that shifts an element vertically by that amount.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    public class RangeIndicatorLightPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double gradientPosition = 0;

            // Null gives 0, which means no shift; any non-double value, even a boxed int, throws
            // on the unboxing cast.
            if (value != null)
            {
                gradientPosition = (double)value;
            }

            TransformGroup transGroup = new TransformGroup();
            // The rotation keeps its default angle of 0, so only the Y translation moves the
            // element; for example, 12.5 shifts it 12.5 units down.
            RotateTransform rotTrans = new RotateTransform();
            TranslateTransform tranTrans = new TranslateTransform();

            tranTrans.Y = gradientPosition;

            transGroup.Children.Add(rotTrans);
            transGroup.Children.Add(tranTrans);

            return transGroup;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
