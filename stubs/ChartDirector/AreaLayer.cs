// Plain stand-in for the outside renderer ChartDirector (class AreaLayer), written from this tree's callers: each
// data set drawn as the area between its line and the bottom of the plot area; a zone colour fills each strip
// between two points by the value at its start.
namespace ChartDirector
{
    using System;
    using System.Drawing;

    public class AreaLayer : Layer
    {
        internal override void Draw(Graphics graphics, Rectangle plotArea, Axis xAxis, Axis yAxis, Func<int, double, Color> colorOf)
        {
            foreach (DataSet dataSet in DataSets)
            {
                PointF[] points = Points(dataSet, plotArea, xAxis, yAxis);
                for (int i = 0; i + 1 < points.Length; i++)
                {
                    PointF[] strip =
                    {
                        points[i], points[i + 1],
                        new PointF(points[i + 1].X, plotArea.Bottom), new PointF(points[i].X, plotArea.Bottom)
                    };
                    using (Brush brush = new SolidBrush(colorOf(dataSet.Color, dataSet.Data[i])))
                    {
                        graphics.FillPolygon(brush, strip);
                    }
                }
            }
        }
    }
}
