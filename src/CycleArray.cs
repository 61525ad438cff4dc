/*
 * Keeps the last N items added in a fixed-size ring buffer, overwriting the oldest once it is
 * full. Callers read the items oldest first, by index or with foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Super_Sequencer_Designer
{
    public class CycleArray<T> : IEnumerable<T>
    {
        private T[] ts;
        /// <summary>
        /// index is the next slot to write; count is the number of valid items, which never exceeds
        /// the capacity.
        /// </summary>
        private int count, index;

        /// <summary>
        /// maxSize must be at least 1; with 0 the first Add throws.
        /// </summary>
        public CycleArray(int maxSize)
        {
            ts = new T[maxSize];
        }

        public void Add(T t)
        {
            ts[index] = t;
            index = (index + 1) % ts.Length;
            if (count < ts.Length)
                count++;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Logical index 0 is the oldest item: before the buffer fills, items start at slot 0; once
        /// full, they start at the next write slot. For example, capacity 3 after adding a, b, c, d
        /// holds [d, b, c] with index 1, so this[0] is b and this[2] is d.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index >= count)
                {
                    throw new IndexOutOfRangeException();
                }
                int s = 0;
                if (count == ts.Length)
                {
                    s = this.index;
                }
                return ts[(s + index) % ts.Length];
            }
        }

        public int Size
        {
            get { return ts.Length; }
        }

        public int Count
        {
            get { return count; }
        }

        private class Enumerator : IEnumerator<T>
        {
            private CycleArray<T> cycleArray;
            private int index;
            private T current;

            public Enumerator(CycleArray<T> cycleArray)
            {
                this.cycleArray = cycleArray;
            }
            public T Current
            {
                get { return current; }
            }

            public void Dispose()
            {

            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Walks logical indexes 0 to count-1 through the indexer on the live buffer, so an Add
            /// during enumeration changes which items are seen. The modulo has no effect, because
            /// index stays below count.
            /// </summary>
            public bool MoveNext()
            {
                if (index < cycleArray.count)
                {
                    current = cycleArray[index++ % cycleArray.ts.Length];
                    return true;
                }
                return false;
            }

            public void Reset()
            {
                index = 0;
            }

            bool IEnumerator.MoveNext()
            {
                return MoveNext();
            }

            void IEnumerator.Reset()
            {
                Reset();
            }
        }
    }
}
