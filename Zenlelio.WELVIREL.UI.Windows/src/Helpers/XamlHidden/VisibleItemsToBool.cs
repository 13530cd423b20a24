/*
 * Decides whether a given item is the only visible entry in a list, for use in multi-bindings.
 * values[0] is the list, values[1] is the item, and an optional values[3] is a bool. The shared
 * converter filters the list with IsVisible and compares the single remaining entry with the item.
 * A "negate" parameter inverts the answer.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
  /// <summary>
  /// Converts a list of items and an item to a bool, telling whether the item is the only visible one. This Method
  /// does not work for converting back.
  /// </summary>
  public class VisibleItemsToBool : MarkupExtension
  {
    #region Private members

    private static Converter _Converter;

    #endregion


    #region Private methods

    /// <summary>
    /// An item that is both hideable and a FrameworkElement must be unhidden and Visible. Hidden
    /// and Collapsed both count as invisible, and items of neither kind always count as visible.
    /// </summary>
    private static bool IsVisible(object item)
    {
      IUIHideableItem i    = item as IUIHideableItem;
      FrameworkElement elem = item as FrameworkElement;

      if (i != null && elem != null)
      {
        return !i.IsHidden && elem.Visibility == Visibility.Visible;
      }

      if (i != null)
      {
        return !i.IsHidden;
      }

      if (elem != null)
      {
        return elem.Visibility == Visibility.Visible;
      }

      return true;
    } /* IsVisible */

    #endregion


    #region Public properties

    /// <summary>
    /// Gets the <see cref="IMultiValueConverter" /> instance.
    /// </summary>
    public static IMultiValueConverter Instance => _Converter ??= new Converter();

    #endregion


    #region Interface implementations

    #region MarkupExtension

    /// <inheritdoc />
    public override object ProvideValue(IServiceProvider serviceProvider) => Instance;

    #endregion

    #endregion


    #region Private helper classes

    #region Converter

    private class Converter : IMultiValueConverter
    {
      #region Interface implementations

      #region IMultiValueConverter

      /// <inheritdoc />
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // Fewer than three values yields false, even when "negate" is passed.
        if (values == null || values.Length < 3)
        {
          return false;
        }

        if (values == DependencyProperty.UnsetValue || values.Any(i => i == DependencyProperty.UnsetValue) ||
            !(values[0] is IList displayedItems))
        {
          return Binding.DoNothing;
        }

        bool IsTheOnlyVisible = false;

        IList currentVisibleItems         = values[0] as IList;
        IList<object> notHiddenAndVisible = ItemToThicknessHelper.GetVisibleItems<object>(currentVisibleItems, IsVisible);
        // Without a fourth value the check runs normally. A fourth value of true, or of a non-bool
        // type, makes the result false.
        bool? isAllowedToBeOnlyChild      = values.Length > 3 ? values[3] as bool? : false;

        // Example: a list of A (visible) and B (collapsed) with item A gives true, or false with
        // "negate".
        if (isAllowedToBeOnlyChild == false && notHiddenAndVisible?.Count == 1 && Equals(notHiddenAndVisible[0], values[1]))
        {
          IsTheOnlyVisible = true;
        }

        return parameter as string == @"negate" ? !IsTheOnlyVisible : IsTheOnlyVisible;
      } /* Convert */

      /// <inheritdoc />
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => 
        throw new NotSupportedException(@"ConvertBack is not supported");

      #endregion

      #endregion
    } /* Converter */

    #endregion

    #endregion
  } /* VisibleItemsToBool */
} /* Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden */
