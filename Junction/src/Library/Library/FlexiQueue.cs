using System.Collections.Generic;

namespace Junction.Library.Library {
    /// <summary>
    /// A List-backed queue that also allows inserting at the front.
    /// </summary>
    public class FlexiQueue<T> {
        private List<T> _Items = new List<T>();


        public virtual void Enqueue(T f) {
            _Items.Add(f);
        }
        public virtual void EnqueueAtTop(T f) {
            // Insert at 0 shifts every item, which costs O(n).
            _Items.Insert(0, f);
        }
        /// <summary>
        /// Removes first entity in the queue
        /// </summary>
        public void Dequeue() {
            // Throws ArgumentOutOfRangeException on an empty queue, and shifts every remaining
            // item.
            _Items.RemoveAt(0);
        }
        /// <summary>
        /// Peeps in queue but does not remove
        /// </summary>
        public T Peek() {
            // Throws ArgumentOutOfRangeException on an empty queue.
            return _Items[0];
        }
        public virtual void Clear() {
            _Items.Clear();
        }
        public int Count { get { return _Items.Count; } }
    }
}
