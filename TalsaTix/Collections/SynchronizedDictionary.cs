/*
 * Wraps a Dictionary so that each single operation runs under a lock on the inner dictionary's
 * SyncRoot. The SyncRoot property exposes that lock for callers who need several steps to be
 * atomic. AddIfNotExist and RemoveIfExist do their check and their change inside one lock. Keys,
 * Values and GetEnumerator lock only while fetching live views of the inner dictionary, not while
 * those views are used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalsaTix.Collections {
    public class SynchronizedDictionary<TKey, TValue> {

        private readonly Dictionary<TKey, TValue> _dict;
        private readonly object _LockSync;


        #region Constructors
        public SynchronizedDictionary() {
            _dict = new Dictionary<TKey, TValue>();
            // Each constructor takes the lock object from its own new inner dictionary, so no
            // outside code shares it unless it reads SyncRoot.
            _LockSync = ((ICollection)_dict).SyncRoot;
        }

        public SynchronizedDictionary(IDictionary<TKey, TValue> d) {
            // The entries of d are copied into a new Dictionary, so later changes to d are not
            // seen here.
            _dict = new Dictionary<TKey, TValue>(d);
            _LockSync = ((ICollection)_dict).SyncRoot;
        }

        public SynchronizedDictionary(IEqualityComparer<TKey> d) {
            _dict = new Dictionary<TKey, TValue>(d);
            _LockSync = ((ICollection)_dict).SyncRoot;
        }

        public SynchronizedDictionary(int capacity) {
            _dict = new Dictionary<TKey, TValue>(capacity);
            _LockSync = ((ICollection)_dict).SyncRoot;
        }

        public SynchronizedDictionary(IDictionary<TKey, TValue> dictionary,
                                       IEqualityComparer<TKey> comparer) {
            _dict = new Dictionary<TKey, TValue>(dictionary, comparer);
            _LockSync = ((ICollection)_dict).SyncRoot;
        }

        public SynchronizedDictionary(int capacity, IEqualityComparer<TKey> comparer) {
            _dict = new Dictionary<TKey, TValue>(capacity, comparer);
            _LockSync = ((ICollection)_dict).SyncRoot;
        }
        #endregion

        #region Public Properties

        public int Count { get { lock (_LockSync) { return _dict.Count; } } }
        public bool IsSynchronized { get { return true; } }
        public object SyncRoot { get { return _LockSync; } }
        public IEqualityComparer<TKey> Comparer { get { lock(_LockSync) { return _dict.Comparer; } } }
        /// <summary>
        /// Returns a live view: enumerating it while another thread changes the dictionary can
        /// throw InvalidOperationException, so hold lock(SyncRoot) around such loops.
        /// </summary>
        public Dictionary<TKey,TValue>.KeyCollection Keys { get { lock(_LockSync) { return _dict.Keys; } } }
        public Dictionary<TKey,TValue>.ValueCollection Values { get { lock(_LockSync) { return _dict.Values; } } }

        /// <summary>
        /// Get throws KeyNotFoundException for a missing key; set adds the key or overwrites its
        /// value.
        /// </summary>
        public TValue this[TKey key] {
            get { lock (_LockSync) { return _dict[key]; } }
            set { lock (_LockSync) { _dict[key] = value; } }
        }

        /// <summary>
        /// Walks the entries through LINQ on each call, so the cost grows with Count. The index
        /// follows enumeration order, not key order.
        /// </summary>
        public KeyValuePair<TKey, TValue> ElementAt(int index) {
            lock (_LockSync) {
                return _dict.ElementAt(index);
            }
        }
        #endregion

        #region Public Methods
        public void Clear() {
            lock (_LockSync) {
                _dict.Clear();
            }
        }

        /// <summary>
        /// Throws ArgumentException when the key is already present, whereas AddIfNotExist keeps
        /// the existing value.
        /// </summary>
        public void Add(TKey key, TValue value) {
            lock (_LockSync) {
                _dict.Add(key, value);
            }
        }

        /// <summary>
        /// Hozzáadja az elame, ha Nincs benne.
        /// </summary>
        public void AddIfNotExist(TKey key, TValue value) {
            lock (_LockSync) {
                if (!_dict.ContainsKey(key))
                    _dict.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key) {
            lock (_LockSync) {
                return _dict.ContainsKey(key);
            }
        }

        public bool ContainsValue(TValue value) {
            lock (_LockSync) {
                return _dict.ContainsValue(value);
            }
        }

        /// <summary>
        /// The lock ends once the enumerator is returned; see Keys for how to enumerate without
        /// interference.
        /// </summary>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() {
            lock (_LockSync) {
                return _dict.GetEnumerator();
            }
        }

        public virtual void OnDeserialization(object sender) {
            lock (_LockSync) {
                _dict.OnDeserialization(sender);
            }
        }

        public bool Remove(TKey key) {
            lock (_LockSync) {
                return _dict.Remove(key);
            }
        }

        /// <summary>
        /// The check, the read and the removal share one lock, so two threads cannot both take the
        /// same entry. When false is returned, v is default(TValue).
        /// </summary>
        public bool RemoveIfExist(TKey key, out TValue v) {
            lock (_LockSync) {
                v = default(TValue);
                if (_dict.ContainsKey(key)) {
                    v = _dict[key];
                    _dict.Remove(key);
                    return true;
                }
                return false;
            }
        }

        public bool TryGetValue(TKey key, out TValue value) {
            lock (_LockSync) {
                return _dict.TryGetValue(key, out value);
            }
        }
        #endregion
        
    }
}
