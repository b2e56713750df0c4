// Plain stand-in for the outside renderer ChartDirector (class WinViewPortEventArgs), written from this tree's
// callers: what a viewport change asks the chart's owner to update.
namespace ChartDirector
{
    using System;

    public class WinViewPortEventArgs : EventArgs
    {
        public WinViewPortEventArgs(bool needUpdateChart, bool needUpdateImageMap)
        {
            NeedUpdateChart = needUpdateChart;
            NeedUpdateImageMap = needUpdateImageMap;
        }

        public bool NeedUpdateChart { get; private set; }

        public bool NeedUpdateImageMap { get; private set; }
    }
}
