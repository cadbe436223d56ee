/*
 * Provides a Queue<T> guarded by a lock, which can act as a ring that drops or refuses items once
 * it grows past a size limit. Each queue operation locks the inner queue's SyncRoot. Enqueue calls
 * Dequeue while already holding that lock, which works because Monitor locks are reentrant.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalsaTix.Collections
{
    /// <summary>
    /// Thrown by Enqueue in ring mode when isThrowException is set and the queue is over its limit.
    /// </summary>
    public class SynchronizedQueueException : Exception {
        public SynchronizedQueueException() : base() { }

        public SynchronizedQueueException(string message) : base(message) { }
    }

    public class SynchronizedQueue<T> : ICollection
    {
        private const int MAX_COUNT = 1000;

        private Queue<T> _Queue;
        private bool _isRing;
        private uint _maxCount;
        private bool _isThrowException;
        private object _LockSync;

        /// <summary>
        /// maxCount and isThrowException take effect only when isRing is true; otherwise the queue
        /// has no size limit.
        /// </summary>
        public SynchronizedQueue(bool isRing = false, uint maxCount = MAX_COUNT, bool isThrowException = false) {
            _Queue = new Queue<T>();
            _LockSync = ((ICollection)_Queue).SyncRoot;
            _isRing = isRing;
            _maxCount = maxCount;
            _isThrowException = isThrowException;
        }

        public SynchronizedQueue(Queue<T> queue, bool isRing = false, uint maxCount = MAX_COUNT, bool isThrowException = false) {
            _Queue = queue;
            _LockSync = ((ICollection)_Queue).SyncRoot;
            _isRing = isRing;
            _maxCount = maxCount;
            _isThrowException = isThrowException;
        }

        #region Public Members
        public void Enqueue(T item) {
            lock (_LockSync) {
                // The limit check runs before the add and uses >, so the queue holds up to
                // maxCount + 1 items. With maxCount 3 it grows to 4, and each later Enqueue drops
                // the oldest item to stay at 4, or throws if isThrowException is set.
                if (_isRing) {
                    //Rreshóport
                    if (_Queue.Count > _maxCount) {
                        if (_isThrowException)
                            throw new SynchronizedQueueException(string.Format("Megtelt a queue! Méret: {0}", _Queue.Count));
                        //Eldobjuk a releváns elemet
                        Dequeue();
                    }
                }
                _Queue.Enqueue(item);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty queue, as Peek does.
        /// </summary>
        public T Dequeue() {
            lock (_LockSync) {
                return _Queue.Dequeue();
            }
        }

        public T Peek() {
            lock (_LockSync) {
                return _Queue.Peek();
            }
        }
        #endregion

        #region ICollection Methods

        public void CopyTo(Array array, int index) {
            lock (_LockSync) {
                        ((ICollection)_Queue).CopyTo(array, index);
            }
        }

        public int Count {
            get {
                lock (_LockSync) {
                    return _Queue.Count;
                }
            }
        }

        public bool IsSynchronized {
            get { return true; }
        }

        public object SyncRoot {
            get { return _LockSync; }
        }
        #endregion


        #region IEnumerable Methods
        /// <summary>
        /// Only creating the enumerator is locked, so enumerating while another thread enqueues or
        /// dequeues can throw InvalidOperationException unless the loop holds lock(SyncRoot).
        /// </summary>
        public IEnumerator GetEnumerator() {
            lock (_LockSync) {
                return ((IEnumerable)_Queue).GetEnumerator();
            }
        }
        #endregion

        #region Custom Methods
        public void Clear() {
            lock (_LockSync) {
                _Queue.Clear();
            }
        }

        public bool Contains(T item) {
            lock (_LockSync) {
                return _Queue.Contains(item);
            }
        }
        #endregion
    }
}
