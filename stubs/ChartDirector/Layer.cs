// Plain stand-in for the outside renderer ChartDirector (class Layer), written from this tree's callers: the x values
// (numbers or dates) and data sets of a layer, with their colours and names, and its line width.
namespace ChartDirector
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Keeps a layer's data sets, line width and border colour; X gives point i its x (the set x
    /// data, else i), Extend widens the given ranges by every point, and Points maps each value
    /// into the plot area through the axes, with y measured up from its bottom.
    /// </summary>
    public abstract class Layer
    {
        private double[] _XData;

        protected Layer()
        {
            DataSets = new List<DataSet>();
            LineWidth = 1;
            BorderColor = Chart.Transparent;
        }

        internal List<DataSet> DataSets { get; private set; }

        internal int LineWidth { get; private set; }

        internal int BorderColor { get; private set; }

        public void setXData(double[] xData)
        {
            _XData = xData;
        }

        public void setXData(DateTime[] xData)
        {
            _XData = xData == null ? null : Array.ConvertAll(xData, Axis.ToChartTime);
        }

        public void addDataSet(double[] data, int color, string name)
        {
            DataSets.Add(new DataSet(data ?? new double[0], color, name));
        }

        public void setLineWidth(int width)
        {
            LineWidth = width;
        }

        public void setBorderColor(int color)
        {
            BorderColor = color;
        }

        /// <summary>The x value of point i: the given x data, else the index.</summary>
        internal double X(int i)
        {
            return (_XData != null && i < _XData.Length) ? _XData[i] : i;
        }

        internal void Extend(ref double xMin, ref double xMax, ref double yMin, ref double yMax)
        {
            foreach (DataSet dataSet in DataSets)
            {
                for (int i = 0; i < dataSet.Data.Length; i++)
                {
                    xMin = Math.Min(xMin, X(i));
                    xMax = Math.Max(xMax, X(i));
                    yMin = Math.Min(yMin, dataSet.Data[i]);
                    yMax = Math.Max(yMax, dataSet.Data[i]);
                }
            }
        }

        internal PointF[] Points(DataSet dataSet, Rectangle plotArea, Axis xAxis, Axis yAxis)
        {
            PointF[] points = new PointF[dataSet.Data.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new PointF(plotArea.Left + xAxis.Scale(X(i), plotArea.Width),
                    plotArea.Bottom - yAxis.Scale(dataSet.Data[i], plotArea.Height));
            }
            return points;
        }

        internal abstract void Draw(Graphics graphics, Rectangle plotArea, Axis xAxis, Axis yAxis, Func<int, double, Color> colorOf);

        internal sealed class DataSet
        {
            internal DataSet(double[] data, int color, string name)
            {
                Data = data;
                Color = color;
                Name = name;
            }

            internal double[] Data { get; private set; }

            internal int Color { get; private set; }

            internal string Name { get; private set; }
        }
    }
}
