using System.Collections.ObjectModel;

namespace Dalmeren.Base.Collections
{
    /// <summary>
    /// Sliding Window implementation of ObservableCollection. Always be able to become snapshot of collection.
    /// Append or Insert items to the collection will auto remove expired items.
    /// 
    /// </summary>
    public class SlidingWindowObservableCollection<T>: ObservableCollection<T>
    {
        private readonly int windowsSize;

        private SlidingWindowObservableCollection()
        {
            
        }

        public SlidingWindowObservableCollection(int windowsSize)
        {
            this.windowsSize = windowsSize;
        }
        
        public void Append(T item)
        {
            // remove old data
            var toRemove = Count - windowsSize + 1;
            for (var i = 0; i < toRemove; i++)
            {
                RemoveAt(0);
            }
            
            Add(item);
        }
    }
}
