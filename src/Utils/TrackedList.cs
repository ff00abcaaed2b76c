using System;
using System.Collections.Generic;

namespace FFT.Utils
{
    /// <summary>
    /// A list of items, each paired with a flag, kept in the items' order. GetList hands out the
    /// list itself, so it shows every SetIndex made before or after the call.
    /// </summary>
    public class TrackedList<T1, T2>
    {
        private List<Tuple<T1, T2>> _items;

        /// <summary>
        /// Every item starts flagged with initial.
        /// </summary>
        public TrackedList(T1 initial, List<T2> items)
        {
            _items = new List<Tuple<T1, T2>>();
            foreach (T2 item in items)
            {
                _items.Add(new Tuple<T1, T2>(initial, item));
            }
        }

        /// <summary>
        /// Sets the flag of the item at index; the item stays in its place.
        /// </summary>
        public void SetIndex(int index, T1 flag)
        {
            _items[index] = new Tuple<T1, T2>(flag, _items[index].Item2);
        }

        public List<Tuple<T1, T2>> GetList()
        {
            return _items;
        }

        public Tuple<T1, T2> this[int index]
        {
            get { return _items[index]; }
        }

        public int Count()
        {
            return _items.Count;
        }
    }
}
