/*
 * Recycles list items through a free list. The constructor fills that list with capacity new
 * items. Allocate hands out items from its front and creates new ones once it runs dry, and
 * Deallocate pushes items back onto its front. Enumerating the pool walks the items that are
 * currently free.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MW2.Extensions
{
	public class ObjectPool<T> : ValuesBase, IEnumerable<T>, IEnumerable where T : IntrusiveList<T>.IItem, new()
	{
		private readonly IntrusiveList<T> free;

		public ObjectPool(uint capacity)
		{
			free = new IntrusiveList<T>();
			for (int i = 0; i < capacity; i++)
			{
				T val = Activator.CreateInstance<T>();
				free.AddLast(val);
			}
		}

		public void Clear()
		{
			free.Clear();
		}

		public T Allocate()
		{
			if (free.IsEmpty)
			{
				return Activator.CreateInstance<T>();
			}
			return free.RemoveFirst();
		}

		/// <summary>
		/// Returns the head of a chain of count linked items, or default when count is 0 or less.
		/// CutFirst supplies what the free list holds, and new items are prepended to make up the
		/// shortfall. Example: with 2 items free and count 5, num is 2, so three new nodes go in
		/// front to give a chain of 5.
		/// </summary>
		public T Allocate(int count)
		{
			if (count <= 0)
			{
				return default(T);
			}
			if (count == 1)
			{
				return Allocate();
			}
			int num = free.CutFirst(count, out var firstNode);
			for (int i = num; i < count; i++)
			{
				T val = firstNode;
				firstNode = Activator.CreateInstance<T>();
				firstNode.next = val;
				if (val != null)
				{
					val.prev = firstNode;
				}
			}
			return firstNode;
		}

		public void Deallocate(T item)
		{
			free.AddFirst(item);
		}

		public void Deallocate(IntrusiveList<T> list)
		{
			T val = list.first;
			while (val != null)
			{
				// next is read before Detach because Detach clears the item's links.
				T next = val.next;
				val.Detach();
				Deallocate(val);
				val = next;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return free.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
