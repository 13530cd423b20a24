using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
  /// <summary>
  /// Implements an empty enumerator using the Singleton design pattern.
  /// </summary>
  /// <remarks>Intended to be used by code which have to service an enumerator but has no instances in which to do so.</remarks>
  internal class EmptyEnumerator : IEnumerator
  {
        /// <summary>
        /// A single instance is created lazily. The enumerator holds no state, so sharing it is
        /// harmless.
        /// </summary>
        private static IEnumerator _Instance;

        /// <summary>
        /// Constructor initialize the instance.
        /// </summary>
        private EmptyEnumerator()
        {
        }

        /// <summary>
        /// Gets the empty enumerator instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "This default cannot be achieved in that way.")]
        public object Current => throw new InvalidOperationException();

        /// <summary>
        /// Does nothing just for the inherit.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Always returns false (end of enumerator).
        /// </summary>
        /// <returns>Always false.</returns>
        public bool MoveNext()
        {
            return false;
        }

        /// <summary>
        /// Gets an instance of a <see cref="EmptyEnumerator"/>;
        /// </summary>
        public static IEnumerator Instance => _Instance ?? (_Instance = new EmptyEnumerator());
    }
}
