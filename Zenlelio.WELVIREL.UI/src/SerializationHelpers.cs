using System;
using System.ComponentModel;
using System.Text;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Provides a collection of serialization helper methods.
    /// </summary>
    internal static class SerializationHelpers
    {
        /// <summary>
        /// Converts the value of a given type to a (culture) invariant string.
        /// </summary>
        ///
        /// <typeparam name="T">The type of the value to convert to string.</typeparam>
        /// <param name="value">The value to convert to string.</param>
        ///
        /// <returns>A culture invariant string representation of the given <paramref name="value"/>.</returns>
        public static string ToInvariantString<T>(this T value)
        {
            // ReSharper disable once CompareNonConstrainedGenericWithNull // It is an extension method and thus can be used with null of value type T
            if (Equals(value, default(T)))
            {
                // Default values, including 0 and false, become empty, and FromInvariantString
                // maps empty back to default, so they round-trip.
                return string.Empty;
            }

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));
            return typeConverter.ConvertToInvariantString(value);
        }

        /// <summary>
        /// Converts the specified culture invariant string back to the actual <typeparamref name="T"/> data type.
        /// </summary>
        /// <typeparam name="T">The type of the deserialized value.</typeparam>
        /// <param name="str">The culture invariant string to convert.</param>
        /// <returns>The actual value of type <typeparamref name="T"/>.</returns>
        public static T FromInvariantString<T>(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                // Blank or whitespace strings become default(T) without calling the converter.
                return default(T);
            }

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));
            // An unconvertible string throws from the converter and is not caught.
            return (T) typeConverter.ConvertFromInvariantString(str);
        }

        /// <summary>
        /// Converts the specified culture invariant string back to an instance of the given <paramref name="targetType"/>.
        /// </summary>
        /// <param name="str">The culture invariant string to convert.</param>
        /// <param name="targetType">Target type to convert the string to.</param>
        /// <returns>An instance of type <paramref name="targetType"/>.</returns>
        public static object FromInvariantString(this string str, Type targetType)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                // Non-generic variant returns null for blank input even when targetType is a value
                // type.
                return null;
            }

            var typeConverter = TypeDescriptor.GetConverter(targetType);
            return typeConverter.ConvertFromInvariantString(str);
        }

        /// <summary>
        /// Serializes an object to a base64 encoded invariant string value, which could be deserialized
        /// again with convenience extension method <see cref="FromBase64String"/>
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The base64 encoded invariant string representation of <paramref name="obj"/>.</returns>
        public static string ToBase64String(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var typeConverter = TypeDescriptor.GetConverter(obj.GetType());
            var serialized = typeConverter.ConvertToInvariantString(obj);
            // A null from the converter is passed on as null instead of being encoded.
            if (serialized == null)
            {
                return null;
            }

            var encoding = Encoding.UTF8;
            var bytes = encoding.GetBytes(serialized);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Deserializes a base64 encoded string created using convenience extended method <see cref="ToBase64String"/>.
        /// <br/>
        /// Special thanks, <see href="https://stackoverflow.com/a/1443513" />.
        /// <para>
        /// If an error occurs during conversion of byte data to the actual <see cref="System.Type"/> via <see cref="TypeConverter"/>, the
        /// resulting exception won't be swallowed.
        /// </para>
        /// </summary>
        /// <param name="base64String">The serialized base64 string to deserialize.</param>
        /// <param name="targetType">The target <see cref="Type"/> of the result value.</param>
        /// <returns>An instance of type <paramref name="targetType"/> or an exception.</returns>
        public static object FromBase64String(this string base64String, Type targetType)
        {
            if (base64String == null)
            {
                return null;
            }

            // Throws FormatException on invalid base64; only null is short-circuited, so an empty
            // string goes through to the converter.
            var bytes = Convert.FromBase64String(base64String);
            var convertedString = Encoding.UTF8.GetString(bytes);

            var typeConverter = TypeDescriptor.GetConverter(targetType);
            return typeConverter.ConvertFromInvariantString(convertedString);
        }
    }
}
