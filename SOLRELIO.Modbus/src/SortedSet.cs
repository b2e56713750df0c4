/*
 * Keeps distinct values in comparer order by storing each one as a SortedList key with an unused
 * value of 0. Add ignores a value already present, and enumeration yields only the keys.
 */
using System;
using System.Collections.Generic;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Sorted set implementation.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class SortedSet<T> : SortedList<T, Int32>, IEnumerable<T>
    {
        public SortedSet()
            : base() { }
        public SortedSet(IComparer<T> comparer)
            : base(comparer) { }

        new public bool Contains(T value)
        {
            return ContainsKey(value);
        }

        public void Add(T value)
        {
            if (!ContainsKey(value)) { Add(value, 0); }
        }

        new public IEnumerator<T> GetEnumerator()
        {
            // Iterating through the base-typed reference uses SortedList's own enumerator, so this
            // method does not call itself.
            SortedList<T, int> list = this;
            foreach (KeyValuePair<T, int> pair in list)
            {
                yield return pair.Key;
            }
        }
    }
}
