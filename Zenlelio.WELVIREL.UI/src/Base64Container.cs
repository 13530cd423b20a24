/*
 * Packs a list of values into one text string and unpacks it again. CreateFromValues keeps the
 * values and encodes them on the first read of Base64String. CreateFromBase64String keeps the text
 * and decodes it on the first read of Values. Each instance fills in whichever side it lacks and
 * caches it. For each value the text holds three '|'-separated fields: its position, its runtime
 * type and the value itself, each written as UTF-8 then Base64, or as the marker "-null-" for
 * null. Equality and hashing go through Base64String, so comparing a container built from values
 * forces its encoding.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class Base64Container : IEquatable<Base64Container>
    {
        #region nested classes

        #endregion

        #region constants

        /// <summary>
        /// </summary>
        public static readonly Base64Container Empty = new Base64Container();

        #endregion

        #region fields

        /// <summary>
        /// </summary>
        private const char _VALUES_SPLITTER = '|';

        /// <summary>
        /// </summary>
        private const string _NULL_STRING = "-null-";

        /// <summary>
        /// </summary>
        private object[] _Values;

        /// <summary>
        /// </summary>
        private string _Base64String;

        /// <summary>
        /// </summary>
        private StringBuilder _Base64StringBuilder;

        #endregion

        #region indexer

        #endregion

        #region events

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        private Base64Container()
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static Base64Container CreateFromValues(params object[] values)
        {
            // A null array gives the shared Empty instance. Otherwise the array reference itself
            // is stored, so Base64String is built from whatever the array holds at its first read.
            // CreateFromValues((object)null) passes a one-slot array holding null, so it does not
            // give Empty.
            return values == null ? Empty : new Base64Container {_Values = values};
        }

        /// <summary>
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static Base64Container CreateFromBase64String(string base64String)
        {
            // Null, empty or whitespace-only text gives Empty. Other text is stored without any
            // check and is decoded only when Values is first read.
            return string.IsNullOrWhiteSpace(base64String) ? Empty : new Base64Container {_Base64String = base64String};
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="index"></param>
        /// <param name="result"></param>
        /// <param name="converter"></param>
        public void GetValue<TResult>(int index, ref TResult result, Func<object, TResult> converter = null)
        {
            // The current value of result is passed on as the default, so result keeps its old
            // value when the slot is out of range or null.
            FromValues(Values, index, ref result, converter);
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="index"></param>
        /// <param name="defaultResult"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public TResult GetValue<TResult>(int index, TResult defaultResult, Func<object, TResult> converter = null)
        {
            return FromValues(Values, index, defaultResult, converter);
        }

        #region IEquatable<Base64Container> Members

        /// <summary>
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Base64Container other)
        {
            // Compares the encoded strings with ordinal ==, which encodes a container built from
            // values first. Empty has a null string, so Empty.Equals(null) is true.
            // CreateFromValues() with no arguments encodes to "" and so does not equal Empty.
            return other?.Base64String == Base64String;
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Base64Container);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Empty, whose string is null, hashes to 0.
            return Base64String == null ? 0 : Base64String.GetHashCode(StringComparison.InvariantCulture);
        }

        #endregion

        /// <summary>
        /// </summary>
        /// <param name="values"></param>
        private void ToBase64(object[] values)
        {
            // An empty array appends nothing, so the getter stores "" taken from a newly created
            // builder.
            if ((values == null) || (values.Length == 0))
            {
                return;
            }
            ToBase64Int(values);
        }


        /// <summary>
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        private static object[] FromBase64(string base64)
        {
            if (string.IsNullOrWhiteSpace(base64))
            {
                return null;
            }

            // '|' and '-' are outside the standard Base64 alphabet. Splitting on '|' therefore
            // cannot cut inside a field, and "-null-" cannot be mistaken for encoded data.
            List<string> list = base64.Split('|').ToList();
            // Tokens 0, 3, 6 and so on are positions. One that reads as null, from "-null-" or a
            // failed conversion, becomes -1.
            List<int> indexes = list.Where((s, i) => ((i % 3) == 0)).Select(s => (int) (FromString(s, typeof (int)) ?? -1)).ToList();
            // The type name comes back as a string and is resolved with Type.GetType, or else in
            // the loaded assemblies, as the name carries no assembly. When that field reads as
            // null, the cast to string meets a Type and throws.
            List<Type> types = list.Where((s, i) => ((i % 3) == 1)).Select(s => (string) (FromString(s, typeof (string)) ?? typeof (object))).Select(name => Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(name)).FirstOrDefault(type => type != null)).ToList();
            // Tokens 2, 5, 8 and so on are the values. They are matched in order with the parsed
            // positions and types and keyed by position. Two entries with the same position make
            // ToDictionary throw.
            Dictionary<int, object> values = list.Where((s, i) => ((i % 3) == 2)).Select((str, index) => new {str, index}).ToDictionary(pair => indexes[pair.index], pair => FromString(pair.str, types[pair.index]));
            // Builds an array whose length is the highest position + 1, with gaps left null. For
            // positions 0 and 2 the result has three slots, and slot 1 is null. A position of -1
            // falls outside the range and is dropped, and if every position is -1 the array is
            // empty.
            return Enumerable.Repeat(default(object), indexes.Max() + 1).Select((type, index) => !values.ContainsKey(index) ? null : values[index]).ToArray();
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="result"></param>
        /// <param name="converter"></param>
        private static void FromValues<TResult>(IList<object> values, int index, ref TResult result, Func<object, TResult> converter = null)
        {
            result = FromValues(values, index, result, converter);
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="values"></param>
        /// <param name="index"></param>
        /// <param name="defaultResult"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        private static TResult FromValues<TResult>(IList<object> values, int index, TResult defaultResult, Func<object, TResult> converter = null)
        {
            // Returns defaultResult when there is no list, when the position is past its end, or
            // when the stored slot is null. A negative index passes the length check and reaches
            // the array indexer, which throws.
            if ((values == null) || (values.Count <= index) || (values[index] == null))
            {
                return defaultResult;
            }
            // Without a converter, a slot of another type yields default(TResult) rather than
            // defaultResult: a stored long 5 read as int gives 0. With a converter, its result is
            // returned for any non-null slot.
            return (converter ?? (data => data is TResult ? (TResult) data : default(TResult))).Invoke(values[index]);
        }

        /// <summary>
        /// </summary>
        /// <param name="values"></param>
        private void ToBase64Int(object[] values)
        {
            // Rejects any value of a generic type that implements IEnumerable<>, as those are not
            // encoded.
            if (values.Any(v => (v != null) && v.GetType().IsGenericType && v.GetType().GetInterfaces().Any(t => t.IsGenericType && (t.GetGenericTypeDefinition() == typeof (IEnumerable<>)))))
            {
                // The check runs before anything is appended. _Base64String stays null, so the
                // next read of Base64String runs the check again and throws again.
                throw new ArgumentException("values");
            }
            for (int i = 0; i < values.Length; i++)
            {
                object value = values[i];
                // A separator goes before each entry after the first, so none is written ahead of
                // the first entry.
                if (i > 0)
                {
                    Base64StringBuilder.Append(_VALUES_SPLITTER);
                }
                // The position goes through the object overload: a boxed 0 is written as the
                // invariant text "0", which encodes as "MA==".
                ToBase64Int(i);
                Base64StringBuilder.Append(_VALUES_SPLITTER);
                // A null value is recorded with the object type, so its position still has a type
                // field.
                ToBase64Int(value?.GetType() ?? typeof (object));
                Base64StringBuilder.Append(_VALUES_SPLITTER);
                // A null value gets "-null-" in place of a payload, and FromString turns that
                // marker back into null before any decoding.
                if (value == null)
                {
                    ToBase64Int((object) null);
                }
                else if (value is object[])
                {
                    // The cast to object keeps binding away from the object[] overload. That
                    // overload would write the nested array's entries into this same builder
                    // instead of as one field.
                    ToBase64Int((object) value);
                }
                else
                {
                    // Dynamic dispatch picks the overload by runtime type. A string goes straight
                    // to UTF-8 and Base64, a Base64Container writes its own encoded text, and
                    // anything else goes through the object overload and its type converter.
                    ToBase64Int((dynamic) value);
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        private void ToBase64Int(object value)
        {
            if (value == null)
            {
                Base64StringBuilder.Append(_NULL_STRING);
                return;
            }
            // A non-null value becomes text through the type converter for its runtime type, using
            // invariant culture, and then goes to the string overload. The int 5 is written as the
            // Base64 of "5", which is "NQ==".
            ToBase64Int(TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value));
        }

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        private void ToBase64Int(Base64Container value)
        {
            // Empty is written as "-null-", so it reads back as a null slot rather than as a
            // container.
            if (Empty.Equals(value))
            {
                ToBase64Int((object) null);
                return;
            }
            // The nested container's text is Base64-encoded again, which keeps its '|' separators
            // inside a single field. FromString unwraps it with CreateFromBase64String.
            ToBase64Int(value.Base64String);
        }

        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        private void ToBase64Int(string value)
        {
            byte[] byteArray = Encoding.UTF8.GetBytes(value);
            Base64StringBuilder.Append(Convert.ToBase64String(byteArray));
        }

        /// <summary>
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static object FromString(string base64, Type type)
        {
            object result = null;
            // The marker is checked before decoding because it is not valid Base64.
            if (base64 != _NULL_STRING)
            {
                try
                {
                    // Any failure is swallowed and leaves the slot null. This covers text that is
                    // not Base64, a converter that cannot read the text, and a type that could not
                    // be resolved and is null.
                    string stringBase64 = FromBase64Int(base64);
                    // A nested container is rebuilt from its decoded text and decodes its own
                    // values only when they are read.
                    result = type == typeof (string)
                        ? stringBase64
                        : type == typeof (Base64Container)
                            ? CreateFromBase64String(stringBase64)
                            : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(stringBase64);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        private static string FromBase64Int(string base64)
        {
            if (base64 == null)
            {
                return null;
            }
            byte[] byteArray = Convert.FromBase64String(base64);
            return Encoding.UTF8.GetString(byteArray);
        }

        #endregion

        #region properties

        /// <summary>
        /// </summary>
        public IList<object> Values
        {
            // Decodes on the first read and caches the array. For Empty both fields are null, so
            // every read returns null and GetValue falls back to its default.
            get { return _Values ?? (_Values = FromBase64(_Base64String)); }
        }


        /// <summary>
        /// </summary>
        public string Base64String
        {
            get
            {
                // A container made from text returns that text unchanged, and Empty returns null
                // here.
                if (_Values == null)
                {
                    return _Base64String;
                }
                if (_Base64String == null)
                {
                    // Encoding runs once, on the first read, and the builder is released after its
                    // text has been cached.
                    ToBase64(_Values);
                    _Base64String = Base64StringBuilder.ToString();
                    _Base64StringBuilder = null;
                }
                return _Base64String;
            }
        }

        /// <summary>
        /// </summary>
        private StringBuilder Base64StringBuilder
        {
            // The builder is created on first use, so each encoding pass starts from a new, empty
            // builder.
            get { return _Base64StringBuilder ?? (_Base64StringBuilder = new StringBuilder()); }
        }

        #endregion
    }
}
