/*
 * Thread-safe FIFO queue. Dequeue waits on the inner queue's monitor until Enqueue adds an item
 * and pulses one waiter. Enumerating it dequeues items endlessly and blocks while the queue is
 * empty.
 */
using System.Collections.Generic;
using System.Threading;

namespace MW2.Extensions {
	public class BlockingQueue<T> : IEnumerable<T> {
		Queue<T> _queue = new Queue<T>();

		public int Count {
			get {
				return this._queue.Count;
			}
		}

		public T Dequeue() {
			lock (this._queue) {
				// Rechecks the count after waking, since another reader may have taken the item
				// first.
				while (this._queue.Count == 0) {
					Monitor.Wait(this._queue);
				}
				return this._queue.Dequeue();
			}
		}

		public void Enqueue(T data) {
			lock (this._queue) {
				this._queue.Enqueue(data);
				Monitor.Pulse(this._queue);
			}
		}

		public void Clear() {
			lock (this._queue) {
				this._queue.Clear();
			}
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			while (true) {
				yield return this.Dequeue();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return ((IEnumerable<T>)this).GetEnumerator();
		}
	}
}
