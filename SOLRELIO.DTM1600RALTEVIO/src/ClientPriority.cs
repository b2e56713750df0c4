using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Priorities of the requests an operation sends at once on the user's command (OperationContext.Priority).
    /// </summary>
    public static class ClientPriority
    {
        public const int Immediate = OperationPriority.Highest;
    }
}
