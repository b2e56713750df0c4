// Small working replacement for the outside library C5 (IntervalHeap<T>), written from this tree's
// callers (DataSource): a binary min-heap ordered by Comparer<T>.Default (T's IComparable<T>);
// items that compare equal leave in the order they were added. Only the members callers use.
namespace C5
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        private sealed class Handle : IPriorityQueueHandle<T>
        {
            internal T Item;
            internal long Sequence;
            internal int Index = -1;
            internal IntervalHeap<T> Owner;
        }

        private readonly IComparer<T> _Comparer = Comparer<T>.Default;
        private readonly List<Handle> _Heap = new List<Handle>();
        private long _NextSequence;

        public int Count
        {
            get { return _Heap.Count; }
        }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            Handle entry = new Handle { Item = item, Sequence = _NextSequence++, Owner = this, Index = _Heap.Count };
            _Heap.Add(entry);
            MoveUp(entry.Index);
            handle = entry;
            return true;
        }

        public T DeleteMin()
        {
            // An empty queue throws InvalidOperationException in this stub, whereas C5 throws its
            // NoSuchItemException.
            if (_Heap.Count == 0)
                throw new InvalidOperationException("The priority queue is empty.");
            return RemoveAt(0);
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            Handle entry = handle as Handle;
            if (entry != null && entry.Owner == this && entry.Index >= 0)
            {
                item = entry.Item;
                return true;
            }
            item = default(T);
            return false;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            Handle entry = handle as Handle;
            // A handle from another queue, or one whose item is already removed, throws
            // InvalidOperationException in this stub, whereas C5 throws its
            // InvalidPriorityQueueHandleException.
            if (entry == null || entry.Owner != this || entry.Index < 0)
                throw new InvalidOperationException("The handle's item is not in this queue.");
            return RemoveAt(entry.Index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Walks a copy of the heap, so changing the queue during enumeration does not throw
            // here, unlike C5, which throws CollectionModifiedException.
            foreach (Handle entry in _Heap.ToArray())
                yield return entry.Item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private T RemoveAt(int index)
        {
            Handle removed = _Heap[index];
            int last = _Heap.Count - 1;
            if (index != last)
            {
                Place(_Heap[last], index);
                _Heap.RemoveAt(last);
                MoveDown(MoveUp(index));
            }
            else
            {
                _Heap.RemoveAt(last);
            }
            removed.Index = -1;
            return removed.Item;
        }

        private int Compare(Handle a, Handle b)
        {
            int result = _Comparer.Compare(a.Item, b.Item);
            return result != 0 ? result : a.Sequence.CompareTo(b.Sequence);
        }

        private void Place(Handle entry, int index)
        {
            _Heap[index] = entry;
            entry.Index = index;
        }

        private int MoveUp(int index)
        {
            Handle entry = _Heap[index];
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                if (Compare(entry, _Heap[parent]) >= 0)
                    break;
                Place(_Heap[parent], index);
                index = parent;
            }
            Place(entry, index);
            return index;
        }

        private void MoveDown(int index)
        {
            Handle entry = _Heap[index];
            int count = _Heap.Count;
            while (true)
            {
                int child = 2 * index + 1;
                if (child >= count)
                    break;
                if (child + 1 < count && Compare(_Heap[child + 1], _Heap[child]) < 0)
                    child++;
                if (Compare(_Heap[child], entry) >= 0)
                    break;
                Place(_Heap[child], index);
                index = child;
            }
            Place(entry, index);
        }
    }
}
