using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Priorities of the reads and writes of the calibration pages (OperationContext.Priority, WriteHotItemsAsync).
    /// </summary>
    public static class DeviceOperationPriority
    {
        public const int High = OperationPriority.High;
    }
}
