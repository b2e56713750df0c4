// Plain stand-in for the outside renderer ChartDirector (class WinChartViewer), written from this tree's callers: a
// WinForms control that shows a chart and a viewport over each axis' full range (left/width along x, top/height
// along y, as fractions 0..1, y counted from the top); mouse clicks zoom in or out and drags scroll, as MouseUsage
// says, and every viewport change raises ViewPortChanged.
namespace ChartDirector
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class WinChartViewer : Control
    {
        private const double ZoomFactor = 2;

        private readonly Dictionary<string, double[]> _FullRanges = new Dictionary<string, double[]>();
        private BaseChart _Chart;
        private Point _DragStart;
        private bool _Dragging;

        public WinChartViewer()
        {
            ViewPortWidth = 1;
            ViewPortHeight = 1;
            ZoomInWidthLimit = 0.01;
            MouseUsage = WinChartMouseUsage.Default;
            DoubleBuffered = true;
        }

        public event WinViewPortEventHandler ViewPortChanged;

        public BaseChart Chart
        {
            get { return _Chart; }
            set
            {
                _Chart = value;
                Invalidate();
            }
        }

        public WinChartMouseUsage MouseUsage { get; set; }

        public WinChartDirection ZoomDirection { get; set; }

        public WinChartDirection ScrollDirection { get; set; }

        public Cursor ScrollCursor { get; set; }

        public double ViewPortLeft { get; set; }

        public double ViewPortTop { get; set; }

        public double ViewPortWidth { get; set; }

        public double ViewPortHeight { get; set; }

        /// <summary>The smallest viewport width (and height) a zoom in goes to.</summary>
        public double ZoomInWidthLimit { get; set; }

        /// <summary>The values the whole of an axis ("x" or "y") stands for.</summary>
        public void setFullRange(string axis, double minValue, double maxValue)
        {
            _FullRanges[axis] = new[] { minValue, maxValue };
        }

        /// <summary>The value at a fraction of the axis' full range (0 = its minimum); the fraction itself without a range.</summary>
        public double getValueAtViewPort(string axis, double ratio)
        {
            double[] range;
            if (!_FullRanges.TryGetValue(axis, out range))
            {
                return ratio;
            }
            return range[0] + ratio * (range[1] - range[0]);
        }

        /// <summary>The fraction of the axis' full range at which value lies (0 = its minimum).</summary>
        public double getViewPortAtValue(string axis, double value)
        {
            double[] range;
            if (!_FullRanges.TryGetValue(axis, out range) || range[1] == range[0])
            {
                return value;
            }
            return (value - range[0]) / (range[1] - range[0]);
        }

        /// <summary>Sets the axis' scale to the part of the full range the viewport shows.</summary>
        public void syncLinearAxisWithViewPort(string axis, Axis chartAxis)
        {
            if (chartAxis == null || !_FullRanges.ContainsKey(axis))
            {
                return;
            }
            if (axis == "y")
            {
                chartAxis.SetScale(getValueAtViewPort(axis, 1 - ViewPortTop - ViewPortHeight), getValueAtViewPort(axis, 1 - ViewPortTop));
            }
            else
            {
                chartAxis.SetScale(getValueAtViewPort(axis, ViewPortLeft), getValueAtViewPort(axis, ViewPortLeft + ViewPortWidth));
            }
        }

        /// <summary>Keeps the viewport inside 0..1 and tells the owner (ViewPortChanged), which redraws the chart.</summary>
        public void updateViewPort(bool needUpdateChart, bool needUpdateImageMap)
        {
            ViewPortWidth = Clamp(ViewPortWidth, Math.Min(ZoomInWidthLimit, 1), 1);
            ViewPortHeight = Clamp(ViewPortHeight, Math.Min(ZoomInWidthLimit, 1), 1);
            ViewPortLeft = Clamp(ViewPortLeft, 0, 1 - ViewPortWidth);
            ViewPortTop = Clamp(ViewPortTop, 0, 1 - ViewPortHeight);

            WinViewPortEventHandler handler = ViewPortChanged;
            if (handler != null)
            {
                handler(this, new WinViewPortEventArgs(needUpdateChart, needUpdateImageMap));
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_Chart != null)
            {
                _Chart.Draw(e.Graphics);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseUsage == WinChartMouseUsage.ScrollOnDrag)
            {
                _Dragging = true;
                _DragStart = e.Location;
                if (ScrollCursor != null)
                {
                    Cursor = ScrollCursor;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_Dragging && Width > 0 && Height > 0)
            {
                ViewPortLeft -= (e.X - _DragStart.X) * ViewPortWidth / Width;
                ViewPortTop -= (e.Y - _DragStart.Y) * ViewPortHeight / Height;
                _DragStart = e.Location;
                updateViewPort(true, false);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_Dragging)
            {
                _Dragging = false;
                Cursor = Cursors.Default;
            }
            else if ((MouseUsage == WinChartMouseUsage.ZoomIn || MouseUsage == WinChartMouseUsage.ZoomOut) && Width > 0 && Height > 0)
            {
                double factor = MouseUsage == WinChartMouseUsage.ZoomIn ? 1 / ZoomFactor : ZoomFactor;
                double centreX = ViewPortLeft + ViewPortWidth * e.X / Width;
                double centreY = ViewPortTop + ViewPortHeight * e.Y / Height;
                ViewPortWidth = Clamp(ViewPortWidth * factor, Math.Min(ZoomInWidthLimit, 1), 1);
                ViewPortHeight = Clamp(ViewPortHeight * factor, Math.Min(ZoomInWidthLimit, 1), 1);
                ViewPortLeft = centreX - ViewPortWidth / 2;
                ViewPortTop = centreY - ViewPortHeight / 2;
                updateViewPort(true, false);
            }
            base.OnMouseUp(e);
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
