namespace SOLRELIO.Common
{
    /// <summary>
    /// Communication status values of a device or data source (0 is online, like a good status).
    /// </summary>
    public static class CommunicationStatus
    {
        public const int Online = 0;

        public const int Offline = 1;
    }
}
