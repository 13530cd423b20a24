/*
 * Supplies WPF binding converters exposed as markup extensions, so XAML can use each one directly
 * inside a Binding or MultiBinding. Each extension keeps one converter in a private static field.
 * That converter is created on the first ProvideValue or Instance request and handed to every
 * later use; none of the converters keep per-call state in fields. The converters pick a value by
 * bit-flag keys, flatten a nullable bool, cut a string at its first line break, build list-item
 * automation ids, format property error info, and negate, add, scale or build Thickness values.
 * Most of them answer unusable input with Binding.DoNothing, which leaves the target property
 * unchanged, and most reject ConvertBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using Zenlelio.WELVIREL.UI.Windows.Properties;
using System.ComponentModel;


namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
  //----------------------------------------------------------------
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 15.00)")]
  public class SwitchWith2Keys : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // XAML use goes through Instance, so markup and code share the same converter object.
      return Instance;
    }

    // ---------------------------------------------------------------
    public static IMultiValueConverter Instance
    {
      // Created on first access and kept in _Converter for all later calls.
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsable(EditorBrowsableState.Never)]
    class Converter : IMultiValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // The minimum is two flag values plus one key/result pair. The length must also be even,
        // because after the two flags the values come in key/result pairs.
        int minValueCount = 4;
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((values == DependencyProperty.UnsetValue) || (values == null) || (values.Length < minValueCount) || ((values.Length % 2) != 0) ||
            values.Any(i => i == DependencyProperty.UnsetValue))
        {
          return Binding.DoNothing;
        }

        // Collects the values to parse as integers: values[0] and values[1] (the flags), then
        // every even index from 2 on (values[2], values[4], ...), which are the pair keys. The odd
        // positions from 3 on are results and are never parsed. For six values this picks indices
        // 0, 1, 2 and 4.
        List<object> keyList = values.Take(2).Concat(values.Skip(minValueCount - 2).Where((o, i) => { return ((i % 2 == 0)); })).ToList();
        List<int> valueList = new List<int>();
        foreach (object rawValue in keyList)
        {
          try
          {
            // A boxed int is taken as is; anything else goes through Convert.ToInt32, so a numeric
            // string or other IConvertible also works, and a null value becomes 0. Values that
            // cannot convert are skipped here and caught by the count check below.
            valueList.Add(rawValue as int? ?? System.Convert.ToInt32(rawValue));
          }
          catch (InvalidCastException)
          {
            // Ignore value
          }
          catch (OverflowException)
          {
            // Ignore value
          }
          catch (FormatException)
          {
            // Ignore value
          }
        }

        // A skipped key leaves valueList shorter than keyList, which would shift every key against
        // its result, so the conversion gives up instead.
        if (valueList.Count != keyList.Count)
        {
          // Something is wrong
          return Binding.DoNothing;
        }

        // valueList[2] holds the key of the first pair (values[2]); each loop step moves one key
        // forward while i moves two values forward to that key's result.
        int oldRFIndex = 2;
        // The two flag values are merged, so a key matches when each of its bits is set in either
        // flag.
        int flags = valueList[0] | valueList[1];
        // i visits only odd positions, and the even-length check keeps the last one in range.
        for (int i = 3; i < values.Length; i += 2)
        {
          // A key matches when all its bits are in flags, and the first matching pair wins, so
          // order in the MultiBinding sets priority. Example: values 1, 4, 5, "A", 2, "B" give
          // flags 5; key 5 needs bits 1 and 4, both set, so "A" is returned, while key 2 would not
          // match. A key of 0 always matches and so acts as a catch-all when placed last.
          if ((flags & valueList[oldRFIndex]) == valueList[oldRFIndex])
          {
            // take this one
            return values[i];
          }
          ++oldRFIndex;
        }

        // This should not happen
        return DependencyProperty.UnsetValue;
      }

      //----------------------------------------------------------------
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        // One-way only: the chosen result cannot be mapped back to flags and keys.
        throw new NotSupportedException();
      }

    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public sealed class NullableBoolToBool : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    /// <summary>
    /// Same cached converter that ProvideValue hands to XAML.
    /// </summary>
    public static IValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new NullableBoolToBool.Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == null) || (value == DependencyProperty.UnsetValue))
        {
          // Null is not mapped to false; the target keeps its current value.
          return Binding.DoNothing;
        }

        // `as bool?` yields null for any non-bool value, so a string or number becomes false
        // rather than an error; true and false pass through unchanged.
        return (value as bool?).GetValueOrDefault();
      }

      //----------------------------------------------------------------
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Only an exact bool is written back; any other target value leaves the source untouched.
        if ((value == null) || (value == DependencyProperty.UnsetValue) || value.GetType() != typeof(bool))
        {
          return Binding.DoNothing;
        }

        return (bool)value;
      }

    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public sealed class MultiLineToSingleLineString : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // This extension has no Instance property, so the converter is reachable only through
      // markup.
      return _Converter ?? (_Converter = new MultiLineToSingleLineString.Converter());
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        string s = value as string;
        // A null value clears the target; any other value that is not a string leaves it
        // unchanged.
        if (s != null)
        {
          // Only a CRLF pair ends the first line; a lone \n or \r does not, so such strings come
          // through whole. Example: "Total\r\nDetails" gives "Total", while "a\nb" stays "a\nb".
          int crlfIndex = s.IndexOf("\r\n", StringComparison.InvariantCulture);
          if (crlfIndex >= 0)
          {
            return s.Substring(0, crlfIndex);
          }
          else
          {
            return s;
          }
        }

        // All value objects must have been carried to the TargetType parameter.
        return value == null ? null : Binding.DoNothing;
      }

      //----------------------------------------------------------------
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }
    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public class ListItemAutomationId : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    public static IMultiValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IMultiValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {

        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((values == DependencyProperty.UnsetValue) || (values == null) || (values.Length < 3) ||
            values.Any(i => i == DependencyProperty.UnsetValue))
        {
          // At least three values are needed: the source list, the item's model and the model
          // attached to the list item. Any further values are id parts.
          return Binding.DoNothing;
        }

        // The model object from which the items control binding list object has been created.
        if (values[0] == null)
        {
          // Without the list no index can be found, so the conversion gives up.
          return Binding.DoNothing;
        }

        // An IList is used directly; any other IEnumerable is copied to a new list on each call,
        // which costs a full enumeration every time. A value that is neither leads to DoNothing.
        IList unboundModelItemList = values[0] as IList ?? (values[0] as IEnumerable)?.Cast<object>().ToList();
        if (unboundModelItemList == null)
        {
          return Binding.DoNothing;
        }

        // The model object from which the list item (list view item) object has been created.
        object modelItem = values[1];

        // The model object attached to the list item (list view item).
        object boundModelItem = values[2];

        // In case the bound model item implements IUIAutomationId, we clearly take the automation id as provided by the model item.
        IUIAutomationId modelAutomationIdMethod = modelItem as IUIAutomationId;
        // A model that supplies its own non-null id wins outright, and the parameter, the extra
        // values and the list position are then ignored.
        if (modelAutomationIdMethod?.AutomationId != null)
        {
          return modelAutomationIdMethod.AutomationId;
        }

        // Concatenate all parameter strings.
        string parameterString = (parameter?.ToString()) ?? string.Empty;
        // The id prefix is the parameter text followed by each non-null extra value in invariant
        // form, in binding order; null extras are skipped. Example: parameter "Row", extra values
        // "_" and null, and index 2 give "Row_2".
        string combinedString = parameterString;
        for (int i = 3; i < values.Length; ++i)
        {
          if (values[i] != null)
          {
            combinedString += System.Convert.ToString(values[i], CultureInfo.InvariantCulture);
          }
        }

        // The lookup uses the list's own IndexOf, so that list's idea of equality decides the
        // position; with the copied list, duplicates resolve to the first equal entry.
        int itemIndex = unboundModelItemList.IndexOf(modelItem);
        // If the item's own model is not in the list, the model attached to the list item is tried
        // instead.
        if (itemIndex < 0)
        {
          // Try now the attached list model.
          itemIndex = unboundModelItemList.IndexOf(boundModelItem);
        }
        // When neither model is found an empty id is returned, not DoNothing, so the target is
        // overwritten with an empty string.
        if (itemIndex < 0)
        {
          // unexpected model
          return "";
        }

        // Format list idem index and save it as automation id.
        return combinedString + itemIndex.ToString();
      }

      //----------------------------------------------------------------
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public class IUIPropertyErrorInfoToString : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      // No Instance property here; only markup can reach this converter.
      return _Converter ?? (_Converter = new Converter());
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // Check against ValidationError, which happens with use of UpdateTargetData method.
        IUIPropertyErrorInfo errorInfo = value as IUIPropertyErrorInfo ??
                                         (value as ValidationError)?.ErrorContent as IUIPropertyErrorInfo;

        // Only the exact, case-sensitive text "Caption" selects caption mode; any other parameter,
        // or none, returns the message text.
        string param = parameter?.ToString();
        if (param != null && param == "Caption")
        {
          // Without error info the caption falls back to the resource text, so even a plain string
          // value gets the generic caption.
          string errorCaption = errorInfo != null ? errorInfo.Caption : Zenlelio.WELVIREL.UI.Windows.Properties.Resources.IUIPropertyErrorInfoError;
          if (string.IsNullOrEmpty(errorCaption))
          {
            // An empty caption leaves the target unchanged instead of showing a bare ": ".
            return Binding.DoNothing;
          }

          // Example: caption "Name" becomes "NAME: ", upper-cased by the rules of the current
          // culture.
          return errorCaption.ToUpper(CultureInfo.CurrentCulture) + ": ";
        }

        // Without error info, a ValidationError shows its ErrorContent (or the resource text), any
        // other value shows its own string form, and null stays null.
        if (errorInfo == null && value is ValidationError validationError)
          return validationError.ErrorContent?.ToString() ?? Zenlelio.WELVIREL.UI.Windows.Properties.Resources.IUIPropertyErrorInfoError;
        // With error info its Text is returned as is, so a null Text gives a null result.
        return errorInfo != null ? errorInfo.Text : (value?.ToString());
      }

      //----------------------------------------------------------------
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public sealed class ThicknessNegation : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    public static IValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == null) || (value == DependencyProperty.UnsetValue) || value.GetType() != typeof(Thickness))
        {
          // Only an exact Thickness is accepted; a value of any other type leaves the target
          // unchanged.
          return Binding.DoNothing;
        }
        // Scaling factor
        var scale = new Thickness(1);
        // A non-blank string parameter replaces the default scale of 1 on every side; a parameter
        // that is not a string is ignored.
        var otherThickness = parameter as string;
        if (!String.IsNullOrWhiteSpace(otherThickness))
        {
          // SerializationHelpers converts the parameter string, and the resulting Thickness gives
          // a separate factor for each side.
          scale = SerializationHelpers.FromInvariantString<Thickness>(otherThickness);
        }

        var thickness = (Thickness)value;

        // Each side is multiplied by its own factor and negated. Example: value 2,4,6,8 with no
        // parameter gives -2,-4,-6,-8; with a factor of 0.5 on every side it gives -1,-2,-3,-4.
        return new Thickness(-scale.Left * thickness.Left, -scale.Top * thickness.Top, -scale.Right * thickness.Right, -scale.Bottom * thickness.Bottom);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // ConvertBack repeats the same negation, so a round trip restores the source only where a
        // scale side is 1 or -1; other sides come back multiplied by the square of their factor.
        return Convert(value, targetType, parameter, culture);
      }
    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public sealed class ThicknessAddition : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    public static IValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == null) || (value == DependencyProperty.UnsetValue) || value.GetType() != typeof(Thickness))
        {
          return Binding.DoNothing;
        }
        var paramter = parameter as string;
        // A blank or non-string parameter adds nothing, so the value passes through unchanged.
        var scale = String.IsNullOrWhiteSpace(paramter)
                        ? new Thickness(0)
                        : SerializationHelpers.FromInvariantString<Thickness>(paramter);

        var thickness = (Thickness)value;
        // Each side gets its own offset from the parameter. Example: value 10,10,10,10 with a
        // parameter that yields 1,2,3,4 gives 11,12,13,14.
        return new Thickness(thickness.Left + scale.Left, scale.Top + thickness.Top, thickness.Right + scale.Right, scale.Bottom + thickness.Bottom);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // ConvertBack subtracts the parameter, so a round trip gives back the original.
        if ((value == null) || (value == DependencyProperty.UnsetValue) || value.GetType() != typeof(Thickness))
        {
          return Binding.DoNothing;
        }
        var paramter = parameter as string;
        var scale = String.IsNullOrWhiteSpace(paramter)
                        ? new Thickness(0)
                        : SerializationHelpers.FromInvariantString<Thickness>(paramter);

        var thickness = (Thickness)value;
        // With that same parameter, 11,12,13,14 comes back as 10,10,10,10.
        return new Thickness(thickness.Left - scale.Left, thickness.Top - scale.Top, thickness.Right - scale.Right, thickness.Bottom - scale.Bottom);
      }
    }
  }



  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public class IntegerToUniformThickness : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    public static IValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == null) || (value == DependencyProperty.UnsetValue))
        {
          return Binding.DoNothing;
        }
        // Any IConvertible value is accepted, not just integers. No culture is passed, so a string
        // parses with the current culture. A value that cannot convert throws out of the
        // converter, because nothing here catches the exception.
        var thickness = System.Convert.ToDouble(value);

        // Example: 3 gives a Thickness of 3 on all four sides.
        return new Thickness(thickness);
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }
    }
  }


  //----------------------------------------------------------------
  [EditorBrowsableAttribute(EditorBrowsableState.Never)]
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public class IsTypeEqualToParameterType : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return _Converter ?? (_Converter = new Converter());
    }

    //----------------------------------------------------------------
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    class Converter : IValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == null) ||
            (value == DependencyProperty.UnsetValue) ||
            (parameter == DependencyProperty.UnsetValue))
        {
          return Binding.DoNothing;
        }

        // This is an exact type test, so a value of a derived type gives false. The parameter is
        // cast to Type: a null parameter yields false, and a parameter of any other kind throws.
        return (value.GetType() == (Type)parameter);
      }

      //----------------------------------------------------------------
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

    }

  }


  //----------------------------------------------------------------
  [Obsolete("No longer supported. (Support ends with Version 14.00)")]
  public class ThicknessCreator : MarkupExtension
  {
    //----------------------------------------------------------------
    private static Converter _Converter = null;
    // ---------------------------------------------------------------
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return Instance;
    }
    /// <summary>
    /// Declared as IValueConverter, but the object also implements IMultiValueConverter, so the
    /// same instance from ProvideValue serves both a Binding and a MultiBinding.
    /// </summary>
    public static IValueConverter Instance
    {
      get { return _Converter ?? (_Converter = new Converter()); }
    }

    //----------------------------------------------------------------
    class Converter : IValueConverter, IMultiValueConverter
    {

      // ---------------------------------------------------------------
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((value == DependencyProperty.UnsetValue) ||
            (parameter == DependencyProperty.UnsetValue))
        {
          return Binding.DoNothing;
        }

        // A missing or unrecognised value counts as zero on all sides, and a missing parameter as
        // a factor of 1, so with no parameter the value itself comes back as a Thickness.
        Thickness baseValue = GetThicknessValue(value) ?? new Thickness(0);
        Thickness scaleValue = GetThicknessValue(parameter) ?? new Thickness(1);

        // Sides are multiplied pairwise. Example: a double value 4 with a parameter Thickness of
        // 1,0,1,0 gives 4,0,4,0.
        return new Thickness(baseValue.Left * scaleValue.Left, baseValue.Top * scaleValue.Top,
                             baseValue.Right * scaleValue.Right, baseValue.Bottom * scaleValue.Bottom);
      }

      //----------------------------------------------------------------
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

      //----------------------------------------------------------------
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // All values are binding results which can be null.

        // All value objects must have been carried to the TargetType parameter.
        if ((values == DependencyProperty.UnsetValue) ||
            (parameter == DependencyProperty.UnsetValue) ||
            (values.Length != 4))
        {
          // Exactly four values are required, in the order left, top, right, bottom.
          return Binding.DoNothing;
        }

        // A side that is null, blank or of an unhandled type becomes 0. Example: values 1.0, "2",
        // null, 4.0 with no parameter give 1,2,0,4.
        double left = GetDoubleValue(values[0]) ?? 0;
        double top = GetDoubleValue(values[1]) ?? 0;
        double right = GetDoubleValue(values[2]) ?? 0;
        double bottom = GetDoubleValue(values[3]) ?? 0;
        Thickness baseValue = new Thickness(left, top, right, bottom);

        // The parameter scales the four sides the same way as in the single-value Convert.
        Thickness scaleValue = GetThicknessValue(parameter) ?? new Thickness(1);

        return new Thickness(baseValue.Left * scaleValue.Left, baseValue.Top * scaleValue.Top,
                             baseValue.Right * scaleValue.Right, baseValue.Bottom * scaleValue.Bottom);
      }

      //----------------------------------------------------------------
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

      //----------------------------------------------------------------
      private static double? GetDoubleValue(object value)
      {
        // Only a boxed double or a string is handled; a boxed int or other numeric type returns
        // null and so counts as missing.
        if (value is double) return (double)value;
        string s = value as string;
        if (string.IsNullOrWhiteSpace(s))
          return null;
        // The double TypeConverter parses with the invariant culture, so "1.5" reads the same
        // under every culture.
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(double));
        object r = converter.ConvertFromInvariantString(s);
        // A converter result that is not a double is treated as missing.
        if (r is double) return (double)r;
        return null;
      }

      //----------------------------------------------------------------
      private static Thickness? GetThicknessValue(object value)
      {
        // Accepts a Thickness as is, a double as a uniform thickness, or a string parsed by the
        // Thickness TypeConverter in the invariant culture. Anything else, including an int,
        // yields null, and the caller then applies its default.
        if (value is Thickness) return (Thickness)value;
        if (value is double) return new Thickness((double)value);
        string s = value as string;
        if (string.IsNullOrWhiteSpace(s))
          return null;
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(Thickness));
        object r = converter.ConvertFromInvariantString(s);
        if (r is Thickness) return (Thickness)r;
        return null;
      }

    }
  }


  //----------------------------------------------------------------
  [Obsolete("No longer supported. (Support ends with Version 15.00)")]
  public class UIVisualFocusParameter
  {
    /// <summary>
    /// A plain settable pair with no checks or defaults, so either property may hold null.
    /// </summary>
    public string Key { get; set; }
    public object Value { get; set; }
  }
}
