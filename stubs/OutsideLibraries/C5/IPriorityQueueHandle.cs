// Small working replacement for the outside library C5 (IPriorityQueueHandle<T>), written from this
// tree's callers (DataSource): a handle that names one item in a priority queue.
namespace C5
{
    public interface IPriorityQueueHandle<T>
    {
    }
}
