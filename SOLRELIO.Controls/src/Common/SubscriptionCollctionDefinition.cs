using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The "subscriptions" element of a method page.
    /// </summary>
    [Serializable]
    public class SubscriptionCollctionDefinition : ElementDefinition
    {
    }
}
