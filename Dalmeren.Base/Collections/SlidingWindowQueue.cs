using System.Collections;
using System.Collections.Generic;

namespace Dalmeren.Base.Collections
{
    /// <summary>
    /// Sliding Window implementation of Queue. Always be able to become snapshot of collections.
    /// </summary>
    public class SlidingWindowQueue<T> : IEnumerable<T>
    {
        private readonly Queue<T> queue;
        private readonly int windowSize;

        private SlidingWindowQueue()
        {
        }
        public SlidingWindowQueue(int windowSize)
        {
            this.windowSize = windowSize;
            queue = new Queue<T>(windowSize);
        }

        public void Add(T item)
        {
            // make room to insert new one
            if (queue.Count >= windowSize)
                queue.Dequeue();
            queue.Enqueue(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates oldest to newest; modifying while enumerating throws, as with Queue.
            return queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return queue.GetEnumerator();
        }
    }
}
