/*
 * Fixed-capacity ring buffer where each Add past capacity overwrites the oldest element.
 * Enumeration and GetInterval go from oldest to newest, with positions counted from the oldest
 * element. For example, with capacity 3, adding a, b, c, d leaves data [d, b, c] with index 1 and
 * the wrap flag set. Enumeration therefore starts at slot 1 and yields b, c, d.
 */
namespace FendaDex.DataStructures
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class CircularBuffer<T> : IEnumerable<T>
    {

        /// <summary>
        /// Set once the write index first wraps, meaning every slot holds an element. It never
        /// resets.
        /// </summary>
        private bool loop;
        /// <summary>
        /// The next slot to write. Once wrapped, this slot also holds the oldest element.
        /// </summary>
        private int index;
        private readonly T[] data;
        private readonly int capacity;

        public CircularBuffer(int capacity)
        {
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }

            this.capacity = capacity;
            this.data = new T[capacity];
        }

        public int Count
        {
            get
            {
                return !this.loop ? this.index : this.capacity;
            }
        }

        private int FirstElementIndex
        {
            get
            {
                return !this.loop ? 0 : this.index;
            }
        }

        public void Add(T element)
        {
            this.data[this.index] = element;
            this.index++;

            if (this.index >= this.capacity)
            {
                this.loop = true;
                this.index = 0;
            }
        }

        /// <summary>
        /// Returns positions start up to but not including end. The checks live here rather than in
        /// the iterator so that bad arguments throw at the call, not on first enumeration.
        /// </summary>
        public IEnumerable<T> GetInterval(int start, int end)
        {
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start");
            }

            if (end > this.Count)
            {
                throw new ArgumentOutOfRangeException("end");
            }

            if (start > end)
            {
                throw new ArgumentException("end must have greater index than start");
            }

            return this.GetIntervalLazy(start, end);
        }

        public bool IsEmpty()
        {
            return this.Count == 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Count and the start slot are read live on each step, so an Add during enumeration
            // changes what is yielded.
            for (int i = 0; i < this.Count; i++)
            {
                int realIndex = (i + this.FirstElementIndex) % this.capacity;

                yield return this.data[realIndex];
            }
        }

        private IEnumerable<T> GetIntervalLazy(int start, int end)
        {
            for (int i = start; i < end; i += 1)
            {
                int realIndex = (i + this.FirstElementIndex) % this.capacity;

                yield return this.data[realIndex];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
