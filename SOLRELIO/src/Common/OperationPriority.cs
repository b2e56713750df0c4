/*
 * Integer priorities for device operations, several names sharing one number.
 */
namespace SOLRELIO.Common
{
    /// <summary>
    /// Priorities of device operations (OperationContext.Priority): a lower number is served first.
    /// </summary>
    public static class OperationPriority
    {
        public const int Synchronous = 1;

        /// <summary>
        /// Synchronous and Highest share 1; RealTimeRead, High, DeviceReconfiguration and WRITE all
        /// share 2, so priority alone does not order them among themselves.
        /// </summary>
        public const int Highest = 1;

        public const int RealTimeRead = 2;

        public const int High = 2;

        /// <summary>
        /// Aliases: HighPriority equals High, and NormalPriority equals Normal.
        /// </summary>
        public const int HighPriority = High;

        public const int DeviceReconfiguration = 2;

        public const int WRITE = 2;

        public const int AboveNormal = 3;

        public const int Normal = 4;

        public const int NormalPriority = Normal;

        public const int BelowNormal = 5;

        public const int Low = 6;

        public const int BackgroundLow = 7;
    }
}
