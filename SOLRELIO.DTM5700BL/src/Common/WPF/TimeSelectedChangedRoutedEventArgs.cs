using System;
using System.Windows;

namespace SOLRELIO.Common.WPF
{
    /// <summary>
    /// Arguments of a time picker's time-selected-changed event: the time of day before and after the change.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan oldTime, TimeSpan newTime)
            : base(routedEvent)
        {
            OldTime = oldTime;
            NewTime = newTime;
        }

        public TimeSpan OldTime { get; private set; }

        public TimeSpan NewTime { get; private set; }
    }
}
