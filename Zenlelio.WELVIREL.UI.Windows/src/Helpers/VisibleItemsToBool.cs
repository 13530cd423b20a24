using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// Determines if an item is the only visible item within an item collection.
   /// </summary>
   [Obsolete("No longer supported. (Support ends with Version 14.00)")]
   public class VisibleItemsToBool : MarkupExtension
   {
      #region class Converter : IMultiValueConverter
      /// <remarks>
      /// Marked private to prevent inadvertent inheritance.
      /// </remarks>
      private class Converter : IMultiValueConverter
      {
         #region interface IMultiValueConverter

         /// <param name="parameter">"negate" or null</param>
         public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
         {
            #region Parameter Validation
            // Required: values[0] is the ItemCollection and values[1] the item being tested. At
            // least one more binding is needed, whose change triggers re-evaluation. Fewer than
            // three values give false.
            if (values == null ||
                values.Length < 3)
            {
               // input array can't be null
               // we need an ItemCollection
               // we need the wanted itemContainer
               // we need at least one property we bind to 
               return false;
            }
            #endregion
            // An unset binding or a non-ItemCollection leaves the target unchanged instead of
            // guessing.
            if (values == DependencyProperty.UnsetValue ||
                values.Any(i => i == DependencyProperty.UnsetValue) ||
                values[0] as ItemCollection == null)
            {
               return Binding.DoNothing;
            }

            var addThickness = false;
            // count visible visibleItems
            var itemsCollection = values[0] as ItemCollection;

            var visibleItems = ItemToThicknessHelper.GetVisibleItems<object>(itemsCollection, IsVisible);

            // values[3] is optional. When it is present but not a bool, it becomes null, which
            // fails the == false test below and yields false.
            var showOnlyWhenSingle = values.Length > 3 ? values[3] as bool? : false;

            // check if the wanted ItemContainer is the only visible one
            if (showOnlyWhenSingle == false &&
                visibleItems.Count == 1 &&
                object.Equals(visibleItems[0], values[1]))
            {
               // True only when exactly one item is visible and it is the item in values[1].
               addThickness = true;
            }

            // "negate" inverts the result, including the case of a missing values[3].
            if (parameter as string == "negate")
            {
               return !addThickness;
            }

            return addThickness;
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

      #region helper methods

      /// <summary>
      /// An item counts as visible when neither test applies against it. For example, a plain
      /// object with neither interface is visible.
      /// </summary>
      private static bool IsVisible(object item)
      {
         var hideable = item as IUIHideableItem;
         var fw = item as FrameworkElement;
         if (hideable != null &&
             fw != null)
         {
            return hideable.IsHidden == false &&
                   fw.Visibility == Visibility.Visible;
         }
         else if(hideable != null)
         {
            return hideable.IsHidden == false;
         }
         else
         {
            return fw == null || fw.Visibility == Visibility.Visible;
         }
      }
      #endregion
      #region Instance
      public static IMultiValueConverter Instance => _Converter ?? (_Converter = new Converter());
      #endregion
   }
}
