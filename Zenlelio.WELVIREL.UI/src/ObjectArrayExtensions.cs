using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Typed access to the object[] produced by BaseDelegateCommand.
    /// </summary>
    internal static class ObjectArrayExtensions
    {
        /// <summary>
        /// Gets and casts a parameter from the parameters array to the given generic type.
        /// </summary>
        /// <typeparam name="TType">The type to cast to.</typeparam>
        /// <param name="parameters">The parameters to access.</param>
        /// <param name="index">The index of the parameter.</param>
        /// <returns></returns>
        public static TType GetParameterAt<TType>(this object[] parameters, uint index)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters), "The passed parameter source was null.");
            // index is a uint, so only the upper bound needs checking. Example: 2 items allow
            // indexes 0 and 1.
            if (parameters.Length <= index)
                throw new ArgumentOutOfRangeException(nameof(index), index,
                    $"The passed access index {index} is out of range. The parameters only contain {parameters.Length} items.");
            // For value types, unboxing needs the exact boxed type. For example, a boxed int cast
            // to long throws InvalidCastException.
            return (TType)parameters[index];
        }
    }
}
