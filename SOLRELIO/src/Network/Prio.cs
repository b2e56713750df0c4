using System;
using System.Threading;
using C5;

namespace SOLRELIO.Network
{
    /// <summary>
    /// An entry of a priority queue: the data with its priority. Entries compare by priority,
    /// the lower value first (priority 1 before 5); entries of equal priority keep the order in
    /// which they were made.
    /// </summary>
    public class Prio<T> : IComparable<Prio<T>>
    {
        private static long _LastSequence;

        private readonly long _Sequence;

        public Prio(T data, int priority)
        {
            this.data = data;
            Priority = priority;
            _Sequence = Interlocked.Increment(ref _LastSequence);
        }

        public T data { get; private set; }

        public int Priority { get; private set; }

        /// <summary>
        /// Handle of the entry in the queue it was added to.
        /// </summary>
        public IPriorityQueueHandle<Prio<T>> Handle { get; set; }

        public int CompareTo(Prio<T> other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = Priority.CompareTo(other.Priority);
            if (result == 0)
            {
                result = _Sequence.CompareTo(other._Sequence);
            }
            return result;
        }
    }
}
