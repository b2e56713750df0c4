using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Priorities of the blocking reads of the gauge control (OperationContext.Priority).
    /// </summary>
    public static class SOLRELIOPriority
    {
        public const int High = OperationPriority.High;
    }
}
