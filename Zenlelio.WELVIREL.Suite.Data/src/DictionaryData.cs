/*
 * Dictionary keyed by string that compares by content. Equals accepts only another instance of
 * exactly the same closed generic type. It then asks the comparer built by DataComparerFactory for
 * the differences and treats an empty result as equal. The == and != operators and the object
 * overload all funnel into that check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal sealed class DictionaryData<T> : Dictionary<string, T>, IEquatable<DictionaryData<T>>, IData where T : IEquatable<T>
    {
        public DictionaryData()
        {
        }

        public DictionaryData(IDictionary<string, T> dictionary) : base(dictionary)
        { }

        public bool Equals(IData other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A ListData, or a DictionaryData with another value type, is rejected here before the
            // comparer runs.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Compare yields the differences it finds, so no differences means equal.
            return !DataComparerFactory.Default.CreateDataComparer(this).Compare(this, other).Any();
        }

        public bool Equals(DictionaryData<T> other) => Equals((IData)other);

        public override bool Equals(object obj) => Equals(obj as IData);

        /// <summary>
        /// A constant hash stays consistent with content equality even after entries change, at the
        /// cost of every instance landing in the same hash bucket.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Resolves to the static object.Equals: two nulls are equal, one null is unequal, and
        /// otherwise the overridden Equals runs.
        /// </summary>
        public static bool operator ==(DictionaryData<T> left, DictionaryData<T> right) => Equals(left, right);

        public static bool operator !=(DictionaryData<T> left, DictionaryData<T> right) => !Equals(left, right);
    }
}
