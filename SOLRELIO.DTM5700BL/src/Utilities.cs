/*
 * Declares the delegate type for handlers of time-selection-changed events, receiving the sender
 * and its routed event arguments.
 */
namespace SOLRELIO.DTM5700BL
{
    public delegate void TimeSelectedChangedEventHandler(object sender, Common.WPF.TimeSelectedChangedRoutedEventArgs e);
}
