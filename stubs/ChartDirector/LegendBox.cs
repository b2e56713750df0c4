// Plain stand-in for the outside renderer ChartDirector (class LegendBox), written from this tree's callers: the names
// of the layers' named data sets written at the legend's place, in their colours.
namespace ChartDirector
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Draw writes each named data set's name, in layer order, on a box filled with the legend's
    /// background colour, stacking names downward when vertical or across with a 10-pixel gap.
    /// </summary>
    public class LegendBox
    {
        private readonly int _X;
        private readonly int _Y;
        private readonly bool _Vertical;
        private readonly float _FontSize;
        private int _BackColor = Chart.Transparent;

        internal LegendBox(int x, int y, bool vertical, string font, double fontSize)
        {
            _X = x;
            _Y = y;
            _Vertical = vertical;
            _FontSize = (float)fontSize;
        }

        public void setBackground(int color)
        {
            _BackColor = color;
        }

        /// <summary>The stand-in draws square corners.</summary>
        public void setRoundedCorners()
        {
        }

        internal void Draw(Graphics graphics, IEnumerable<Layer> layers)
        {
            float x = _X;
            float y = _Y;
            // Unlike ChartDirector, which uses the named font, this stub ignores the font argument
            // and always draws in a generic sans-serif face.
            using (Font font = new Font(FontFamily.GenericSansSerif, _FontSize > 0 ? _FontSize : 8))
            {
                foreach (Layer layer in layers)
                {
                    foreach (Layer.DataSet dataSet in layer.DataSets)
                    {
                        if (string.IsNullOrEmpty(dataSet.Name))
                        {
                            continue;
                        }
                        SizeF size = graphics.MeasureString(dataSet.Name, font);
                        using (Brush back = new SolidBrush(BaseChart.ToColor(_BackColor)))
                        using (Brush text = new SolidBrush(BaseChart.ToColor(dataSet.Color)))
                        {
                            graphics.FillRectangle(back, x, y, size.Width, size.Height);
                            graphics.DrawString(dataSet.Name, font, text, x, y);
                        }
                        if (_Vertical)
                        {
                            y += size.Height;
                        }
                        else
                        {
                            x += size.Width + 10;
                        }
                    }
                }
            }
        }
    }
}
