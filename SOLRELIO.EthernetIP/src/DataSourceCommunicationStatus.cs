namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Communication state of an EtherNet/IP data source, as the int its GetCommunicationStatus
    /// returns: Good is 0, like any good status.
    /// </summary>
    public enum DataSourceCommunicationStatus
    {
        Good = 0,
        Bad = 1,
        NotInitialized = 2
    }
}
