using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// This converter returns a value from a list of values based on a key.
   /// </summary>
   public class Switch : MarkupExtension
   {
      #region class Converter : IMultiValueConverter
      /// <remarks>
      /// Marked private to prevent inadvertent inheritance.
      /// </remarks>
      private class Converter : IMultiValueConverter
      {
         #region interface IMultiValueConverter

         /// <summary>
         /// Layout: values[0] is the key, then criterion/result pairs. The length must be odd and
         /// at least 3. For example, [k, a, x, b, y] returns x if k equals a, y if k equals b, and
         /// otherwise UnsetValue.
         /// </summary>
         public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
         {
            #region Parameter Validation
            if (values == DependencyProperty.UnsetValue ||
                values == null ||
                values.Length < 3 ||
                values.Length % 2 == 0 ||
                values.Any(i => i == DependencyProperty.UnsetValue))
            {
               return Binding.DoNothing;
            }
            #endregion

            #region Convert such that values are taken as flag values [ op(value0 == value1: returnvalue), op(value0 == value3: returnvalue), op(value0 == value5: returnvalue),...]

            // check whether conversion should happen
            System.Collections.Generic.List<int>? castedValues = null;
            // In "bitwise" mode, the key and each criterion are turned into ints. A pair matches
            // when every bit of the criterion is set in the key. For example, key 6 with criterion
            // 4 matches, since 6 & 4 == 4.
            if (parameter as string == "bitwise")
            {
               var bitMaskObjects = values.Take(1)
                                     // every second value is a switch key/criteria => convert these to int
                                     //      Switch(value[0], "bitwise", value0, returnvalue,...) 
                                     // <=>  Switch(value[0], value0, returnvalue, ...) #i.e. we convert keys
                                     .Concat(values.Skip(1).Where((o, index) => index % 2 == 0)).ToList();


               // fill converted temp collection with values
               castedValues = new System.Collections.Generic.List<int>();
               foreach (var o in bitMaskObjects)
               {
                  try
                  {
                     // Casting directly avoids boxing overhead for ints. Other values go through
                     // Convert.ToInt32, and enums and numeric strings work that way.
                     castedValues.Add(o as int? ?? System.Convert.ToInt32(o));
                  }
                  catch (InvalidCastException)
                  {
                     // ignore and discard container
                  }
                  catch (OverflowException)
                  {
                     // ignore and discard container
                  }
                  catch (FormatException)
                  {
                     // ignore and discard container
                  }
               }

               // if not all could be converted clear list
               if (castedValues.Count != bitMaskObjects.Count)
               {
                  // If any conversion fails, bitwise mode is dropped entirely and plain equality
                  // is used instead.
                  castedValues = null;
               }
            }
            #endregion
            // if conversion didn't happen, just do normal
            // i.e. from values.Length == 2 onwards: values.Length == 3 means there's 1 criteria
            var flagPosition = 1;
            // The first match in order wins. In bitwise mode a criterion of 0 always matches, so
            // put it last.
            for (var i = 1; i < values.Length - 1; i += 2)
            {
               // flag
               if (castedValues != null)
               {
                  // binary flag AND - i.e. item should have the flag set
                  if ((castedValues[0] & castedValues[flagPosition]) == castedValues[flagPosition])
                  {
                     // value a & ~value b == 0 where  value b == value a
                     return values[i + 1];
                  }
               }
               // switch
               else if (object.Equals(values[0], values[i]))
               {
                  return values[i + 1];
               }
               // castedValues holds only the key and the criteria, so flagPosition steps by one
               // while i steps by two.
               flagPosition++;
            }
            // return value not set
            return DependencyProperty.UnsetValue;
         }

         public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
         {
            throw new NotImplementedException();
         }
         #endregion
      }

      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return Instance;
      }
      #region Instance
      public static IMultiValueConverter Instance => _Converter ?? (_Converter = new Converter());
      #endregion
   }
}
