// Plain stand-in for the outside renderer ChartDirector (class Axis), written from this tree's callers: an axis with
// a title, a scale set by the caller (linear or dates with given labels) or taken from the data, and label styles.
namespace ChartDirector
{
    using System;

    public class Axis
    {
        private bool _HasScale;
        private bool _RoundMin = true;
        private bool _RoundMax = true;
        private double _Min;
        private double _Max;

        public string Title { get; private set; }

        public string[] Labels { get; private set; }

        public string LabelFormat { get; private set; }

        public int TickDensity { get; private set; }

        public void setTitle(string text, string font, double fontSize)
        {
            Title = text;
        }

        public void setTickDensity(int majorTickSpacing)
        {
            setTickDensity(majorTickSpacing, -1);
        }

        public void setTickDensity(int majorTickSpacing, int minorTickSpacing)
        {
            TickDensity = majorTickSpacing;
        }

        /// <summary>A date scale from start to end, with the given labels spread evenly over it.</summary>
        public void setDateScale2(DateTime startTime, DateTime endTime, string[] labels)
        {
            setDateScale2(ToChartTime(startTime), ToChartTime(endTime), labels);
        }

        public void setDateScale2(double startTime, double endTime, string[] labels)
        {
            SetScale(startTime, endTime);
            Labels = labels;
        }

        public void setLinearScale(double lowerLimit, double upperLimit, string[] labels)
        {
            SetScale(lowerLimit, upperLimit);
            Labels = labels;
        }

        public void setLabelFormat(string formatString)
        {
            LabelFormat = formatString;
        }

        public void setLabelStyle(string font, double fontSize, int fontColor, double fontAngle)
        {
        }

        /// <summary>Whether a scale taken from the data is widened to round numbers at its lower and upper end.</summary>
        public void setRounding(bool roundMin, bool roundMax)
        {
            _RoundMin = roundMin;
            _RoundMax = roundMax;
        }

        public double getMinValue()
        {
            return _Min;
        }

        public double getMaxValue()
        {
            return _Max;
        }

        /// <summary>Seconds from 0001-01-01, the x values that dates stand for.</summary>
        internal static double ToChartTime(DateTime time)
        {
            return time.Ticks / (double)TimeSpan.TicksPerSecond;
        }

        internal void SetScale(double min, double max)
        {
            _Min = min;
            _Max = max;
            _HasScale = true;
        }

        /// <summary>Takes the data's range when no scale was set.</summary>
        internal void AutoScale(double dataMin, double dataMax)
        {
            if (_HasScale)
            {
                return;
            }
            double span = dataMax - dataMin;
            double step = span > 0 ? Math.Pow(10, Math.Floor(Math.Log10(span))) : 1;
            _Min = _RoundMin ? Math.Floor(dataMin / step) * step : dataMin;
            _Max = _RoundMax ? Math.Ceiling(dataMax / step) * step : dataMax;
            if (_Max <= _Min)
            {
                _Max = _Min + step;
            }
        }

        /// <summary>Position of value along a length, 0 at the axis' minimum.</summary>
        internal float Scale(double value, float length)
        {
            double span = _Max - _Min;
            return span == 0 ? 0 : (float)((value - _Min) / span * length);
        }
    }
}
