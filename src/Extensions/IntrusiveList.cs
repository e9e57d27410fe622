/*
 * Keeps a doubly linked list whose links live in the items themselves: each item stores its next
 * and prev neighbours and a root that points to the list holding it. Every insert first calls the
 * item's Detach, which unlinks it from whatever list root names, so moving an item needs no
 * separate remove. Remove, Clear, RemoveFrom and CutFirst null the root of the items they drop,
 * which is how Detach later knows there is nothing to unlink.
 */
using System.Collections;
using System.Collections.Generic;

namespace MW2.Extensions
{
	public class IntrusiveList<T> : ValuesBase, IEnumerable<T>, IEnumerable
		where T : IntrusiveList<T>.IItem
	{
		/// <summary>
		/// Head of the chain, null when the list is empty; it and last are the only state the list
		/// holds.
		/// </summary>
		public T first;

		public T last;

		public void AddFirst(T item)
		{
			item.Detach();
			item.prev = default(T);
			if (first != null)
			{
				item.next = first;
				first.prev = item;
				first = item;
			}
			else
			{
				item.next = default(T);
				first = item;
				last = item;
			}
			item.root = this;
		}

		public void AddLast(T item)
		{
			item.Detach();
			item.next = default(T);
			if (last != null)
			{
				item.prev = last;
				last.next = item;
				last = item;
			}
			else
			{
				item.prev = default(T);
				first = item;
				last = item;
			}
			item.root = this;
		}

		/// <summary>
		/// Inserts item just before where. A null where means before nothing, so the item is
		/// appended at the end. last never changes here because where stays after the item.
		/// </summary>
		public void AddBefore(T item, T where)
		{
			item.Detach();
			if (where == null)
			{
				AddLast(item);
				return;
			}
			item.prev = where.prev;
			item.next = where;
			where.prev = item;
			if (item.prev != null)
			{
				T prev = item.prev;
				prev.next = item;
			}
			else
			{
				first = item;
			}
			item.root = this;
		}

		/// <summary>
		/// Mirror of AddBefore: a null where puts the item at the front, and first never changes
		/// because where stays ahead of it.
		/// </summary>
		public void AddAfter(T item, T where)
		{
			item.Detach();
			if (where == null)
			{
				AddFirst(item);
				return;
			}
			item.next = where.next;
			item.prev = where;
			where.next = item;
			if (item.next != null)
			{
				T next = item.next;
				next.prev = item;
			}
			else
			{
				last = item;
			}
			item.root = this;
		}

		/// <summary>
		/// Treats the list as empty when either end is null.
		/// </summary>
		public bool IsEmpty => first == null || last == null;

		public T RemoveFirst()
		{
			T result = first;
			if (result != null)
			{
				Remove(result);
			}
			return result;
		}

		public T RemoveLast()
		{
			T result = last;
			if (result != null)
			{
				Remove(result);
			}
			return result;
		}

		/// <summary>
		/// Joins item's neighbours directly. A missing neighbour means the item sat at that end, so
		/// last or first moves to the other neighbour. Example: removing C from A-B-C leaves next
		/// null, so last becomes B. It takes IItem so that Item.Detach can pass itself.
		/// </summary>
		public void Remove(IItem item)
		{
			T next = item.next;
			T prev = item.prev;
			item.next = default(T);
			item.prev = default(T);
			if (next != null)
			{
				next.prev = prev;
			}
			else
			{
				last = prev;
			}
			if (prev != null)
			{
				prev.next = next;
			}
			else
			{
				first = next;
			}
			item.root = null;
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (T next = first; next != null; next = next.next)
			{
				yield return next;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Clears root on each node so their later Detach calls do nothing; the nodes' own next and
		/// prev links are left as they were.
		/// </summary>
		public void Clear()
		{
			for (T val = first; val != null; val = val.next)
			{
				val.root = null;
			}
			last = (first = default(T));
		}

		/// <summary>
		/// Truncates the list so item becomes last: the nodes after it are cut off, the first of
		/// them loses its prev link, and all of them lose root. Nothing happens on an empty list.
		/// </summary>
		public void RemoveFrom(T item)
		{
			if (first == null)
			{
				return;
			}
			last = item;
			if (last.next != null)
			{
				T val = last.next;
				val.prev = default(T);
				for (T dropped = val; dropped != null; dropped = dropped.next)
				{
					dropped.root = null;
				}
			}
			last.next = default(T);
		}

		/// <summary>
		/// Splits up to count nodes off the front as a separate chain starting at firstNode, whose
		/// tail has next null, and returns how many were taken. Example: with A-B and count 5, res
		/// becomes null while num is 2, so the list is cleared and 2 is returned. With A-B-C and
		/// count 2, res is B, first becomes C, and 2 is returned.
		/// </summary>
		public int CutFirst(int count, out T firstNode)
		{
			firstNode = default(T);
			if (count <= 0 || IsEmpty)
			{
				return 0;
			}
			firstNode = first;
			T res = firstNode;
			int num = 1;
			for (; num < count; num++)
			{
				res = res.next;
				if (res == null)
				{
					break;
				}
			}
			if (res == null)
			{
				Clear();
			}
			else
			{
				first = res.next;
				res.next = default(T);
			}
			// Repairs the new head's prev link, or nulls last when nothing remains.
			if (first != null)
			{
				first.prev = default(T);
			}
			else
			{
				last = default(T);
			}
			// Cut nodes lose root, so they count as belonging to no list.
			if (firstNode != null)
			{
				for (T val = firstNode; val != null; val = val.next)
				{
					val.root = null;
				}
			}
			return num;
		}

		/// <summary>
		/// Ready-made base for list items that stores the three links as plain properties.
		/// </summary>
		public class Item : ValuesBase, IItem
		{
			public T next { get; set; }

			public T prev { get; set; }

			public IntrusiveList<T> root { get; set; }

			/// <summary>
			/// Does nothing for an item with no root; otherwise asks its owning list to unlink it.
			/// </summary>
			public void Detach()
			{
				if (root == null)
				{
					return;
				}
				root.Remove(this);
			}
		}

		public interface IItem
		{
			T next { get; set; }

			T prev { get; set; }

			IntrusiveList<T> root { get; set; }

			void Detach();
		}
	}
}
