/*
 * Wraps a List<T> so that each read and write of the IList<T> and ICollection members takes a lock
 * on the inner list's SyncRoot. The SyncRoot property exposes that lock for callers who need
 * several calls to be atomic.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalsaTix.Collections
{
    public class SynchronizedList<T> : IList<T>, ICollection
    {

        private List<T> _List;
        private object _LockSync;

        public SynchronizedList() {
            _List = new List<T>();
            _LockSync = ((ICollection)_List).SyncRoot;
        }

        public SynchronizedList(List<T> items) {
            // The given list itself is wrapped: code that still holds items can change it without
            // taking this lock.
            _List = items;
            _LockSync = ((ICollection)_List).SyncRoot;
        }

        public int IndexOf(T item) {
            lock (_LockSync) {
                return _List.IndexOf(item);
            }
        }

        public void Insert(int index, T item) {
            lock (_LockSync) {
                _List.Insert(index, item);
            }
        }

        public void RemoveAt(int index) {
            lock (_LockSync) {
                _List.RemoveAt(index);
            }
        }

        public void RemoveRange(int index, int count) {
            lock (_LockSync) {
                _List.RemoveRange(index, count);
            }
        }

        public T this[int index] {
            get {
                lock (_LockSync) {
                    return _List[index];
                }
            }
            set {
                lock (_LockSync) {
                    _List[index] = value;
                }
            }
        }

        public void Add(T item) {
            lock (_LockSync) {
                _List.Add(item);
            }
        }

        public void Clear() {
            lock (_LockSync) {
                _List.Clear();
            }
        }

        public bool Contains(T item) {
            lock (_LockSync) {
                return _List.Contains(item);
            }
        }

        /// <summary>
        /// The copy runs inside the lock, so array receives a consistent snapshot. From arrayIndex,
        /// array needs room for Count items.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex) {
            lock (_LockSync) {
                _List.CopyTo(array, arrayIndex);
            }
        }

        public int Count {
            get {
                lock (_LockSync) {
                   return _List.Count;
                }
            }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(T item) {
            lock (_LockSync) {
                return _List.Remove(item);
            }
        }

        /// <summary>
        /// The lock covers only creating the enumerator. A foreach while another thread adds or
        /// removes items can throw InvalidOperationException, so wrap such loops in lock(SyncRoot).
        /// </summary>
        public IEnumerator<T> GetEnumerator() {
            lock (_LockSync) {
                return _List.GetEnumerator();
            }
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            lock (_LockSync) {
                return _List.GetEnumerator();
            }
        }
        #endregion

        #region ICollection Members
        /// <summary>
        /// Non-generic copy for ICollection, so the element type of array must accept T.
        /// </summary>
        public void CopyTo(Array array, int index) {
            lock (_LockSync) {
                ((ICollection)_List).CopyTo(array, index);
            }
        }

        public bool IsSynchronized {
            get { return true; }
        }

        public object SyncRoot {
            get {
                return _LockSync;
            }
        }
        #endregion


    }
}
