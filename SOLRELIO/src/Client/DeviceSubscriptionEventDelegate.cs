namespace SOLRELIO.Client
{
    /// <summary>
    /// Handler of the values a subscription has read.
    /// </summary>
    public delegate void DeviceSubscriptionEventDelegate(object sender, SubscriptionEvent eventArgs);
}
