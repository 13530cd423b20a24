/*
 * Builds, for a focused element, a focus-visual Style whose template draws a dashed rounded
 * rectangle stroked with the element's Foreground, optionally over a second rectangle stroked with
 * a background brush. The markup extension hands out one shared multi-value converter. Its first
 * binding value must be the element. The remaining values supply overrides, either as
 * UIVisualFocusParameter objects or, with KeyValueSequence, as alternating key and value items.
 * The keys it reads are Margin, RadiusX, RadiusY, Background and MarginSpacing. Unless
 * AlwaysCreateNew is set, the generated style is tagged with a resource marker, so a later
 * conversion returns the element's current style instead of building another.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
  /// <summary>
  /// Creates a <see cref="Style" />, which builds the focus visuals for controls based on the current
  /// <see cref="FrameworkElement.Foreground" /> and given parameters.
  /// </summary>
  /// <remarks>
  /// Unless <see cref="EUIConverterParameterOptions.AlwaysCreateNew" /> is given, a style already generated for the
  /// element is reused.
  /// </remarks>
  public class UIForegroundToParameterizedVisualFocusStyle : MarkupExtension
  {
    #region Private members

    /// <summary>
    /// Created on the first access of Instance and then shared by every use of the extension.
    /// </summary>
    private static Converter _Converter;

    /// <summary>
    /// Helper class which creates a <see cref="Style" /> from the parameters.
    /// </summary>
    private sealed class Converter : IMultiValueConverter
    {
      /// <summary>
      /// Key of a marker entry placed in a generated style's Resources; its presence is the only
      /// test used to recognize a style built here.
      /// </summary>
      private const string _ID_KEY = @"UIFocusVisualStyle_Generated_By_Parameterized_SpecialConverter";

      /// <inheritdoc />
      public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
      {
        // A null or unset values array, an empty one, or a first item that is not a
        // FrameworkElement leaves the target unchanged.
        if (value == null || value == DependencyProperty.UnsetValue || value.Length < 1 || !(value[0] is FrameworkElement RootElement))
        {
          return Binding.DoNothing;
        }

        // Check parameter usage
        if (!(parameter is EUIConverterParameterOptions EOptions))
        {
          // A missing parameter, or one that is not this enum, behaves like no options at all.
          EOptions = EUIConverterParameterOptions.None;
        }

        bool IsAlwaysNewWanted = (EOptions & EUIConverterParameterOptions.AlwaysCreateNew) == EUIConverterParameterOptions.AlwaysCreateNew;
        if (!IsAlwaysNewWanted)
        {
          // Reuse applies only when the element's current FocusVisualStyle carries the marker. A
          // style assigned from elsewhere, or one built earlier with AlwaysCreateNew and so left
          // unmarked, is rebuilt.
          if (RootElement.FocusVisualStyle?.Resources.Contains(_ID_KEY) == true)
          {
            return RootElement.FocusVisualStyle;
          }
        }

        Dictionary<string, object> ParameterOverridePairs = new Dictionary<string, object>();

        if (EOptions != EUIConverterParameterOptions.None && (EOptions & EUIConverterParameterOptions.KeyValueSequence) == EUIConverterParameterOptions.KeyValueSequence)
        {
          // Pairs are read from index 1 in steps of two, and the bound stops before the last item,
          // so a trailing key without a value is ignored. With five items, indices 1 and 3 are
          // keys; with four items, only index 1 is.
          for (int Idx = 1; Idx < value.Length - 1; Idx += 2)
          {
            // A key must be a non-null string, while its value may be null, which the Background
            // override relies on; any unset item aborts the whole conversion.
            if (value[Idx] == null || value[Idx] == DependencyProperty.UnsetValue || !(value[Idx] is string Key) ||
                value[Idx + 1] == DependencyProperty.UnsetValue)
            {
              return Binding.DoNothing;
            }
            // A key given twice makes Add throw.
            ParameterOverridePairs.Add(Key, value[Idx + 1]);
          }

        }
        else
        {
          // In the default mode every item after the element must be a UIVisualFocusParameter, and
          // any other item aborts the conversion.
          for (int Idx = 1; Idx < value.Length; ++Idx)
          {
            if (value[Idx] == null || value[Idx] == DependencyProperty.UnsetValue || !(value[Idx] is UIVisualFocusParameter FocusParameter))
            {
              return Binding.DoNothing;
            }
            ParameterOverridePairs.Add(FocusParameter.Key, FocusParameter.Value);
          }
        }

        // Primitive is the dashed focus rectangle; Root stays null unless a Background override
        // asks for an extra layer beneath it.
        FrameworkElementFactory Primitive = new FrameworkElementFactory(typeof(Rectangle));
        FrameworkElementFactory Root = null;

        if (ParameterOverridePairs.TryGetValue("Margin", out object Margin))
        {
          // A Margin override of any other type is ignored.
          if (Margin is Thickness)
          {
            Primitive.SetValue(FrameworkElement.MarginProperty, Margin);
          }
        }
        if (!ParameterOverridePairs.TryGetValue("RadiusX", out object CornerRadiusX))
        {
          // Both radii default to 3.0 device-independent units when not overridden.
          CornerRadiusX = 3.0;
        }
        if (!ParameterOverridePairs.TryGetValue("RadiusY", out object CornerRadiusY))
        {
          CornerRadiusY = 3.0;
        }

        // Stroke thickness and dash-array entries are divided by the horizontal DPI scale so the
        // outline stays one physical pixel wide. At 150 % scaling the thickness is 1 / 1.5 ≈ 0.667
        // and each dash-array entry is 4 / 1.5 ≈ 2.667.
        double ScaleFactor = VisualTreeHelper.GetDpi(RootElement).DpiScaleX;

        // Background layer
        if (ParameterOverridePairs.TryGetValue("Background", out object Background))
        {
          Root = new FrameworkElementFactory(typeof(Rectangle));
          Root.SetValue(Shape.StrokeThicknessProperty, 1 / ScaleFactor);

          // The radii are copied to the background layer unless NoCornerRadiusForBackgroundLayer
          // is set.
          if (EOptions == EUIConverterParameterOptions.None ||
              (EOptions & EUIConverterParameterOptions.NoCornerRadiusForBackgroundLayer) !=
              EUIConverterParameterOptions.NoCornerRadiusForBackgroundLayer)
          {
            Root.SetValue(Rectangle.RadiusXProperty, CornerRadiusX);
            Root.SetValue(Rectangle.RadiusYProperty, CornerRadiusY);
          }

          // A Background key with a null value binds this stroke to the element's own Background,
          // a Brush is used as it is, and any other value leaves the layer without a stroke.
          if (Background == null)
          {
            Root.SetBinding(Shape.StrokeProperty,
                            new Binding          {
                                          Source = RootElement,
                                          Path   = new PropertyPath("Background")
                                        }
                           );
          }
          else if (Background is Brush)
          {
            Root.SetValue(Shape.StrokeProperty, Background);
          }
        }

        // Spacing options
        List<KeyValuePair<string, Enum>> SpacingProperties = ParameterOverridePairs
                                                  .Where(pair => pair.Key.EndsWith(@"Spacing", StringComparison.InvariantCulture) && pair.Value is Enum)
                                                  .Select(pair => new KeyValuePair<string, Enum>(pair.Key.Substring(0, pair.Key.LastIndexOf(@"Spacing", StringComparison.InvariantCulture)), (Enum)pair.Value)).ToList();

        // Keys ending in "Spacing" with an enum value are reduced to the text before the last
        // "Spacing", so "MarginSpacing" becomes "Margin". Only Margin is acted on, and the
        // comparison ignores case.
        foreach (KeyValuePair<string, Enum> SpacingPair in SpacingProperties)
        {
          if (@"Margin".Equals(SpacingPair.Key, StringComparison.OrdinalIgnoreCase))
          {
            // This binding is set after any plain Margin value on the same factory.
            Primitive.SetBinding(FrameworkElement.MarginProperty, new UISpacing(SpacingPair.Value));
          }
        }

        // Dashed border
        Primitive.SetBinding(Shape.StrokeProperty,
                             new Binding          {
                                           Source = RootElement,
                                           Path   = new PropertyPath("Foreground")
                                         }
                            );
        Primitive.SetValue(Shape.StrokeThicknessProperty, 1 / ScaleFactor);
        Primitive.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection
                                                            {
                                                              4.0 / ScaleFactor,
                                                              4.0 / ScaleFactor
                                                            });
        Primitive.SetValue(Rectangle.RadiusXProperty, CornerRadiusX);
        Primitive.SetValue(Rectangle.RadiusYProperty, CornerRadiusY);


        FrameworkElementFactory RootElementFactory = Primitive;
        if (Root != null)
        {
          RootElementFactory = new FrameworkElementFactory(typeof(Grid)); /* for: Rectangle can't have children */
          // Root is appended first so the background rectangle is drawn beneath the dashed one.
          RootElementFactory.AppendChild(Root);
          RootElementFactory.AppendChild(Primitive);
        }

        ControlTemplate Template = new ControlTemplate(typeof(Control))
                                   {
                                     VisualTree = RootElementFactory
                                   };

        // The style targets Control and only replaces its template, which then draws the visual
        // tree built above.
        Style RetVal = new Style(typeof(Control))
                       {
                         Setters = {
                                     new Setter(Control.TemplateProperty, Template)
                                   }
                       };

        if (!IsAlwaysNewWanted)
        {
          // Only marked styles are returned unchanged by later conversions for the same element.
          RetVal.Resources.Add(_ID_KEY, true);
        }

        return RetVal;
      } /* Convert */

      /// <inheritdoc />
      public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) => 
        throw new NotSupportedException(@"ConvertBack is not supported");
    } /* Converter */

    #endregion


    #region Public types

    /// <summary>
    /// Options when using the Converter.
    /// </summary>
    [Flags]
    public enum EUIConverterParameterOptions : byte
    {
      /// <summary>
      /// Has no effect.
      /// </summary>
      None = 0x00,

      /// <summary>
      /// The items after the first are alternating keys (strings) of template part properties and their overridden values.
      /// </summary>
      KeyValueSequence = 0x01,

      /// <summary>
      /// Returns a new <see cref="Style" /> each time, with different overridden parameters and the same foreground.
      /// </summary>
      AlwaysCreateNew = 0x02,

      /// <summary>
      /// The corner radius (RadiusX/Y) is not applied to the background layer.
      /// </summary>
      NoCornerRadiusForBackgroundLayer = 0x04,

      /// <summary>
      /// <see cref="KeyValueSequence" /> in combination with <see cref="AlwaysCreateNew" />.
      /// </summary>
      KeyValueSequenceAndAlwaysCreateNew = KeyValueSequence | AlwaysCreateNew,

      /// <summary>
      /// <see cref="KeyValueSequence" /> in combination with <see cref="NoCornerRadiusForBackgroundLayer" />.
      /// </summary>
      KeyValueSequenceAndNoCornerRadiusForBackgroundLayer = KeyValueSequence | NoCornerRadiusForBackgroundLayer,

      /// <summary>
      /// <see cref="AlwaysCreateNew" /> in combination with <see cref="NoCornerRadiusForBackgroundLayer" />.
      /// </summary>
      AlwaysCreateNewAndNoCornerRadiusForBackgroundLayer = AlwaysCreateNew | NoCornerRadiusForBackgroundLayer,

      /// <summary>
      /// <see cref="KeyValueSequence" /> in combination with <see cref="AlwaysCreateNew" /> and
      /// <see cref="NoCornerRadiusForBackgroundLayer" />.
      /// </summary>
      KeyValueSequenceAndAlwaysCreateNewAndNoCornerRadiusForBackgroundLayer =
        KeyValueSequence | AlwaysCreateNew | NoCornerRadiusForBackgroundLayer
    } /* EUIConverterParameterOptions */

    #endregion


    #region Public methods

    /// <summary>
    /// Returns the converter instance.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => Instance;

    #endregion


    #region Public properties

    /// <summary>
    /// Gets the <see cref="IMultiValueConverter" /> instance.
    /// </summary>
    public static IMultiValueConverter Instance => _Converter ??= new Converter();

    #endregion
  } /* UIForegroundToParameterizedVisualFocusStyle */
} /* Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden */
