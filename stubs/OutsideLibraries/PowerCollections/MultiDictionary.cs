// Small working replacement for the outside library Wintellect.PowerCollections (MultiDictionary),
// written from this tree's callers (ClientFDADevice): a dictionary whose keys each hold several
// values, in the order added. Without duplicate values a key holds a value at most once.
// Values, the indexer and enumeration hand out copies, so callers may change the dictionary while
// they walk what they got.
namespace Wintellect.PowerCollections
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
    {
        private readonly bool _AllowDuplicateValues;
        private readonly Dictionary<TKey, List<TValue>> _Items = new Dictionary<TKey, List<TValue>>();

        public MultiDictionary(bool allowDuplicateValues)
        {
            _AllowDuplicateValues = allowDuplicateValues;
        }

        /// <summary>
        /// The values of the key (empty when the key holds none).
        /// </summary>
        public ICollection<TValue> this[TKey key]
        {
            get
            {
                List<TValue> values;
                return _Items.TryGetValue(key, out values) ? new List<TValue>(values) : new List<TValue>();
            }
        }

        /// <summary>
        /// Every value of every key; a value held by several keys appears once per key.
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return _Items.Values.SelectMany(v => v).ToList(); }
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!_Items.TryGetValue(key, out values))
            {
                values = new List<TValue>();
                _Items.Add(key, values);
            }
            if (_AllowDuplicateValues || !values.Contains(value))
                values.Add(value);
        }

        /// <summary>
        /// Removes one occurrence of the value from the key; the key goes when it holds no value.
        /// </summary>
        public bool Remove(TKey key, TValue value)
        {
            List<TValue> values;
            if (!_Items.TryGetValue(key, out values) || !values.Remove(value))
                return false;
            if (values.Count == 0)
                _Items.Remove(key);
            return true;
        }

        public bool Contains(TKey key, TValue value)
        {
            List<TValue> values;
            return _Items.TryGetValue(key, out values) && values.Contains(value);
        }

        public bool ContainsKey(TKey key)
        {
            return _Items.ContainsKey(key);
        }

        public void Clear()
        {
            _Items.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator()
        {
            List<KeyValuePair<TKey, ICollection<TValue>>> entries = _Items
                .Select(e => new KeyValuePair<TKey, ICollection<TValue>>(e.Key, new List<TValue>(e.Value)))
                .ToList();
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
