using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// A helper class that provides functionality concerning types implementing the <see cref="IEnumerable{T}"/> interface.
    /// </summary>
    public static class EnumerationsHelpers
    {
        /// <summary>
        /// Flattens an enumeration of type <typeparamref name="T"/> according to the given <paramref name="childrenSelector"/> by yielding all children in a depth-first manner.
        /// </summary>
        /// <typeparam name="T">The element type of the input enumeration.</typeparam>
        /// <param name="items">The input enumeration to flatten.</param>
        /// <param name="childrenSelector">The function for accessing children of an item.</param>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> childrenSelector)
        {
            // Reversing before pushing makes the first item pop first, so the output keeps the
            // source order.
            var stack = new Stack<T>(items.Reverse());

            while (stack.Count > 0)
            {
                var item = stack.Pop();
                yield return item;

                // Children are requested only after the parent has been yielded, so a lazy
                // consumer sees the parent first. A null child list is treated as a leaf.
                var children = childrenSelector(item);
                if (children != null)
                {
                    // Pushing the children in reverse order makes them pop in their original
                    // order, directly after their parent and before its siblings.
                    var reversedChildren = children.Reverse();
                    foreach (var child in reversedChildren)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Creates an <see cref="IEqualityComparer{T}"/> instance for with the given function as the equality declaration function.
        /// </summary>
        /// <typeparam name="T">The comparison element type.</typeparam>
        /// <param name="equalsFunc">The function that defines whether to instances are equal or not.</param>
        public static IEqualityComparer<T> AsEqualityComparer<T>(this Func<T, T, bool> equalsFunc)
        {
            // A null function gives a null comparer, which LINQ methods treat as the default
            // comparer.
            if (equalsFunc == null)
            {
                return null;
            }

            return new FuncEqualityComparer<T>(equalsFunc);
        }

        private sealed class FuncEqualityComparer<T> : IEqualityComparer<T>
        {
            private readonly Func<T, T, bool> _EqualsFunc;

            public FuncEqualityComparer(Func<T, T, bool> equalsFunc)
            {
                _EqualsFunc = equalsFunc;
            }

            public bool Equals(T x, T y)
            {
                return _EqualsFunc(x, y);
            }

            public int GetHashCode(T obj)
            {
                // The custom function gives no hash, so every item shares one hash and hash-based
                // operators always defer to the function. A null item is handled like any other.
                return 0;
            }
        }
    }
}
