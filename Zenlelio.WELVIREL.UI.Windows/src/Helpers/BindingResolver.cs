/*
 * Reads and writes a value of type T through a binding's path on an item. PropertyChain walks the
 * path, and reads and writes go through its last link. Values are converted in both directions by
 * the binding's converter or, when one side is a string, by T's TypeConverter using invariant
 * culture. Without usable binding info the resolver is invalid: reads give DefaultValue and writes
 * are ignored. Dispose detaches the chain's change listeners.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class BindingResolver<T> : IDisposable
    {
        #region fields

        /// <summary>
        /// Null when no binding info was given; IsValid is derived from this field alone.
        /// </summary>
        public readonly PropertyChain PropertyChain;
        public readonly T DefaultValue;

        private readonly IEnumerable _PropertyParameters;
        private readonly IValueConverter _Converter;
        private readonly object _ConverterParameter;

        #endregion fields

        #region construction

        public BindingResolver(object item, BindingBase bindingBase, T defaultValue = default(T))
        : this(item, bindingBase?.GetBindingInfo(), defaultValue)
        {
        }

        public BindingResolver(object item, IBindingInfo bindingInfo, T defaultValue = default(T))
        {
            DefaultValue = defaultValue;

            if (bindingInfo != null)
            {
                // An explicit binding Source takes precedence over the item the resolver was
                // created for.
                PropertyChain = PropertyChain.Create(bindingInfo.Source ?? item, bindingInfo.Path);

                // When the last link's property type can't be found, the type check is skipped and
                // the converter and path parameters stay unset, so reads return the raw chain
                // value only if it is already a T.
                if (PropertyChain?.PropertyType != null)
                {
                    // A type mismatch is only accepted when a converter, a string source or a
                    // string property can bridge it. A string value is later parsed with T's
                    // TypeConverter.
                    if (!typeof(T).IsAssignableFrom(PropertyChain.PropertyType) && bindingInfo.Converter == null
                    && !(bindingInfo.Source is string) && PropertyChain.PropertyType != typeof(string))
                    {
                        throw new Exception(@"Wrong type of bound property, expected: " + typeof(T));
                    }

                    // Passed to the chain's last link as indexer arguments on every read and
                    // write.
                    _PropertyParameters = bindingInfo.Path?.PathParameters;
                    _Converter = bindingInfo.Converter;
                    _ConverterParameter = bindingInfo.ConverterParameter;
                }
            }
        }

        #endregion construction

        #region IDisposable and TryFinally pattern

        public void Dispose()
        {
            PropertyChain?.Dispose();
        }

        #endregion IDisposable and TryFinally pattern

        #region public properties

        public bool IsValid => PropertyChain != null;

        #endregion public properties

        #region value

        public T Value
        {
            get
            {
                if (!IsValid)
                {
                    return DefaultValue;
                }

                // Example with T = int and no converter: a bound string "42" is parsed to 42,
                // while "abc" makes the TypeConverter throw and DefaultValue is returned.
                var value = PropertyChain[_PropertyParameters];
                if (_Converter != null)
                {
                    value = _Converter.Convert(value, typeof(T), _ConverterParameter, CultureInfo.CurrentCulture);
                }
                else if (typeof(T) != typeof(string) && value is string)
                {
                    var converter = TypeDescriptor.GetConverter(typeof(T));
                    if (converter != null)
                    {
                        try
                        {
                            value = converter.ConvertFromInvariantString((string)value);
                        }
                        catch (Exception)
                        {
                            return DefaultValue;
                        }
                    }
                }

                // A null value, or a converter result of another type, gives DefaultValue rather
                // than null.
                return value is T ? (T)value : DefaultValue;
            }
            set
            {
                if (IsValid)
                {
                    // Example with T = double and a string property: 1.5 is turned into "1.5"
                    // before writing.
                    object conValue = value;
                    if (_Converter != null)
                    {
                        conValue = _Converter.ConvertBack(value, PropertyChain.PropertyType, _ConverterParameter,
                                                          CultureInfo.CurrentCulture);
                    }
                    else if (typeof(T) != typeof(string)
                          && PropertyChain.PropertyType == typeof(string))
                    {
                        var converter = TypeDescriptor.GetConverter(typeof(T));
                        if (converter != null)
                        {
                            conValue = converter.ConvertToInvariantString(value);
                        }
                    }

                    // A value that doesn't fit the property type, including null, is replaced by
                    // that type's default value. When the type is unknown, the value is written as
                    // it is.
                    PropertyChain[_PropertyParameters] = PropertyChain.PropertyType == null
                                                         || PropertyChain.PropertyType.IsInstanceOfType(conValue)
                                                             ? conValue
                                                             : TypeHelpers.GetDefaultValue(PropertyChain.PropertyType);
                }
            }
        }

        #endregion value
    }
}
