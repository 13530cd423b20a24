/*
 * Memoizes the comparisons made by the base factory's comparers, keyed by the reference identity
 * of each compared pair. CreateDataComparer routes by the generic type definition of the data's
 * runtime type, or of TData when data is null, to one of three lazily built caching comparers: one
 * for ListData<>, one for DictionaryData<>, and a default one. ResetCache routes in the same way
 * to drop the entries for one object, and ResetWholeCache empties all three caches. Because keys
 * are references, an object that changes keeps yielding its earlier diffs until its entries are
 * reset.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal class CachedDataComparerFactory : DataComparerFactory, ICachedDataComparerFactory
    {
        /// <summary>
        /// One cached result: the exact pair passed to Compare and the diffs the wrapped comparer
        /// returned for it.
        /// </summary>
        private record CacheItem(IData Primary, IData Secondary, IReadOnlyList<IDataDifferenceChainList> Diffs);

        private class CachedDataComparer : IDataComparer
        {
            private readonly IDataComparer _DataComparer;
            /// <summary>
            /// Scanned linearly on each lookup and guarded by _CacheSyncObject.
            /// </summary>
            private readonly List<CacheItem> _Cache = new();
            private readonly object _CacheSyncObject = new();

            public CachedDataComparer(IDataComparer dataComparer)
            {
                _DataComparer = dataComparer ?? throw new System.ArgumentNullException(nameof(dataComparer));
            }

            public IReadOnlyList<IDataDifferenceChainList> Compare<T>(T primary, T secondary)
                where T : class, IData
            {
                lock (_CacheSyncObject)
                {
                    // Matching is by reference and by position, so equal but distinct objects
                    // miss, and (a, b) and (b, a) are separate entries.
                    var diffs = _Cache.FirstOrDefault(item => ReferenceEquals(item.Primary, primary) && ReferenceEquals(item.Secondary, secondary))?.Diffs;
                    if (diffs != null)
                    {
                        return diffs;
                    }
                    // The computation runs inside the lock, so concurrent calls on the same
                    // comparer run one at a time.
                    diffs = _DataComparer.Compare(primary, secondary);
                    _Cache.Add(new(primary, secondary, diffs));
                    return diffs;
                }
            }

            /// <summary>
            /// A null argument clears everything; otherwise every entry holding data on either side
            /// is removed.
            /// </summary>
            public void ResetCache(IData data = null)
            {
                lock (_CacheSyncObject)
                {
                    if (data == null)
                    {
                        _Cache.Clear();
                        return;
                    }

                    // Walking backward keeps RemoveAt from shifting indices that have not been
                    // visited yet.
                    for (var i = _Cache.Count - 1; i >= 0; i--)
                    {
                        var item = _Cache[i];
                        if (ReferenceEquals(item.Primary, data) || ReferenceEquals(item.Secondary, data))
                        {
                            _Cache.RemoveAt(i);
                        }
                    }
                }
            }
        }

        private CachedDataComparer _DefaultComparer;
        private CachedDataComparer _ListDataComparer;
        private CachedDataComparer _DictionaryDataComparer;

        public override IDataComparer CreateDataComparer<TData>(TData data = null)
        {
            // For example, a ListData<int> instance has the definition ListData<>, so it gets the
            // list comparer.
            var type = data?.GetType() ?? typeof(TData);
            if (type != null && type.IsGenericType)
            {
                var genericTypeDefinition = type.GetGenericTypeDefinition();
                if (genericTypeDefinition == typeof(ListData<>))
                {
                    // The wrapped comparer is built from the first data seen here and is reused
                    // for every later list.
                    return _ListDataComparer ?? (_ListDataComparer = new CachedDataComparer(base.CreateDataComparer(data)));
                }
                else if (genericTypeDefinition == typeof(DictionaryData<>))
                {
                    return _DictionaryDataComparer ?? (_DictionaryDataComparer = new CachedDataComparer(base.CreateDataComparer(data)));
                }
            }
            return _DefaultComparer ?? (_DefaultComparer = new CachedDataComparer(base.CreateDataComparer(data)));
        }

        public void ResetCache<TData>(TData data)
            where TData : class, IData
        {
            // Uses the same routing as CreateDataComparer, so entries are removed from the
            // comparer that stored them.
            var type = data?.GetType() ?? typeof(TData);
            if (type != null && type.IsGenericType)
            {
                var genericTypeDefinition = type.GetGenericTypeDefinition();
                if (genericTypeDefinition == typeof(ListData<>))
                {
                    _ListDataComparer?.ResetCache(data);
                    return;
                }
                else if (genericTypeDefinition == typeof(DictionaryData<>))
                {
                    _DictionaryDataComparer?.ResetCache(data);
                    return;
                }
            }
            _DefaultComparer?.ResetCache(data);
        }

        public void ResetWholeCache()
        {
            _ListDataComparer?.ResetCache();
            _DictionaryDataComparer?.ResetCache();
            _DefaultComparer?.ResetCache();
        }
    }
}
