using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.UI
{
    internal static class RuntimeHelpers
    {
        /// <summary>
        /// Gets strongly typed MethodInfo (Cast&lt;<paramref name="targetType"/>>) to invoke.
        /// </summary>
        /// <param name="targetType"></param>
        /// <returns>MethodInfo for Cast&lt;<paramref name="targetType"/>></returns>
        public static MethodInfo GetRuntimeCastMethodInfoToInvoke(Type targetType)
        {
            // Cast is private, so NonPublic is required; renaming it makes this null and
            // RuntimeCast throw.
            return typeof(RuntimeHelpers)
                .GetMethod(nameof(Cast), BindingFlags.NonPublic | BindingFlags.Static)?
                .MakeGenericMethod(targetType);
        }

        /// <summary>
        /// Casts the specified object to given at runtime type using strongly typed method.
        /// The reason for it is that Convert.ChangeType doesn't work with Nullables. It only works for not nullable
        /// types, that's why standard cast is used. It is needful because standard build-in cast (operator T) doesn't
        /// check the existance of operator T at runtime.
        /// </summary>
        /// <param name="o">The object to cast.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>Casted object</returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static object RuntimeCast(this object o, Type targetType)
        {
            // Invoke wraps the ArgumentException from Cast in a TargetInvocationException.
            return GetRuntimeCastMethodInfoToInvoke(targetType).Invoke(null, new[] {o});
        }

        /// <summary>
        /// Casts the specified object to T.
        /// The difference to just <c>(T)o</c> native cast is that <see cref="ArgumentException"/>
        /// will be throwned instead of <see cref="InvalidCastException"/>.
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="o">The object to cast.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        private static T Cast<T>(object o)
        {
            // A null o always fails the is test, so null is returned first for reference or nullable T.
            if (o == null && default(T) == null) return default(T);
            if (!(o is T retVal))
            {
                // The message is the parameter name only.
                throw new ArgumentException(nameof(o));
            }

            return retVal;
        }
    }
}
