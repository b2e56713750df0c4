// Plain stand-in for the outside renderer ChartDirector (class BaseChart), written from this tree's callers: the size
// and background of a chart, and its drawing onto a GDI+ surface (the viewer shows it).
namespace ChartDirector
{
    using System.Drawing;

    public abstract class BaseChart
    {
        private readonly int _Width;
        private readonly int _Height;
        private readonly int _BackColor;

        protected BaseChart(int width, int height, int backColor)
        {
            _Width = width;
            _Height = height;
            _BackColor = backColor;
        }

        public int getWidth()
        {
            return _Width;
        }

        public int getHeight()
        {
            return _Height;
        }

        /// <summary>Draws the chart into the given surface of the chart's size.</summary>
        public virtual void Draw(Graphics graphics)
        {
            using (Brush background = new SolidBrush(ToColor(_BackColor)))
            {
                graphics.FillRectangle(background, 0, 0, _Width, _Height);
            }
        }

        /// <summary>A colour of the 0xAARRGGBB form the callers use, where alpha 0 is opaque and 0xff transparent.</summary>
        internal static Color ToColor(int color)
        {
            int alpha = 255 - ((color >> 24) & 0xff);
            return Color.FromArgb(alpha, (color >> 16) & 0xff, (color >> 8) & 0xff, color & 0xff);
        }
    }
}
