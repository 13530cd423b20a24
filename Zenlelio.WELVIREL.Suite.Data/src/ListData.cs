/*
 * List that compares by content. Equals rejects null and any object whose runtime type differs,
 * and accepts the same reference at once. Otherwise two lists are equal when the comparer from
 * DataComparerFactory reports no differences. The operators and the object overload reuse that
 * check, and the hash is a constant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal sealed class ListData<T> : List<T>, IEquatable<ListData<T>>, IData where T : IEquatable<T>
    {
        public ListData()
        {
        }

        public ListData(IEnumerable<T> collection) : base(collection)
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

            if (GetType() != other.GetType())
            {
                return false;
            }

            return !DataComparerFactory.Default.CreateDataComparer(this).Compare(this, other).Any();
        }

        public bool Equals(ListData<T> other) => Equals((IData)other);

        public override bool Equals(object obj) => Equals(obj as IData);

        /// <summary>
        /// Constant, so equal lists always hash alike, even after items are added or removed.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Binds to the static object.Equals: both null gives true and one null gives false.
        /// </summary>
        public static bool operator ==(ListData<T> left, ListData<T> right) => Equals(left, right);

        public static bool operator !=(ListData<T> left, ListData<T> right) => !Equals(left, right);
    }
}
