// Plain stand-in for the outside renderer ChartDirector (enum WinChartMouseUsage), written from this tree's callers:
// what a mouse action on the chart viewer does.
namespace ChartDirector
{
    public enum WinChartMouseUsage
    {
        Default,
        ScrollOnDrag,
        ZoomIn,
        ZoomOut
    }
}
