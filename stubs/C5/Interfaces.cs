// Stand-in for C5: the base interfaces and event types that src/C5/Interfaces.cs builds on (nothing implements them).
using System;

namespace C5 {

    public enum EnumerationDirection { }

    public interface ICollectionValue<T> { }

    public interface IExtensible<T> { }

    public interface ICollection<T> : IExtensible<T> { }

    public interface ISorted<T> { }

    public class ItemAtEventArgs<T> : EventArgs { }

    public class ItemCountEventArgs<T> : EventArgs { }

}
