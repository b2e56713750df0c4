using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// A round gauge (the PV gauge controls' dial): a 270 degree scale from MinValue to MaxValue with its end values,
    /// and a needle at CurrentValue. The scale drawn is the one applied by the last SetGuageScale call made while
    /// _CanApplyScale was set (the owner sets it before each rescale). The needle is drawn in OptimalRangeColor inside
    /// the scale, in BelowOptimalRangeColor under it and in AboveOptimalRangeColor over it; the texts in DialTextColor.
    /// While IsWaitingForCallback is set no needle is drawn.
    /// </summary>
    public class CircularGaugeControl : Control
    {
        private const double StartAngle = 135;
        private const double SweepAngle = 270;

        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(CircularGaugeControl),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Set to let the next SetGuageScale take MinValue and MaxValue as the drawn scale.</summary>
        public bool _CanApplyScale;

        private double _ScaleMin;
        private double _ScaleMax = 100;

        public CircularGaugeControl()
        {
            MinValue = 0;
            MaxValue = 100;
            OptimalRangeColor = Colors.Black;
            BelowOptimalRangeColor = Colors.Black;
            AboveOptimalRangeColor = Colors.Black;
            DialTextColor = Colors.Black;
            MinWidth = 100;
            MinHeight = 100;
        }

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public bool IsWaitingForCallback { get; set; }

        /// <summary>Set when the scale limits are fixed ones rather than read from the device.</summary>
        public bool IsFixedLimit { get; set; }

        public Color OptimalRangeColor { get; set; }

        public Color BelowOptimalRangeColor { get; set; }

        public Color AboveOptimalRangeColor { get; set; }

        public Color DialTextColor { get; set; }

        /// <summary>Applies MinValue..MaxValue as the drawn scale when _CanApplyScale is set, then clears it.</summary>
        public void SetGuageScale()
        {
            if (!_CanApplyScale)
            {
                return;
            }
            _ScaleMin = MinValue;
            _ScaleMax = MaxValue;
            _CanApplyScale = false;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 4;
            if (radius <= 0)
            {
                return;
            }
            Point centre = new Point(ActualWidth / 2, ActualHeight / 2);
            Pen scalePen = new Pen(new SolidColorBrush(OptimalRangeColor), 3);
            drawingContext.DrawGeometry(null, scalePen, Arc(centre, radius, StartAngle, SweepAngle));

            Brush textBrush = new SolidColorBrush(DialTextColor);
            DrawText(drawingContext, _ScaleMin, PointAt(centre, radius * 0.75, StartAngle), textBrush);
            DrawText(drawingContext, _ScaleMax, PointAt(centre, radius * 0.75, StartAngle + SweepAngle), textBrush);

            if (IsWaitingForCallback)
            {
                return;
            }
            double value = CurrentValue;
            Color needleColor = value < _ScaleMin ? BelowOptimalRangeColor : value > _ScaleMax ? AboveOptimalRangeColor : OptimalRangeColor;
            double span = _ScaleMax - _ScaleMin;
            double fraction = span > 0 ? Math.Max(0, Math.Min(1, (value - _ScaleMin) / span)) : 0;
            drawingContext.DrawLine(new Pen(new SolidColorBrush(needleColor), 2), centre,
                PointAt(centre, radius * 0.9, StartAngle + fraction * SweepAngle));
            DrawText(drawingContext, value, new Point(centre.X, centre.Y + radius * 0.4), textBrush);
        }

        private static Point PointAt(Point centre, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(radians), centre.Y + radius * Math.Sin(radians));
        }

        private static Geometry Arc(Point centre, double radius, double startAngle, double sweepAngle)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(PointAt(centre, radius, startAngle), false, false);
                context.ArcTo(PointAt(centre, radius, startAngle + sweepAngle), new Size(radius, radius), 0,
                    sweepAngle > 180, SweepDirection.Clockwise, true, false);
            }
            geometry.Freeze();
            return geometry;
        }

        private void DrawText(DrawingContext drawingContext, double value, Point at, Brush brush)
        {
            FormattedText text = new FormattedText(value.ToString("G5", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Arial"), 10, brush);
            drawingContext.DrawText(text, new Point(at.X - text.Width / 2, at.Y - text.Height / 2));
        }
    }
}
