using System.Collections.Generic;

namespace TalsaTix.Classes
{
    /// <summary>
    /// Fix méretű verem; betelt állapotban a legrégebbi elem törlődik.
    /// </summary>
    public class FixSizeStack<T>
    {
        private readonly List<T> _items;

        /// <summary>
        /// Konstruktor fix méretű verem létehozására.
        /// </summary>
        /// <param name="capacity">a verem mérete.</param>
        public FixSizeStack(int capacity)
        {
            // Capacity must be at least 1: a negative value makes the List constructor throw, and
            // zero makes the first Push call RemoveAt(0) on an empty list.
            Capacity = capacity;
            _items = new List<T>(Capacity);
        }

        /// <summary>
        /// Getter a verem méretéhez.
        /// </summary>
        public int Capacity { get; private set; }

        public int Count { get { return _items.Count; } }

        /// <summary>
        /// Elem betolása a verembe.
        /// </summary>
        /// <param name="item">a verembe rakandó elem.</param>
        public void Push(T item)
        {
            // The oldest item is at index 0. With capacity 3, pushing A, B, C, D leaves B, C, D.
            if (Count == Capacity)
                _items.RemoveAt(0);

            _items.Add(item);
        }

        /// <summary>
        /// Elem kivétele a veremből.
        /// </summary>
        /// <returns>a kivett elem típusos tartalommal, vagy default érték, ha nincs elem.</returns>
        public T Pop()
        {
            // An empty stack returns default(T), which looks the same as a stored default value,
            // so check Count first.
            T item = default(T);

            if (Count > 0)
            {
                item = _items[Count - 1];
                _items.RemoveAt(Count - 1);
            }

            return (item);
        }

        /// <summary>
        /// Verem kiürítése.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }
    }
}
