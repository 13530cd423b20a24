using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
using System;
using System.ComponentModel;
using System.Globalization;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using System.Linq;
using System.Collections;
using System.Numerics;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{   
    /// <summary> A converter to treat a nullable boolean as an enum value. </summary>
    public sealed class NullableBoolToEnum : MarkupExtension
    {
        /// <summary>
        /// Created on first use and then shared by every binding that uses this extension, so the
        /// converter must keep no per-binding state.
        /// </summary>
        private static Converter _Converter;

        /// <summary> Provides a converter that converts a nullable boolean to an enum value. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Both values must be set, exactly two must be present, and the second must be a
                // Type. Otherwise the target keeps its current value.
                if (     values == null
                      || values.Any(i => i == DependencyProperty.UnsetValue)
                      || values.Length != 2
                      || !(values[1] is Type))
                {
                    return Binding.DoNothing;
                }
                // The second bound value supplies the enum type to produce, so the nullable
                // boolean in the first value becomes a value of that type.
                return EnumToNullableBool.Instance.ConvertBack(values[0], (Type)values[1], parameter, culture);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                // The enum value is turned back into a nullable boolean. Its own runtime type is
                // also returned for the second binding, so both sources stay consistent.
                var res = EnumToNullableBool.Instance.Convert(value, null, parameter, culture);

                // If the inner conversion gives up, both sources are left untouched rather than
                // only one.
                return res != Binding.DoNothing
                            ? new object[] { res, value.GetType() }
                            : new object[] { Binding.DoNothing, Binding.DoNothing };
            }
        }
    }

    /// <summary>
    /// An converter to convert a null or empty IEnumerable to false and else to true.
    /// The conversion may be reversed by specifing "negate" as parameter.
    /// By default DoNothing will be returned if the passed value is not a null or IEnumerable.
    /// </summary>
    public sealed class NullOrEmptyIEnumerableToBool : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null/empty IEnumerable to False and else to True. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null is a valid input and means empty. Any other non-enumerable leaves the
                // target unchanged instead of being treated as empty.
                if (value == DependencyProperty.UnsetValue || (value != null && !(value is IEnumerable)))
                {
                    return Binding.DoNothing;
                }

                // Only the exact lowercase string "negate" reverses the result; any other
                // parameter is ignored.
                var negate = (parameter as string == "negate");

                // Only the first element is requested, so a long or lazy sequence is not walked in
                // full. A null value gives false.
                var res = ((IEnumerable)value)?.GetEnumerator().MoveNext() ?? false;

                return negate ? !res : res;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// An converter to convert a null or empty IEnumerable to Visibility.Collapsed and else to Visibility.Visible.
    /// The conversion may be reversed by specifing "negate" as parameter.
    /// By default DoNothing will be returned if the passed value is not a null or IEnumerable.
    /// </summary>
    public sealed class NullOrEmptyIEnumerableToVisibilityCollapsed : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null/empty IEnumerable to Collapsed and else to Visible. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The boolean logic, including "negate", is reused so that both converters treat
                // null, empty and non-enumerable input the same way.
                var boolValue = NullOrEmptyIEnumerableToBool.Instance.Convert(value, targetType, parameter, culture);

                // A non-bool result can only be Binding.DoNothing, which is passed through
                // unchanged.
                if (boolValue is bool v)
                {
                    return v ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    return boolValue;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary> A converter to convert null to Empty strings, and back to null. </summary>
    public sealed class NullStringToEmptyString : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null into empty strings. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                // Non-string values are turned into text with the invariant culture, so the shown
                // text does not depend on the user's locale.
                var result = value as string ?? (value == null ? null : SerializationHelpers.ToInvariantString(value));

                if (result == null)
                {
                    // The parameter, when it is a string, replaces null as the displayed text.
                    // Without a parameter, null shows as an empty string.
                    return parameter as string ?? string.Empty;
                }
                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                // An empty text box writes null back to the source, not an empty string.
                var result = string.IsNullOrEmpty(value as string) ? null : (string)value;

                // For non-string source types, the text is parsed back with the invariant culture,
                // which mirrors the forward conversion. Null is returned as it is, without
                // parsing.
                if (!typeof(string).IsAssignableFrom(targetType) && result != null)
                {
                    return SerializationHelpers.FromInvariantString(result, targetType);
                }
                return result;
            }
        }
    }

    /// <summary>
    ///    An converter to convert null values to False and else to True.
    /// </summary>
    public sealed class NullToBool : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null into False and else to True. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : NullToValueBase<bool>
        {
            public Converter() : base(true, false)
            {
            }
        }
    }

    /// <summary>
    ///     An converter to convert a null object to an opacity of 0 and else to 1.
    /// </summary>
    public sealed class NullToOpacity : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null into 0 and else to 1. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : NullToValueBase<double>
        {
            public Converter() : base(1, 0)
            {
            }
        }
    }

    /// <summary>
    ///     An converter to convert a null object to Collapsed and else to the passed Visibility.
    ///     Visibility.Visible will be used by default. Dependending on the optinal string parameter "negate"
    ///     the returned result may be swaped. Thus passed Visibility.Visible is returned only for null objects and
    ///     Collapsed for all other objects.
    /// </summary>
    public sealed class NullToVisibilityCollapsed : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null into Collapsed and else to Visible. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : NullToValueBase<Visibility>
        {
            public Converter() : base(Visibility.Visible, Visibility.Collapsed)
            {
            }
        }
    }

    /// <summary>  An converter to convert a null object to Hidden and else to the passed Visibility. </summary>
    public sealed class NullToVisibilityHidden : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts null into hidden and else to Visible. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : NullToValueBase<Visibility>
        {
            public Converter() : base(Visibility.Visible, Visibility.Hidden)
            {
            }
        }
    }

    /// <summary>
    ///     An converter to convert a Vector3 of the type <code>System.Numerics</code> to
    ///     a 3D-Vector of the type <code>System.Windows.Media.Media3D</code>.
    /// </summary>
    public sealed class NumericsVector3ToMediaVector3d : MarkupExtension
    {
        private static Converter _Converter = null;

        /// <summary>
        ///     When implemented in a derived class, returns an object that is set as the value of the
        ///     target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider"> Object that can provide services for the markup extension.  </param>
        /// <returns> The object value to set on the property where the extension is applied.  </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // This returns the same shared instance that Instance exposes.
            return _Converter ?? (_Converter = new Converter());
        }


        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object  Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                Vector3 numericsVector3;

                if (value != DependencyProperty.UnsetValue && value is Vector3 m)
                {
                    numericsVector3 = m;
                }
                else
                {
                    return Binding.DoNothing;
                }

                return new System.Windows.Media.Media3D.Vector3D(numericsVector3.X, numericsVector3.Y, numericsVector3.Z);
            }

            public object  ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                System.Windows.Media.Media3D.Vector3D point3D;

                if (value != DependencyProperty.UnsetValue && value is System.Windows.Media.Media3D.Vector3D point)
                {
                    point3D = point;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // Media3D components are doubles and Numerics components are floats, so precision
                // narrows on the way back. For example, 0.1 becomes the nearest float, about
                // 0.100000001.
                return new System.Numerics.Vector3((float)point3D.X, (float)point3D.Y, (float)point3D.Z);
            }
        }
    }

    /// <summary>   A converter to convert a boolean value to its negated value. </summary>
    [Obsolete("No longer supported. (Support ends with Version 14.00)", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class BoolNegation : MarkupExtension
    {
        private static Converter _Converter;
        
        /// <summary> Provides a converter that negates its input. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The exact runtime type must be bool. Null or any other type leaves the target
                // unchanged.
                if (value == null || value == DependencyProperty.UnsetValue || value.GetType() != typeof(bool))
                {
                    return Binding.DoNothing;
                }

                return !(bool)value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || value == DependencyProperty.UnsetValue || value.GetType() != typeof(bool))
                {
                    return Binding.DoNothing;
                }

                return !(bool)value;
            }
        }
    }

    /// <summary>   A converter to convert an double value to a double of GridLength. </summary>
    [Obsolete("No longer supported. (Support ends with Version 14.00)", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DoubleToGridLength : MarkupExtension
    {
        private static Converter _Converter;
        
        /// <summary> Provides a converter that converts a double to a double of GridLength. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double d;

                if (value is double t)
                {
                    d = t;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // A plain double becomes a pixel-sized GridLength, for example 40.0 gives 40
                // pixels.
                return new GridLength(d);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                GridLength g;

                if (value is GridLength gridLength)
                {
                    g = gridLength;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // Only the numeric part is returned, so Auto and star lengths lose their unit
                // type.
                return g.Value;
            }
        }
    }


    /// <summary>   A converter to convert a GridLength value to a double of value. </summary>
    [Obsolete("No longer supported. (Support ends with Version 14.00)", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class GridLengthToDouble : MarkupExtension
    {
        private static Converter _Converter;
        
        /// <summary>  Provides a converter that converts GridLength to double of its value. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                GridLength g;

                if (value != DependencyProperty.UnsetValue && value is GridLength gridLength)
                {
                    g = gridLength;
                } 
                else 
                {
                    return Binding.DoNothing;
                }

                // Only pixel lengths have a meaningful double value. Auto and star lengths leave
                // the target unchanged.
                return g.IsAbsolute ? g.Value : Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double d;
                
                if (value is double t)
                {
                    d = t;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // The double is written back as a pixel length.
                return new GridLength(d);
            }
        }
    }

    /// <summary>   A converter to perform a value comparison on a value and parameter: value less or equal parameter:value. </summary>
    public class IsSmallerEqualThanParameter : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that checks whether value is smaller or equal than parameter (value is int or double; parameter is int, double or string). </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The value must be a boxed int or double. The parameter must be an int, a double
                // or a string. Anything else, null included, leaves the target unchanged.
                if (value == null || value == DependencyProperty.UnsetValue
                    || (
                        (value.GetType() != typeof(double) && value.GetType() != typeof(int))
                        || (parameter == null || parameter == DependencyProperty.UnsetValue || (parameter.GetType() != typeof(double) && parameter.GetType() != typeof(int) && parameter.GetType() != typeof(string)))
                    )
                )
                {
                    return Binding.DoNothing;
                }

                var p = parameter as string;
                // A blank or whitespace string parameter counts as "no limit met" and gives false,
                // not DoNothing.
                if (string.IsNullOrWhiteSpace(p) && p != null)
                {
                    return false;
                }

                // A boxed int cannot be unboxed straight to double, so it is read as int? first
                // and then widened. For example, 5 becomes 5.0.
                double val = value as int? ?? (double)value;
                // String parameters from XAML are parsed with the invariant culture, so "2.5"
                // always uses a dot as the decimal separator.
                double sub = p == null
                    ? (parameter as int? ?? (double)parameter)
                    : double.Parse(p, CultureInfo.InvariantCulture);

                // This is an inclusive comparison, so 3 with the parameter "3" gives true.
                return val <= sub;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>   A converter to perform a value comparison: value less than parameter (value is int or double; parameter is int, double or string). </summary>
    public class IsSmallerThanParameter : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that checks whether value is smaller than parameter (value is int or double; parameter is int, double or string). </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || value == DependencyProperty.UnsetValue
                    || (
                        (value.GetType() != typeof(double) && value.GetType() != typeof(int))
                        || (parameter == null || parameter == DependencyProperty.UnsetValue || (parameter.GetType() != typeof(double) && parameter.GetType() != typeof(int) && parameter.GetType() != typeof(string)))
                    )
                )
                {
                    return Binding.DoNothing;
                }

                // Same parameter handling as IsSmallerEqualThanParameter.
                var p = parameter as string;
                if (string.IsNullOrWhiteSpace(p) && p != null)
                {
                    return false;
                }

                // The boxed int is widened through int?, as in the comparison above.
                double val = value as int? ?? (double)value;
                double sub = p == null
                    ? (parameter as int? ?? (double)parameter)
                    : double.Parse(p, CultureInfo.InvariantCulture);

                // This is a strict comparison, so 3 with the parameter "3" gives false.
                return val < sub;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>   A converter to perform a value comparison: value less than parameter (value is integer, double, decimal; parameter is value). </summary>
    public class IsSmallerThan : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that checks whether value is smaller than parameter (value is int, double or decimal; parameter is int, double or decimal). </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (     values == null 
                      || values == DependencyProperty.UnsetValue
                      || values.Length != 2)
                {
                    return Binding.DoNothing;
                }

                // The double comparison is tried first. System.Convert accepts numeric types and
                // numeric strings, and strings are read with the invariant culture.
                try
                {
                    double val = System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                    double par = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);

                    return val < par;
                }
                catch (InvalidCastException) { }
                catch (OverflowException) { }
                catch (FormatException) { }

                // This is reached only when the double conversion throws. The same pair is then
                // tried as decimals before giving up.
                try
                {
                    decimal val = System.Convert.ToDecimal(values[0], CultureInfo.InvariantCulture);
                    decimal par = System.Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);

                    return val < par;
                }
                catch (InvalidCastException) { }
                catch (OverflowException) { }
                catch (FormatException) { }

                // If neither numeric form fits, the target keeps its current value.
                return Binding.DoNothing;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary> A converter to convert a set of double values to the multiplied value. </summary>
    public class MultiplyValues : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that multipies values. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }


        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get {  return _Converter ?? (_Converter = new Converter());  }
        }

        /// <summary> A converter to convert a set of double values to the multiplied value. </summary>
        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // If any binding is still unset, the target is not updated, so no partial product
                // is shown.
                if (values == null || values == DependencyProperty.UnsetValue || values.Any(i => i == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                // Only boxed doubles take part and all other values are skipped. For example,
                // [2.0, 3, 0.5] gives 1.0, because the int 3 is ignored. With no doubles at all,
                // the result is the seed 1.0.
                return values
                    .OfType<double>()
                    .Aggregate(1.0, (current, t) => current * t);
            }
   
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary> A converter to convert a set of boolean values to their logical conjunction. </summary>
    public class LogicalAnd : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that performs a logical and. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
    
        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get {  return _Converter ?? (_Converter = new Converter());  }
        }

        /// <summary> A converter to convert a set of boolean values to their logical conjunction. </summary>
        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // No inputs give false, and this is returned before "negate" is applied.
                if (values == null || values.Length == 0)
                {
                    return false;
                }
                // If any source is unset, the target is not updated.
                if (values == DependencyProperty.UnsetValue || values.Any(i => i == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                bool res;
                try
                {
                    // Null entries count as false. A non-bool entry makes the cast throw, which is
                    // handled below.
                    res = values.Cast<bool?>().All(v => v.GetValueOrDefault());
                }
                catch (InvalidCastException)
                {
                    // Any non-boolean entry makes the whole conjunction false. "Negate" is still
                    // applied afterwards.
                    res = false;
                }

                // Only the exact string "negate" inverts the result.
                return parameter as string == "negate" ? !res : res;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary> A converter to convert a set of boolean values to their logical disjunction. </summary>
    public class LogicalOr : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that performs a logical or. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get {  return _Converter ?? (_Converter = new Converter());  }
        }

        /// <summary> A converter to convert a set of boolean values to their logical disjunction. </summary>
        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // No inputs give false, and this is returned before "negate" is applied.
                if (values == null || values.Length == 0)
                {
                    return false;
                }
                // If any source is unset, the target is not updated.
                if (values == DependencyProperty.UnsetValue || values.Any(i => i == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                bool res;
                try
                {
                    // Null entries count as false, so at least one true entry is needed for true.
                    res = values.Cast<bool?>().Any(v => v.GetValueOrDefault());
                }
                catch (InvalidCastException)
                {
                    // A non-boolean entry makes the result false even if an earlier entry was
                    // true. "Negate" is still applied afterwards.
                    res = false;
                }

                return parameter as string == "negate" ? !res : res;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary> A converter to find the right brush for a layer definition. </summary>
    public class LayerToBrush : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provide a converter that finds the right brush for a layer. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IMultiValueConverter Instance
        {
            get {  return _Converter ?? (_Converter = new Converter());  }
        }

        class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // The first value must be a layer enum and the second a colour scheme. Extra
                // values beyond two are ignored.
                if (values == DependencyProperty.UnsetValue || values == null || values.Length < 2 ||
                    values.Any(i => i == DependencyProperty.UnsetValue) ||
                    !(values[0] is Enum layer) ||
                    !(values[1] is EUIColorScheme))
                {
                    return Binding.DoNothing;
                }

                var scheme      = (EUIColorScheme)values[1];
                // This is the default when no layer state is given as the converter parameter.
                var layerState  = EUILayerState.Enabled;

                // The parameter takes effect only if it is a boxed EUILayerState. A string from
                // XAML is ignored and the default stays in use.
                if (parameter is EUILayerState)
                {
                    layerState = (EUILayerState)parameter;
                }

                // Null is returned when the layer has no appearance of type UILayerAppearance.
                // Otherwise the brush is looked up by scheme and state.
                return (((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(layer) as UILayerAppearance)?[scheme, layerState];
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
