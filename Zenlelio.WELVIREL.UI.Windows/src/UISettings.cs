using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI.Windows
  {
  /// <summary>
  /// The UI Single point settings.
  /// </summary>
  public sealed class UISettings: IUISettings
    {    
    /// <summary>
    /// Gets value of default font setting used by UI components.
    /// </summary>
    public static Enumerations.EFontSetting GetDefaultFontSetting ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      // The property inherits down the element tree, so an element without its own value reports
      // its nearest ancestor's setting. Body1 is used when no ancestor sets one.
      return ( Enumerations.EFontSetting )element.GetValue ( DefaultFontSettingProperty );
      }
    /// <summary>
    /// Sets value of default font setting used by UI components.
    /// </summary>
    public static void SetDefaultFontSetting ( DependencyObject element, Enumerations.EFontSetting value )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      element.SetValue ( DefaultFontSettingProperty, value );
      }
    /// <summary>
    /// Indentifies <see cref="DefaultFontSetting"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DefaultFontSettingProperty = DependencyProperty.RegisterAttached ( "DefaultFontSetting", typeof ( Enumerations.EFontSetting ), typeof ( UISettings ), new FrameworkPropertyMetadata ( EFontSetting.Body1, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    /// <summary>
    /// WPF <see cref="IMultiValueConverter"/> that allows to get font definition parameters.
    /// </summary>
    [EditorBrowsable ( EditorBrowsableState.Never )]
    public static IMultiValueConverter FontSettingProvider {get;} = new FontSettingProviderConverter();
    private sealed class FontSettingProviderConverter: IMultiValueConverter
      {
      public Object Convert ( Object[] values, Type targetType, Object parameter, CultureInfo culture )
        {
        // Returns Binding.DoNothing unless exactly two values arrive, the first an EFontSetting
        // key and the second an IUISettings, and the parameter is a string. Until both sources
        // resolve, the bound target therefore keeps its current value instead of receiving a
        // default.
        if ( values != DependencyProperty.UnsetValue && values?.Length == 2 && values [ 0 ]is Enumerations.EFontSetting key && values [ 1 ]is IUISettings settings && parameter is String parameterStr )
          {
          // The parameter names the IFontDefinition member to resolve. Each case tries the bound
          // settings first, then the active theme's settings for the same key, then a fixed
          // default. For example, a FontSize request with the key defined in neither set yields
          // 14.0.
          switch ( parameterStr )
            {
            case nameof ( IFontDefinition.FontFamily ):
              return settings [ key ]?.FontFamily ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontFamily ?? new FontFamily ( "Segoe UI" );
            case nameof ( IFontDefinition.FontSize ):
              return settings [ key ]?.FontSize ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontSize ?? 14.0;
            case nameof ( IFontDefinition.FontWeight ):
              return settings [ key ]?.FontWeight ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontWeight ?? FontWeights.Regular;
            case nameof ( IFontDefinition.FontStretch ):
              return settings [ key ]?.FontStretch ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontStretch ?? FontStretches.Normal;
            case nameof ( IFontDefinition.FontStyle ):
              return settings [ key ]?.FontStyle ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontStyle ?? FontStyles.Normal;
            case nameof ( IFontDefinition.FontCasing ):
              return settings [ key ]?.FontCasing ?? ApplicationResources.Instance.ActiveTheme.Settings [ key ]?.FontCasing ?? CharacterCasing.Normal;
            default:
              // A parameter that matches no member name throws, so a misspelt ConverterParameter
              // fails at conversion instead of falling back to a default.
              throw new ArgumentException ( "Wrong parameter." );
            }
          }
        return Binding.DoNothing;
        }

      public Object[] ConvertBack ( Object value, Type[] targetTypes, Object parameter, CultureInfo culture )
        {
        // The converter is one-way only; any attempt to convert back throws.
        throw new NotSupportedException();
        }
      }
    /// <summary>
    /// Gets internal double variable for UI use.
    /// </summary>
    internal static Double GetInternalDoubleVariable ( DependencyObject element )
      {
      // An unset value reads as NaN, so callers can tell "not set" from 0 with Double.IsNaN.
      return ( Double ) element.GetValue ( InternalDoubleVariableProperty );
      }
    /// <summary>
    /// Sets internal double variable for UI use.
    /// </summary>
    internal static void SetInternalDoubleVariable ( DependencyObject element, Double value )
      {
      element.SetValue ( InternalDoubleVariableProperty, value );
      }
    /// <summary>
    /// Identifies <see cref="InternalDoubleVariable"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty InternalDoubleVariableProperty = DependencyProperty.RegisterAttached ( "InternalDoubleVariable", typeof ( Double ), typeof ( UISettings ), new PropertyMetadata ( Double.NaN ) );

    /// <summary>
    /// Gets internal variable for UI use.
    /// </summary>
    internal static Object GetInternalVariable ( DependencyObject element )
      {
      // The internal variables do not inherit and default to null, so each element sees only its
      // own value.
      return element.GetValue ( InternalVariableProperty );
      }
    /// <summary>
    /// Sets internal variable for UI use.
    /// </summary>
    internal static void SetInternalVariable ( DependencyObject element, Object value )
      {
      element.SetValue ( InternalVariableProperty, value );
      }
    /// <summary>
    /// Indentifies <see cref="InternalVariable"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty InternalVariableProperty = DependencyProperty.RegisterAttached ( "InternalVariable", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );

    /// <summary>
    /// Gets internal variable for UI use.
    /// </summary>
    internal static Object GetInternalVariable2 ( DependencyObject element )
      {
      return element.GetValue ( InternalVariable2Property );
      }
    /// <summary>
    /// Sets internal variable for UI use.
    /// </summary>
    internal static void SetInternalVariable2 ( DependencyObject element, Object value )
      {
      element.SetValue ( InternalVariable2Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="InternalVariable2"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty InternalVariable2Property = DependencyProperty.RegisterAttached ( "InternalVariable2", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );

    /// <summary>
    /// Gets internal variable for UI use.
    /// </summary>
    internal static Object GetInternalVariable3 ( DependencyObject element )
      {
      return element.GetValue ( InternalVariable3Property );
      }
    /// <summary>
    /// Sets internal variable for UI use.
    /// </summary>
    internal static void SetInternalVariable3 ( DependencyObject element, Object value )
      {
      element.SetValue ( InternalVariable3Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="InternalVariable3"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty InternalVariable3Property = DependencyProperty.RegisterAttached ( "InternalVariable3", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );

    /// <summary>
    /// Gets internal variable for UI use.
    /// </summary>
    internal static Object GetInternalVariable4 ( DependencyObject element )
      {
      return element.GetValue ( InternalVariable4Property );
      }
    /// <summary>
    /// Sets internal variable for UI use.
    /// </summary>
    internal static void SetInternalVariable4 ( DependencyObject element, Object value )
      {
      element.SetValue ( InternalVariable4Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="InternalVariable4"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty InternalVariable4Property = DependencyProperty.RegisterAttached ( "InternalVariable4", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );
    
    /// <summary>
    /// Gets value of main layout area the component is applied to.
    /// </summary>
    public static Enumerations.EUILayoutAreaType GetLayoutArea ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      // This value also inherits and defaults to FirstHierarchy. Any change calls
      // OnLayoutAreaChanged on elements that implement IUILayoutAreaControl, passing the old and
      // new values as nullable enums.
      return ( Enumerations.EUILayoutAreaType )element.GetValue ( LayoutAreaProperty );
      }
    /// <summary>
    /// Sets value of main layout area the component is applied to.
    /// </summary>
    public static void SetLayoutArea ( DependencyObject element, Enumerations.EUILayoutAreaType value )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      element.SetValue ( LayoutAreaProperty, value );
      }
    /// <summary>
    /// Indentifies <see cref="LayoutArea"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty LayoutAreaProperty = DependencyProperty.RegisterAttached ( "LayoutArea", typeof ( Enumerations.EUILayoutAreaType ), typeof ( UISettings ), new FrameworkPropertyMetadata ( EUILayoutAreaType.FirstHierarchy, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure, new PropertyChangedCallback ( ( o, args ) =>
      {
      ( o as IUILayoutAreaControl )?.OnLayoutAreaChanged ( args.OldValue as EUILayoutAreaType?, args.NewValue as EUILayoutAreaType? );
      } ) ) );
    /// <summary>
    /// Gets value of modifiers of main layout area the component is applied to.
    /// </summary>
    internal static Enumerations.EUILayoutAreaType GetLayoutAreaModifiers ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      return ( Enumerations.EUILayoutAreaType )element.GetValue ( LayoutAreaModifiersProperty );
      }
    /// <summary>
    /// Sets value of modifiers of main layout area the component is applied to.
    /// </summary>
    internal static void SetLayoutAreaModifiers ( DependencyObject element, Enumerations.EUILayoutAreaType value )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      // A change here invalidates LayoutArea on the same element, so the layout area is
      // re-evaluated whenever its modifiers change.
      element.SetValue ( LayoutAreaModifiersProperty, value );
      }
    /// <summary>
    /// Indentifies <see cref="LayoutAreaModifiers"/> dependency property.
    /// </summary>
    internal static readonly DependencyProperty LayoutAreaModifiersProperty = DependencyProperty.RegisterAttached ( "LayoutAreaModifiers", typeof ( Enumerations.EUILayoutAreaType ), typeof ( UISettings ), new FrameworkPropertyMetadata ( Enumerations.EUILayoutAreaType.Undefined, FrameworkPropertyMetadataOptions.NotDataBindable, new PropertyChangedCallback ( ( o, args ) => { o?.InvalidateProperty ( LayoutAreaProperty ); } ) ) );

    /// <summary>
    /// Gets value of settings that can be used by UI components.
    /// </summary>
    public static IUISettings GetSettings ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      // Without a local or inherited value, this returns the active theme's settings as they were
      // when the property was registered. A later theme switch does not change that default.
      return ( IUISettings )element.GetValue ( SettingsProperty );
      }
    /// <summary>
    /// Sets value of settings that can be used by UI components.
    /// </summary>
    public static void SetSettings ( DependencyObject element, IUISettings value )
      {
      if ( element == null )
        {
        throw new ArgumentNullException ( "element" );
        }
      // The value inherits, so it reaches descendants as well. Every change calls
      // OnSettingsChanged on elements that implement ISettingControl, with the old and new
      // settings.
      element.SetValue ( SettingsProperty, value );
      }
    /// <summary>
    /// Indentifies <see cref="Settings"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SettingsProperty = DependencyProperty.RegisterAttached ( "Settings", typeof ( IUISettings ), typeof ( UISettings ), new FrameworkPropertyMetadata ( ApplicationResources.Instance.ActiveTheme?.Settings, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback ( ( o, args ) =>
      {
      ( o as ISettingControl )?.OnSettingsChanged ( args.OldValue as IUISettings, args.NewValue as IUISettings );
      } ) ) );
    /// <summary>
    /// Gets variable 1.
    /// </summary>
    public static Object GetVariable1 ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      // Variable1 to Variable4 do not inherit and default to null. Unlike the properties above, a
      // null element throws NullReferenceException rather than ArgumentNullException.
      return element.GetValue ( Variable1Property );
      }
    /// <summary>
    /// Sets variable 1.
    /// </summary>
    public static void SetVariable1 ( DependencyObject element, Object value )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      element.SetValue ( Variable1Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="Variable1"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty Variable1Property = DependencyProperty.RegisterAttached ( "Variable1", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );
    /// <summary>
    /// Gets variable 2.
    /// </summary>
    public static Object GetVariable2 ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      return element.GetValue ( Variable2Property );
      }
    /// <summary>
    /// Sets variable 2.
    /// </summary>
    public static void SetVariable2 ( DependencyObject element, Object value )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      element.SetValue ( Variable2Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="Variable2"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty Variable2Property = DependencyProperty.RegisterAttached ( "Variable2", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );
    /// <summary>
    /// Gets variable 3.
    /// </summary>
    public static Object GetVariable3 ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      return element.GetValue ( Variable3Property );
      }
    /// <summary>
    /// Sets variable 3.
    /// </summary>
    public static void SetVariable3 ( DependencyObject element, Object value )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      element.SetValue ( Variable3Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="Variable3"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty Variable3Property = DependencyProperty.RegisterAttached ( "Variable3", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );
    /// <summary>
    /// Gets variable 4.
    /// </summary>
    public static Object GetVariable4 ( DependencyObject element )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      return element.GetValue ( Variable4Property );
      }
    /// <summary>
    /// Sets variable 4.
    /// </summary>
    public static void SetVariable4 ( DependencyObject element, Object value )
      {
      if ( element == null )
        {
        throw new NullReferenceException ( "The passed parameter " + nameof ( element ) + " was a null reference." );
        }
      element.SetValue ( Variable4Property, value );
      }
    /// <summary>
    /// Indentifies <see cref="Variable4"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty Variable4Property = DependencyProperty.RegisterAttached ( "Variable4", typeof ( Object ), typeof ( UISettings ), new PropertyMetadata ( null ) );

    /// <summary>
    /// Looks the key up in this instance's FontSettings first. A missing key or a null entry falls
    /// through to BasedOn, which can chain further. The result is null only when no level in the
    /// chain defines the key.
    /// </summary>
    IFontDefinition IUISettings.this [ Enumerations.EFontSetting key ] => ( FontSettings?.ContainsKey ( key ) == true ? FontSettings [ key ] : null ) ?? BasedOn?[ key ];

    /// <summary>
    /// Icon sizes use the same chain but end in NaN rather than null. The cast to Double? lets a
    /// missing key become null and trigger the BasedOn fallback. A stored 0 is a real value and is
    /// returned as is.
    /// </summary>
    Double IUISettings.this [ EUIIconSizes key ] => ( IconSizes?.ContainsKey ( key ) == true ? ( Double? )IconSizes [ key ] : null ) ?? BasedOn?[ key ] ?? Double.NaN;

    /// <summary>
    /// Gets presentation of dictionary with font setting per their tags.
    /// </summary>
    public Dictionary<Enumerations.EFontSetting, UIFontDefinition> FontSettings {get;} = new Dictionary<Enumerations.EFontSetting, UIFontDefinition>();
    /// <summary>
    /// Gets dictionary with sizes for icons.
    /// </summary>
    public Dictionary<EUIIconSizes, Double> IconSizes {get;} = new Dictionary<EUIIconSizes, Double>();
    /// <summary>
    /// Presentation of settings from which this instance permits is based on.
    /// </summary>
    public IUISettings BasedOn {get; set;} = ApplicationResources.Instance?.ActiveTheme?.Settings;
    }
  }
