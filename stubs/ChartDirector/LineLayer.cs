// Plain stand-in for the outside renderer ChartDirector (class LineLayer), written from this tree's callers: each
// data set drawn as a polyline in its colour and the layer's line width.
namespace ChartDirector
{
    using System;
    using System.Drawing;

    public class LineLayer : Layer
    {
        internal override void Draw(Graphics graphics, Rectangle plotArea, Axis xAxis, Axis yAxis, Func<int, double, Color> colorOf)
        {
            foreach (DataSet dataSet in DataSets)
            {
                PointF[] points = Points(dataSet, plotArea, xAxis, yAxis);
                if (points.Length < 2)
                {
                    continue;
                }
                using (Pen pen = new Pen(colorOf(dataSet.Color, dataSet.Data[0]), LineWidth))
                {
                    graphics.DrawLines(pen, points);
                }
            }
        }
    }
}
