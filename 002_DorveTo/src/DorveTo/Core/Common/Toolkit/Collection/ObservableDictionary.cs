namespace DorveTo.Core.Common.Toolkit.Collection
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// A dictionary that tells its bindings of each added, replaced and removed entry. It lists its
    /// entries in the order they were added; a binding shows them as key/value pairs.
    /// </summary>
    internal class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<TKey> _order = new List<TKey>();
        private readonly Dictionary<TKey, TValue> _entries = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get => _entries[key];
            set
            {
                if (!_entries.TryGetValue(key, out var old))
                {
                    Add(key, value);
                    return;
                }

                _entries[key] = value;
                var index = _order.IndexOf(key);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                    new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old), index));
                OnPropertyChanged(nameof(Values));
            }
        }

        public ICollection<TKey> Keys => _order.ToList();

        public ICollection<TValue> Values => _order.Select(key => _entries[key]).ToList();

        public int Count => _order.Count;

        public bool IsReadOnly => false;

        /// <summary>Throws, as a dictionary does, when the key is already there.</summary>
        public void Add(TKey key, TValue value)
        {
            _entries.Add(key, value);
            _order.Add(key);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                new KeyValuePair<TKey, TValue>(key, value), _order.Count - 1));
            OnCountChanged();
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            if (!_entries.TryGetValue(key, out var value))
            {
                return false;
            }

            var index = _order.IndexOf(key);
            _entries.Remove(key);
            _order.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                new KeyValuePair<TKey, TValue>(key, value), index));
            OnCountChanged();
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public void Clear()
        {
            _entries.Clear();
            _order.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnCountChanged();
        }

        public bool ContainsKey(TKey key) => _entries.ContainsKey(key);

        public bool Contains(KeyValuePair<TKey, TValue> item) =>
            _entries.TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

        public bool TryGetValue(TKey key, out TValue value) => _entries.TryGetValue(key, out value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (var pair in this)
            {
                array[arrayIndex++] = pair;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() =>
            _order.Select(key => new KeyValuePair<TKey, TValue>(key, _entries[key])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnCountChanged()
        {
            OnPropertyChanged(nameof(Count));
            OnPropertyChanged(nameof(Values));
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args) => CollectionChanged?.Invoke(this, args);

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
