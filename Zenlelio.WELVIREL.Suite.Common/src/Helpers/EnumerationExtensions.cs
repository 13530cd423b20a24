namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal static class EnumerationExtensions
    {
        /// <summary>
        /// These helpers return null for a null source instead of throwing. The copies compare by
        /// content, the lists in order and the dictionaries in any order.
        /// </summary>
        public static EquatableObservableCollection<T>? ToEquatableObservableCollection<T>(this IEnumerable<T> src)
            where T : IEquatable<T> => src is not null ? new(src) : null;

        public static EquatableList<T>? ToEquatableList<T>(this IEnumerable<T> src)
            where T : IEquatable<T> => src is not null ? new(src) : null;

        public static EquatableReadOnlyList<T>? ToEquatableReadOnlyList<T>(this IEnumerable<T> src)
            where T : IEquatable<T> => src is not null ? new(src) : null;

        public static EquatableDictionary<TKey, TValue>? ToEquatableDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> src)
            where TKey : IEquatable<TKey>
            where TValue : IEquatable<TValue> => src is not null ? new(src) : null;

        public static EquatableReadOnlyDictionary<TKey, TValue>? ToEquatableReadOnlyDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> src)
            where TKey : IEquatable<TKey>
            where TValue : IEquatable<TValue> => src is not null ? new(src) : null;
    }
}
