/*
 * Collections that compare by content, not by reference. The list types compare items in order
 * with SequenceEqual, while the dictionary types compare their key-value pairs as sets, regardless
 * of order. Each type routes its typed Equals overloads, Equals(object), and its == and !=
 * operators into one private Equals over a plain sequence. So an instance can equal any sequence
 * with the same content, not only one of its own type. Hash codes are either the constant 0 or
 * Count, and both stay equal for equal content.
 */
using System.Collections.ObjectModel;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal sealed class EquatableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IEquatableDictionary<TKey, TValue>
        where TKey : IEquatable<TKey>
        where TValue : IEquatable<TValue>
    {
        /// <summary>
        /// Shared pair comparer used to build a hash set of this dictionary's pairs for the
        /// order-free comparison.
        /// </summary>
        private static readonly IEqualityComparer<KeyValuePair<TKey, TValue>> _Comparer = new EquatableDictionaryEqualityComparer<TKey, TValue>();

        public EquatableDictionary()
        {
        }

        /// <summary>
        /// Copies the pairs through ToDictionary, which throws ArgumentException if the source
        /// repeats a key.
        /// </summary>
        public EquatableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> dictionary) : base((IDictionary<TKey, TValue>)dictionary.ToDictionary(pair => pair.Key, pair => pair.Value))
        {
        }

        /// <summary>
        /// Casting to a pair sequence lets this dictionary equal any sequence with the same pairs,
        /// such as a list of pairs. Objects of other types cast to null and so compare as false.
        /// </summary>
        public override bool Equals(object? obj) => Equals(obj as IEnumerable<KeyValuePair<TKey, TValue>>);

        public bool Equals(IEquatableDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        public bool Equals(IEquatableReadOnlyDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        public bool Equals(EquatableDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        /// <summary>
        /// A constant hash stays consistent while the contents change, because equal contents
        /// always hash alike; every instance falls into the same hash bucket.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// The static object.Equals returns true when both sides are null and false when only one
        /// is, and otherwise calls the overridden Equals.
        /// </summary>
        public static bool operator ==(EquatableDictionary<TKey, TValue>? left, EquatableDictionary<TKey, TValue>? right) => Equals(left, right);
        public static bool operator !=(EquatableDictionary<TKey, TValue>? left, EquatableDictionary<TKey, TValue>? right) => !Equals(left, right);

        private bool Equals(IEnumerable<KeyValuePair<TKey, TValue>>? other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares the pairs in any order; the count check keeps a sequence that repeats a
            // pair from counting as equal.
            return Count == other.Count() && this.ToHashSet(_Comparer).SetEquals(other);
        }
    }

    internal sealed class EquatableDictionaryEqualityComparer<TKey, TValue> : IEqualityComparer<KeyValuePair<TKey, TValue>>
        where TKey : IEquatable<TKey>
        where TValue : IEquatable<TValue>
    {
        /// <summary>
        /// The static object.Equals compares the boxed key and value, so two null values count as
        /// equal.
        /// </summary>
        public bool Equals(KeyValuePair<TKey, TValue> x, KeyValuePair<TKey, TValue> y) => Equals(x.Key, y.Key) && Equals(x.Value, y.Value);
        public int GetHashCode(KeyValuePair<TKey, TValue> obj) => HashCode.Combine(obj.Key, obj.Value);
    }

    internal sealed class EquatableList<T>() : List<T>, IEquatableList<T>
        where T : IEquatable<T>
    {
        /// <summary>
        /// Items are appended in enumeration order, which is the order SequenceEqual later
        /// compares.
        /// </summary>
        public EquatableList(IEnumerable<T> collection) : this()
        {
            AddRange(collection);
        }

        public override bool Equals(object? obj) => Equals(obj as IEnumerable<T>);

        public bool Equals(IEquatableList<T>? other) => Equals((IEnumerable<T>?)other);
        public bool Equals(IEquatableReadOnlyList<T>? other) => Equals((IEnumerable<T>?)other);
        public bool Equals(EquatableList<T>? other) => Equals((IEnumerable<T>?)other);
        public override int GetHashCode() => 0;

        public static bool operator ==(EquatableList<T>? left, EquatableList<T>? right) => Equals(left, right);
        public static bool operator !=(EquatableList<T>? left, EquatableList<T>? right) => !Equals(left, right);

        private bool Equals(IEnumerable<T>? other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Equal means the same items in the same order, so [1, 2] does not equal [2, 1].
            return this.SequenceEqual(other);
        }
    }

    internal sealed class EquatableObservableCollection<T> : ThreadSafeObservableCollection<T>, IEquatableObservableCollection<T>
        where T : IEquatable<T>
    {
        public EquatableObservableCollection() : base((SynchronizationContext?)null!)
        {
        }

        public EquatableObservableCollection(IEnumerable<T> collection) : base(collection, null!)
        {
        }

        public override bool Equals(object? obj) => Equals(obj as IEnumerable<T>);

        public bool Equals(IEquatableObservableCollection<T>? other) => Equals((IEnumerable<T>?)other);
        public bool Equals(EquatableObservableCollection<T>? other) => Equals((IEnumerable<T>?)other);
        public override int GetHashCode() => 0;

        public static bool operator ==(EquatableObservableCollection<T>? left, EquatableObservableCollection<T>? right) => Equals(left, right);
        public static bool operator !=(EquatableObservableCollection<T>? left, EquatableObservableCollection<T>? right) => !Equals(left, right);

        private bool Equals(IEnumerable<T>? other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return this.SequenceEqual(other);
        }
    }

    internal sealed class EquatableReadOnlyDictionary<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>, IEquatableDictionary<TKey, TValue>
        where TKey : IEquatable<TKey>
        where TValue : IEquatable<TValue>
    {
        private static readonly IEqualityComparer<KeyValuePair<TKey, TValue>> _Comparer = new EquatableDictionaryEqualityComparer<TKey, TValue>();

        /// <summary>
        /// One shared empty instance; it cannot change, because the dictionary it wraps is created
        /// inside the constructor and never exposed.
        /// </summary>
        public static IEquatableReadOnlyDictionary<TKey, TValue> Empty { get; } = new EquatableReadOnlyDictionary<TKey, TValue>();

        public EquatableReadOnlyDictionary() : base(new Dictionary<TKey, TValue>())
        {
        }

        /// <summary>
        /// Wraps the copy made by ToDictionary, so later changes to the source do not show here;
        /// duplicate keys throw.
        /// </summary>
        public EquatableReadOnlyDictionary(IEnumerable<KeyValuePair<TKey, TValue>> dictionary) : base(dictionary.ToDictionary(pair => pair.Key, pair => pair.Value))
        {
        }

        public override bool Equals(object? obj) => Equals(obj as IEnumerable<KeyValuePair<TKey, TValue>>);

        public bool Equals(IEquatableDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        public bool Equals(IEquatableReadOnlyDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        public bool Equals(EquatableReadOnlyDictionary<TKey, TValue>? other) => Equals((IEnumerable<KeyValuePair<TKey, TValue>>?)other);
        /// <summary>
        /// Count is fixed after construction, and equal contents have equal counts, so it works as
        /// a hash.
        /// </summary>
        public override int GetHashCode() => Count;

        public static bool operator ==(EquatableReadOnlyDictionary<TKey, TValue>? left, EquatableReadOnlyDictionary<TKey, TValue>? right) => Equals(left, right);
        public static bool operator !=(EquatableReadOnlyDictionary<TKey, TValue>? left, EquatableReadOnlyDictionary<TKey, TValue>? right) => !Equals(left, right);

        private bool Equals(IEnumerable<KeyValuePair<TKey, TValue>>? other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // For example, {a: 1, b: 2} equals the pairs (b, 2), (a, 1) but not (a, 1), (b, 3).
            return Count == other.Count() && this.ToHashSet(_Comparer).SetEquals(other);
        }
    }

    /// <summary>
    /// Wraps a copy of the given items; the parameterless form wraps an empty array.
    /// </summary>
    internal class EquatableReadOnlyList<T> : ReadOnlyCollection<T>, IEquatableList<T>
        where T : IEquatable<T>
    {
        public EquatableReadOnlyList() : base([])
        {
        }

        public EquatableReadOnlyList(IEnumerable<T> collection) : base([.. collection])
        {
        }

        /// <summary>
        /// Shared instance over an empty array that can never change.
        /// </summary>
        public static IEquatableReadOnlyList<T> Empty { get; } = new EquatableReadOnlyList<T>();

        public override bool Equals(object? obj) => Equals(obj as IEnumerable<T>);

        public bool Equals(IEquatableList<T>? other) => Equals((IEnumerable<T>?)other);
        public bool Equals(IEquatableReadOnlyList<T>? other) => Equals((IEnumerable<T>?)other);
        public bool Equals(EquatableReadOnlyList<T>? other) => Equals((IEnumerable<T>?)other);
        /// <summary>
        /// Items are fixed after construction, so Count stays the same for an instance and matches
        /// for equal contents.
        /// </summary>
        public override int GetHashCode() => Count;

        public static bool operator ==(EquatableReadOnlyList<T>? left, EquatableReadOnlyList<T>? right) => Equals(left, right);
        public static bool operator !=(EquatableReadOnlyList<T>? left, EquatableReadOnlyList<T>? right) => !Equals(left, right);

        private bool Equals(IEnumerable<T>? other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return this.SequenceEqual(other);
        }
    }
}
