/*
 * A bounded LIFO stack backed by a linked list, where the front node is the top. When a push
 * arrives at capacity, it first drops the bottom (oldest) item, so Count never exceeds
 * maxCapacity. Pop and Peek throw on an empty stack, and enumeration runs from top to bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Client.DataStructure
{
    public class AutoTrimStack<T> : IEnumerable<T>
    {
        /// <summary>
        /// This must be at least 1. With zero or less, the first Push calls RemoveLast on an empty
        /// list.
        /// </summary>
        private readonly int maxCapacity;
        private readonly LinkedList<T> internalList = new LinkedList<T>();

        public AutoTrimStack(int maxCapacity)
        {
            this.maxCapacity = maxCapacity;
        }

        public int Count
        {
            get { return internalList.Count; }
        }

        public T this[int i]
        {
            // ElementAt walks from the top, so index 0 is the newest item and the cost grows with
            // i.
            get { return internalList.ElementAt(i); }
        }

        public void Clear() => internalList.Clear();

        public void Push(T item)
        {
            // With capacity 3 holding [C,B,A] (top first), pushing D removes A and leaves [D,C,B].
            if (internalList.Count >= maxCapacity)
            {
                internalList.RemoveLast();
            }

            internalList.AddFirst(item);
        }

        public T Pop()
        {

            if (internalList.Count==0)
            {
                throw new InvalidOperationException("Stack is empty");
            }

            T lastItem = internalList.First.Value;
            internalList.RemoveFirst();

            return lastItem;
        }

        public void AddAll(IEnumerable<T> items)
        {
            // The items are pushed in reverse so the first input item ends on top. With capacity
            // 2, [1,2,3] pushes 3, 2, 1 and leaves [1,2]. Earlier contents are pushed out the same
            // way.
            foreach (var item in items.Reverse())
            {
                Push(item);
            }
        }

        public T Peek()
        {
            if (internalList.Count == 0)
            {
                throw new InvalidOperationException("Stack is empty");
            }
            return internalList.First.Value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
