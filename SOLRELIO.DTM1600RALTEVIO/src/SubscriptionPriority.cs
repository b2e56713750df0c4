using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Priorities of the subscriptions and hot-item writes of the wizard pages, with the values of OperationPriority.
    /// </summary>
    public enum SubscriptionPriority
    {
        Immediate = OperationPriority.Highest,
        Low = OperationPriority.Low
    }
}
