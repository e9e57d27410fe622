/*
 * Declares the contracts of a layered collection interface hierarchy: directed enumeration adds a
 * reversible direction, sequenced collections add order-sensitive equality and hashing, indexed
 * ones add position access and removal, and the sorted variants add range queries, mapping and
 * snapshots. Each interface restates its full base list, so an implementer faces one flat set of
 * obligations. The file also defines item event handler delegates, an internal view-overlap
 * classification, a hashing constant and the Speed ranking returned by IIndexed.IndexingSpeed.
 */
using System;
using System.Text;

namespace C5 {

    public interface IDirectedEnumerable<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable {

        IDirectedEnumerable<T> Backwards();
        EnumerationDirection Direction {get;}

    }

    public interface IDirectedCollectionValue<T> : ICollectionValue<T>, IDirectedEnumerable<T>, System.Collections.Generic.IEnumerable<T>, IShowable, System.Collections.IEnumerable, IFormattable {

        /// <summary>
        /// Hides IDirectedEnumerable&lt;T&gt;.Backwards with a narrower return type; C# cannot
        /// overload on return type alone, so an implementer satisfies at least one of the two
        /// declarations through explicit interface implementation.
        /// </summary>
        new IDirectedCollectionValue<T> Backwards();
        bool FindLast(Func<T, bool> predicate, out T item);

    }

    public interface IShowable : IFormattable {

        /// <summary>
        /// rest is passed by reference, so any change the implementer makes to it is seen by the
        /// caller once the call returns.
        /// </summary>
        bool Show(StringBuilder stringbuilder, ref int rest, IFormatProvider formatProvider);

    }

    public interface ISequenced<T> : ICollection<T>, IDirectedCollectionValue<T>, IExtensible<T>, System.Collections.Generic.ICollection<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, IShowable, System.Collections.IEnumerable, IFormattable, IDirectedEnumerable<T> {

        /// <summary>
        /// Keep these two consistent, as with Equals and GetHashCode: collections that
        /// SequencedEquals calls equal must give the same GetSequencedHashCode.
        /// </summary>
        int GetSequencedHashCode();
        bool SequencedEquals(ISequenced<T> otherCollection);

    }

    public interface IIndexed<T> : ISequenced<T>, ICollection<T>, IDirectedCollectionValue<T>, IExtensible<T>, System.Collections.Generic.ICollection<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, IShowable, System.Collections.IEnumerable, IFormattable, IDirectedEnumerable<T> {

        T this[int index] {get;}
        Speed IndexingSpeed {get;}
        /// <summary>
        /// This second indexer takes a start and a count and returns a directed view instead of a
        /// single item, so the two indexers differ by arity.
        /// </summary>
        IDirectedCollectionValue<T> this[int start, int count] {get;}

        int IndexOf(T item);
        int LastIndexOf(T item);
        int FindIndex(Func<T, bool> predicate);
        int FindLastIndex(Func<T, bool> predicate);
        T RemoveAt(int index);
        void RemoveInterval(int start, int count);

    }

    public interface IIndexedSorted<T> : ISorted<T>, IIndexed<T>, ISequenced<T>, ICollection<T>, IDirectedCollectionValue<T>, IExtensible<T>, System.Collections.Generic.ICollection<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, IShowable, System.Collections.IEnumerable, IFormattable, IDirectedEnumerable<T> {

        int CountFrom(T bot);
        int CountFromTo(T bot, T top);
        int CountTo(T top);
        IDirectedCollectionValue<T> RangeFrom(T bot);
        IDirectedCollectionValue<T> RangeFromTo(T bot, T top);
        IDirectedCollectionValue<T> RangeTo(T top);
        IIndexedSorted<T> FindAll(Func<T, bool> predicate);
        /// <summary>
        /// Map needs a comparer for V because the result is again an IIndexedSorted&lt;V&gt;,
        /// ordered by the mapped values rather than the originals.
        /// </summary>
        IIndexedSorted<V> Map<V>(Func<T, V> mapper, System.Collections.Generic.IComparer<V> comparer);

    }

    public interface IPersistentSorted<T> : ISorted<T>, IDisposable, ISequenced<T>, ICollection<T>, IDirectedCollectionValue<T>, IExtensible<T>, System.Collections.Generic.ICollection<T>, ICollectionValue<T>, System.Collections.Generic.IEnumerable<T>, IShowable, System.Collections.IEnumerable, IFormattable, IDirectedEnumerable<T> {

        /// <summary>
        /// Snapshot returns a plain ISorted&lt;T&gt;, not an IPersistentSorted&lt;T&gt;, and this
        /// interface also brings in IDisposable.
        /// </summary>
        ISorted<T> Snapshot();

    }

    /// <summary>
    /// All four handlers share the (sender, eventArgs) shape; the inserted and removed-at handlers
    /// use ItemAtEventArgs, while the added and removed handlers use ItemCountEventArgs.
    /// </summary>
    public delegate void ItemInsertedHandler<T>(object sender, ItemAtEventArgs<T> eventArgs);
    public delegate void ItemRemovedAtHandler<T>(object sender, ItemAtEventArgs<T> eventArgs);
    public delegate void ItemsAddedHandler<T>(object sender, ItemCountEventArgs<T> eventArgs);
    public delegate void ItemsRemovedHandler<T>(object sender, ItemCountEventArgs<T> eventArgs);

    internal enum MutualViewPosition {

        Contains = 0,
        ContainedIn = 1,
        NonOverlapping = 2,
        Overlapping = 3

    }

    internal struct RecConst {

        /// <summary>
        /// A const is inlined at every use, so changing this value changes every hash computed with
        /// it.
        /// </summary>
        public const int HASHFACTOR = 387281;

    }

    /// <summary>
    /// Backed by short; values rise from PotentiallyInfinite (1) to Constant (4), so comparing
    /// numerically ranks speeds, e.g. Log (3) &gt; Linear (2).
    /// </summary>
    public enum Speed : short {

        PotentiallyInfinite = 1,
        Linear = 2,
        Log = 3,
        Constant = 4

    }

}
