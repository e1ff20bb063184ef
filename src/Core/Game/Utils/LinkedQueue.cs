/*
 * First-in, first-out queue over a linked list that also allows removing an element from anywhere
 * in the queue.
 */
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Utils
{
    public class LinkedQueue<T>
    {
        public void Enqueue(T t)
        {
            list.AddLast(t);
        }
        /// <summary>
        /// Dequeue and Peek read list.First, which is null on an empty queue, so check Count first.
        /// </summary>
        public T Dequeue()
        {
            T temp = list.First.Value;
            list.RemoveFirst();
            return temp;
        }

        public T Peek() => list.First.Value;

        /// <summary>
        /// Removes only the first occurrence, searching linearly; returns false when the item is
        /// absent.
        /// </summary>
        public bool Remove(T t)
        {
            return list.Remove(t);
        }

        public void Clear()
        {
            list.Clear();
        }


        private LinkedList<T> list = new LinkedList<T>();

        public int Count => list.Count;
    }
}
