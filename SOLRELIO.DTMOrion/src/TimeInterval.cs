namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Publishing intervals (seconds) of the screens' device subscriptions. Slow is the interval the
    /// trend charts poll their axis limit items at.
    /// </summary>
    public enum TimeInterval
    {
        Slow = 4
    }
}
