using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Communication states of the data source (IDataSource.GetCommunicationStatus) the pages check.
    /// </summary>
    public static class CommStatus
    {
        public const int Lost = CommunicationStatus.Offline;
    }
}
