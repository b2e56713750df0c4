using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// A set of items the device reads again and again while the subscription is active, every
    /// PublishingInterval seconds (or once, with isUpdateOnce), raising DeviceSubscriptionEvent
    /// with the values read.
    /// </summary>
    public interface IDeviceDataSubscription : System.IDisposable
    {
        string Name { get; }

        int PublishingInterval { get; set; }

        int Priority { get; set; }

        bool isUpdateOnce { get; set; }

        bool UpdatedOnce { get; set; }

        bool IsActive { get; }

        bool IsExpired { get; }

        event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;

        void AddItem(Item item);

        bool ContainsItem(string itemName);

        void RemoveItem(string itemName);

        ItemCollection GetItems();

        void Subscribe();

        void Unsubscribe();

        void Execute();
    }
}
