namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The unit of a time interval given to MmiUtility.GetTimeInterval.
    /// </summary>
    public enum TimeUnitTypeInfo
    {
        MILLISECONDS,
        SECONDS,
        MINUTES,
        HOURS
    }
}
