using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Priorities of the writes of the output helpers (OperationContext.Priority).
    /// </summary>
    public static class SOLRELIOServicePriority
    {
        public const int Normal = OperationPriority.Normal;
    }
}
