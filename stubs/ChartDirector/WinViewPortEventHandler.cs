// Plain stand-in for the outside renderer ChartDirector (delegate WinViewPortEventHandler), written from this tree's
// callers: the handler of the chart viewer's ViewPortChanged event.
namespace ChartDirector
{
    public delegate void WinViewPortEventHandler(object sender, WinViewPortEventArgs e);
}
