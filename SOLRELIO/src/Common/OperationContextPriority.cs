namespace SOLRELIO.Common
{
    /// <summary>
    /// Priorities given to an operation context (OperationContext.Priority).
    /// </summary>
    public static class OperationContextPriority
    {
        public const int High = OperationPriority.High;

        public const int Normal = OperationPriority.Normal;
    }
}
