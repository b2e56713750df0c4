// Small working replacement for the outside library C5 (IPriorityQueue<T>), written from this tree's
// callers (DataSource): a priority queue that hands out the least item first, with handles to find
// and delete a queued item, and that can be enumerated.
namespace C5
{
    using System.Collections.Generic;

    public interface IPriorityQueue<T> : IEnumerable<T>
    {
        int Count { get; }

        /// <summary>Queues item and sets handle to a new handle for it; true when the item was added.</summary>
        bool Add(ref IPriorityQueueHandle<T> handle, T item);

        /// <summary>Removes and returns the least item.</summary>
        T DeleteMin();

        /// <summary>True, with the item, when the handle's item is still queued.</summary>
        bool Find(IPriorityQueueHandle<T> handle, out T item);

        /// <summary>Removes and returns the handle's item.</summary>
        T Delete(IPriorityQueueHandle<T> handle);
    }
}
