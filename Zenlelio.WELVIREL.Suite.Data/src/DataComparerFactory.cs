/*
 * Compares two data objects and reports where they differ, as chains of steps leading to each
 * differing value. The factory picks a comparer from the runtime generic type definition. List
 * data gets a subclass that walks indices, dictionary data gets one that walks keys, and anything
 * else is compared by its public properties that lack JsonIgnore. When both sides hold nested
 * IData, a comparer asks the factory for a comparer for that pair and puts its own step in front
 * of every nested chain. DifferenceChainList then renders a chain as a path like Items[2].Name.
 * The factory creates one comparer of each kind on first use and reuses it.
 */
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal class DataComparerFactory : IDataComparerFactory
    {
        /// <summary>
        /// Shared instance; each comparer it creates keeps a reference back to it for nested
        /// lookups.
        /// </summary>
        public static readonly IDataComparerFactory Default = new DataComparerFactory();

        /// <summary>
        /// Created on first request and reused afterwards, which works because the comparers hold
        /// no per-call state, only the factory reference.
        /// </summary>
        private DataComparer _DefaultComparer;
        private ListDataComparer _ListDataComparer;
        private DictionaryDataComparer _DictionaryDataComparer;

        public virtual IDataComparer 
            CreateDataComparer<TData>(TData data = null)
            where TData : class, IData
        {
            // With no instance, the static type TData decides; otherwise the runtime type wins, so
            // a ListData passed as plain IData still gets the list comparer.
            var dataType = data?.GetType() ?? typeof(TData);
            // Non-generic types are filtered out first because GetGenericTypeDefinition throws for
            // them.
            if (dataType is { IsGenericType: true })
            {
                var genericTypeDefinition = dataType.GetGenericTypeDefinition();
                if (genericTypeDefinition == typeof(ListData<>))
                {
                    return _ListDataComparer ??= new ListDataComparer(this);
                }
                if (genericTypeDefinition == typeof(DictionaryData<>))
                {
                    return _DictionaryDataComparer ??= new DictionaryDataComparer(this);
                }
            }
            return _DefaultComparer ??= new DataComparer(this);
        }

        /// <summary>
        /// One step in a difference path: the data type at that level and the name of the property,
        /// index or key.
        /// </summary>
        private class DataDifference : IDataDifference, IEquatable<DataDifference>
        {
            public DataDifference(Type type, string propertyName)
            {
                Type = type ?? throw new ArgumentNullException(nameof(type));
                PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            }

            public Type Type { get; }
            public string PropertyName { get; }

            public bool Equals(DataDifference other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                // Names are compared with the invariant culture; GetHashCode combines the same two
                // members, so equal steps hash alike.
                return Type == other.Type && string.Equals(PropertyName, other.PropertyName, StringComparison.InvariantCulture);
            }

            public bool Equals(IDataDifference other)
            {
                return Equals(other as DataDifference);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as DataDifference);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(Type, PropertyName);
            }

            public static bool operator ==(DataDifference left, DataDifference right)
            {
                // Static object.Equals handles null operands and otherwise calls the Equals
                // override above.
                return Equals(left, right);
            }

            public static bool operator !=(DataDifference left, DataDifference right)
            {
                return !Equals(left, right);
            }
        }

        [System.Diagnostics.DebuggerDisplay("PropertiesChain = {PropertiesChain}")]
        private class DifferenceChainList : EquatableReadOnlyList<IDataDifference>, IDataDifferenceChainList, IEquatable<DifferenceChainList>
        {
            private string _PropertiesChain;

            public DifferenceChainList(IEnumerable<IDataDifference> collection) : base(collection) { }

            /// <summary>
            /// Every typed overload defers to the object-level Equals of the base list.
            /// </summary>
            public bool Equals(IDataDifferenceChain other) => Equals((object)other);
            public bool Equals(IDataDifferenceChainList other) => Equals((object)other);
            public bool Equals(DifferenceChainList other) => Equals((object)other);

            public string PropertiesChain
            {
                get
                {
                    // Built once and then cached. The first name gets no dot and bracketed names
                    // attach without one, so steps Items, [2], Name give "Items[2].Name".
                    return _PropertiesChain ??= this.Aggregate(string.Empty, (s, tuple) => string.IsNullOrEmpty(s) || tuple.PropertyName.StartsWith('[')
                        ? $"{s}{tuple.PropertyName}"
                        : $"{s}.{tuple.PropertyName}");
                }
            }
        }

        /// <summary>
        /// Base comparer over public properties; subclasses change only how items are listed and
        /// read, through the two virtual methods.
        /// </summary>
        private class DataComparer : IDataComparer
        {
            private readonly IDataComparerFactory _DataComparerFactory;

            public DataComparer(IDataComparerFactory dataComparerFactory)
            {
                _DataComparerFactory = dataComparerFactory ?? throw new ArgumentNullException(nameof(dataComparerFactory));
            }

            public IReadOnlyList<IDataDifferenceChainList> 
                Compare<TData>(TData primary, TData secondary)
                where TData : class, IData
            {
                // The same reference, including both null, means no differences.
                if (ReferenceEquals(primary, secondary))
                {
                    return Array.Empty<IDataDifferenceChainList>();
                }
                // The type of the first non-null side labels every step produced at this level.
                var type = (primary ?? secondary).GetType();
                var itemsInfo = GetItemsInfo(primary, secondary);
                // If one side is null or not an instance of that type, every item is reported
                // without reading values; a null primary against a secondary with three listed
                // properties yields three one-step chains.
                if (primary is null || secondary is null || !type.IsInstanceOfType(primary) || !type.IsInstanceOfType(secondary))
                {
                    return itemsInfo.Select(info => new DifferenceChainList(new[] { new DataDifference(type, info.PropertyName) })).ToList();
                }
                return itemsInfo
                    .Select<(object Token, string PropertyName), IEnumerable<IDataDifferenceChainList>>(info =>
                    {
                        var (primaryValue, _) = GetItemValueAndType(primary, info.Token);
                        var (secondaryValue, _) = GetItemValueAndType(secondary, info.Token);
                        // Both values null counts as equal and adds nothing.
                        if (primaryValue is not null || secondaryValue is not null)
                        {
                            // Nested data uses the comparer chosen for the primary's runtime type,
                            // and this step is prepended to each chain it returns.
                            if (primaryValue is IData primaryData && secondaryValue is IData secondaryData)
                            {
                                var curPropPair = new[] { new DataDifference(type, info.PropertyName) };
                                return _DataComparerFactory.CreateDataComparer(primaryData)
                                    .Compare(primaryData, secondaryData)
                                    .Select(chain => new DifferenceChainList(curPropPair.Concat(chain)))
                                    .ToList();
                            }
                            // Doubles go through DoubleFloatHelpers.Equals; a double against a
                            // non-double counts as a difference.
                            if (primaryValue is double doubleValue)
                            {
                                if (secondaryValue is not double doubleValue2 || !DoubleFloatHelpers.Equals(doubleValue, doubleValue2))
                                {
                                    return new[] { new DifferenceChainList(new[] { new DataDifference(type, info.PropertyName) }) };
                                }
                            }
                            else if (!Equals(primaryValue, secondaryValue))
                            {
                                return new[] { new DifferenceChainList(new[] { new DataDifference(type, info.PropertyName) }) };
                            }
                        }
                        // Null marks "no difference" and is filtered out before the per-item lists
                        // are flattened.
                        return null;
                    })
                    .Where(chain => chain is not null)
                    .SelectMany(chain => chain)
                    .ToList();
            }

            /// <summary>
            /// Uses the first non-null side and orders properties by name, so results come in a
            /// stable order. Both null returns null, but Compare returns early in that case.
            /// </summary>
            protected virtual IReadOnlyList<(object Token, string PropertyName)> GetItemsInfo(IData primaryData, IData secondaryData)
            {
                var firstNotNullData = primaryData ?? secondaryData;
                if (firstNotNullData is null)
                {
                    return default;
                }
                return firstNotNullData.GetType()
                    .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(pi => !pi.GetCustomAttributes(typeof(JsonIgnoreAttribute), false).Any())
                    .OrderBy(pi => pi.Name)
                    .Select(pi => (Token: (object)pi, PropertyName: pi.Name))
                    .ToList();
            }

            protected virtual (object Value, Type Type) GetItemValueAndType(IData data, object token)
            {
                if (data is not null && token is PropertyInfo pi)
                {
                    // Tokens here are the PropertyInfo objects from GetItemsInfo; a property
                    // without a getter reads as null.
                    return (pi.GetMethod?.Invoke(data, Array.Empty<object>()), pi.PropertyType);
                }
                // Null data or a token of another kind yields (null, null).
                return new(default, default);
            }
        }

        /// <summary>
        /// Compares list data element by element, by index.
        /// </summary>
        private class ListDataComparer : DataComparer
        {
            public ListDataComparer(IDataComparerFactory dataComparerFactory) 
                : base(dataComparerFactory) { }

            protected override IReadOnlyList<(object Token, string PropertyName)> 
                GetItemsInfo(IData primaryData, IData secondaryData)
            {
                // Takes whichever ListData side has more elements so every index of the longer
                // list is visited; equal counts keep the primary.
                IList list = null;
                var primaryType = primaryData?.GetType();
                if (primaryType != null && primaryType.IsGenericType && primaryType.GetGenericTypeDefinition() == typeof(ListData<>))
                {
                    list = primaryData as IList;
                }
                var secondaryType = secondaryData?.GetType();
                if (secondaryType != null && secondaryType.IsGenericType && secondaryType.GetGenericTypeDefinition() == typeof(ListData<>))
                {
                    var secondaryList = secondaryData as IList;
                    if (list is null || secondaryList?.Count > list.Count)
                    {
                        list = secondaryList;
                    }
                }

                // Neither side is list data, so its properties are compared instead.
                if (list is null)
                {
                    return base.GetItemsInfo(primaryData, secondaryData);
                }

                // Example: 3 against 5 elements gives tokens 0 to 4 named [0] to [4]; at 3 and 4
                // the primary reads null, so non-null secondary elements there are reported.
                var indexes = Enumerable.Range(0, list.Count)
                    .Select(index => (Token: (object)index, PropertyName: $"[{index}]"))
                    .ToList();
                return indexes;
            }

            protected override (object Value, Type Type) GetItemValueAndType(IData data, object token)
            {
                // An index past this side's end falls to the base, which returns (null, null) for
                // an int token.
                if (data is IList list && token is int index && index < list.Count)
                {
                    var value = list[index];
                    return new(value, value?.GetType());
                }
                return base.GetItemValueAndType(data, token);
            }
        }

        /// <summary>
        /// Compares dictionary data over the union of both sides' keys.
        /// </summary>
        private class DictionaryDataComparer : DataComparer
        {
            public DictionaryDataComparer(IDataComparerFactory dataComparerFactory) 
                : base(dataComparerFactory) { }

            protected override IReadOnlyList<(object Token, string PropertyName)> 
                GetItemsInfo(IData primaryData, IData secondaryData)
            {
                // Token and name both come from the key, so a key present on both sides is kept
                // once.
                HashSet<(object Token, string PropertyName)> set = null;
                var primaryType = primaryData?.GetType();
                if (primaryType != null && primaryType.IsGenericType && primaryType.GetGenericTypeDefinition() == typeof(DictionaryData<>))
                {
                    if (primaryData is IDictionary primaryDictionary)
                    {
                        var primaryKeys = primaryDictionary.Keys.OfType<object>().Select(key => (Token: key, PropertyName: $"[{key}]")).ToList();
                        set = new();
                        foreach (var key in primaryKeys)
                        {
                            set.Add(key);
                        }
                    }
                }
                var secondaryType = secondaryData?.GetType();
                if (secondaryType != null && secondaryType.IsGenericType && secondaryType.GetGenericTypeDefinition() == typeof(DictionaryData<>))
                {
                    if (secondaryData is IDictionary secondaryDictionary)
                    {
                        var secondaryKeys = secondaryDictionary.Keys.OfType<object>().Select(key => (Token: key, PropertyName: $"[{key}]")).ToList();
                        set ??= new();
                        foreach (var key in secondaryKeys)
                        {
                            set.Add(key);
                        }
                    }
                }

                // A null set means neither side was dictionary data, so its properties are used.
                var keys = set?.ToList();
                return keys ?? base.GetItemsInfo(primaryData, secondaryData);
            }

            protected override (object Value, Type Type) GetItemValueAndType(IData data, object token)
            {
                // Only string tokens are looked up here; missing keys and other tokens go to the
                // base and read as (null, null), so a key on one side only is reported when its
                // value is non-null.
                if (data is IDictionary dictionary && token is string key && dictionary.Contains(key))
                {
                    var value = dictionary[key];
                    return new(value, value?.GetType());
                }
                return base.GetItemValueAndType(data, token);
            }
        }
    }
}
