namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Read-only list that compares by content, item by item in order.
    /// </summary>
    public interface IEquatableReadOnlyList<T> : IReadOnlyList<T>, IEquatable<IEquatableReadOnlyList<T>>
    {
    }

    /// <summary>
    /// List that compares by content, item by item in order.
    /// </summary>
    public interface IEquatableList<T> : IList<T>, IEquatableReadOnlyList<T>, IEquatable<IEquatableList<T>>
    {
    }

    /// <summary>
    /// Read-only dictionary that compares by content, its key/value pairs in any order.
    /// </summary>
    public interface IEquatableReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>, IEquatable<IEquatableReadOnlyDictionary<TKey, TValue>>
    {
    }

    /// <summary>
    /// Dictionary that compares by content, its key/value pairs in any order.
    /// </summary>
    public interface IEquatableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IEquatableReadOnlyDictionary<TKey, TValue>, IEquatable<IEquatableDictionary<TKey, TValue>>
    {
    }

    /// <summary>
    /// Thread-safe observable collection that compares by content, item by item in order.
    /// </summary>
    public interface IEquatableObservableCollection<T> : IThreadSafeObservableCollection<T>, IEquatable<IEquatableObservableCollection<T>>
    {
    }
}
