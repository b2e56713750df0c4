// Plain stand-in for the outside renderer ChartDirector (class XYChart), written from this tree's callers: a chart
// with a plot area, x and y axes, a legend and line and area layers, drawn as polylines and filled areas scaled to
// the axes' ranges.
namespace ChartDirector
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class XYChart : BaseChart
    {
        private readonly Axis _XAxis = new Axis();
        private readonly Axis _YAxis = new Axis();
        private readonly List<Layer> _Layers = new List<Layer>();
        private readonly List<ZoneColor> _ZoneColors = new List<ZoneColor>();
        private Rectangle _PlotArea;
        private int _PlotBackColor = 0xffffff;
        private int _GridColor = Chart.Transparent;
        private LegendBox _Legend;

        public XYChart(int width, int height, int bgColor, int edgeColor, int raisedEffect)
            : base(width, height, bgColor)
        {
            _PlotArea = new Rectangle(0, 0, width, height);
        }

        public void setPlotArea(int x, int y, int width, int height, int bgColor, int altBgColor, int edgeColor,
            int hGridColor, int vGridColor)
        {
            _PlotArea = new Rectangle(x, y, Math.Max(0, width), Math.Max(0, height));
            _PlotBackColor = bgColor;
            _GridColor = hGridColor;
        }

        /// <summary>Drawing is always clipped to the plot area, whatever margin is given.</summary>
        public void setClipping(int margin)
        {
        }

        public LegendBox addLegend(int x, int y, bool vertical, string font, double fontSize)
        {
            _Legend = new LegendBox(x, y, vertical, font, fontSize);
            return _Legend;
        }

        public LineLayer addLineLayer2()
        {
            LineLayer layer = new LineLayer();
            _Layers.Add(layer);
            return layer;
        }

        public AreaLayer addAreaLayer(double[] data, int color)
        {
            AreaLayer layer = new AreaLayer();
            layer.addDataSet(data, color, null);
            _Layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// A colour that is belowColor under the y value threshold and aboveColor over it; returned as a handle
        /// that the layers take as their colour.
        /// </summary>
        public int yZoneColor(double threshold, int belowColor, int aboveColor)
        {
            _ZoneColors.Add(new ZoneColor(threshold, belowColor, aboveColor));
            return ZoneColor.HandleBase + _ZoneColors.Count - 1;
        }

        public Axis xAxis()
        {
            return _XAxis;
        }

        public Axis yAxis()
        {
            return _YAxis;
        }

        public override void Draw(Graphics graphics)
        {
            base.Draw(graphics);
            using (Brush plot = new SolidBrush(ToColor(_PlotBackColor)))
            {
                graphics.FillRectangle(plot, _PlotArea);
            }
            AutoScale();

            Region clip = graphics.Clip;
            graphics.SetClip(_PlotArea);
            foreach (Layer layer in _Layers)
            {
                layer.Draw(graphics, _PlotArea, _XAxis, _YAxis, ResolveColor);
            }
            graphics.Clip = clip;

            if (_Legend != null)
            {
                _Legend.Draw(graphics, _Layers);
            }
        }

        /// <summary>Axes without a set scale take the range of the data.</summary>
        private void AutoScale()
        {
            double xMin = double.MaxValue, xMax = double.MinValue, yMin = double.MaxValue, yMax = double.MinValue;
            foreach (Layer layer in _Layers)
            {
                layer.Extend(ref xMin, ref xMax, ref yMin, ref yMax);
            }
            if (xMin <= xMax)
            {
                _XAxis.AutoScale(xMin, xMax);
            }
            if (yMin <= yMax)
            {
                _YAxis.AutoScale(yMin, yMax);
            }
        }

        private Color ResolveColor(int color, double value)
        {
            int index = color - ZoneColor.HandleBase;
            if (index >= 0 && index < _ZoneColors.Count)
            {
                ZoneColor zone = _ZoneColors[index];
                return ToColor(value < zone.Threshold ? zone.BelowColor : zone.AboveColor);
            }
            return ToColor(color);
        }

        private sealed class ZoneColor
        {
            internal const int HandleBase = 0x7f000000;

            internal ZoneColor(double threshold, int belowColor, int aboveColor)
            {
                Threshold = threshold;
                BelowColor = belowColor;
                AboveColor = aboveColor;
            }

            internal double Threshold { get; private set; }

            internal int BelowColor { get; private set; }

            internal int AboveColor { get; private set; }
        }
    }
}
