// Plain stand-in for the outside renderer ChartDirector (enum WinChartDirection), written from this tree's callers:
// the directions in which the chart viewer zooms and scrolls.
namespace ChartDirector
{
    public enum WinChartDirection
    {
        HorizontalVertical
    }
}
