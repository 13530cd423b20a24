/*
 * Draws an icon as one brush-filled rectangle whose size comes from a preset or a custom width and
 * height. Its inheritable attached properties (icon, active icon, size, appearance, state flags)
 * flow down the element tree. Changing them calls the private InvalidateVisual, which rebuilds the
 * four per-layer brushes through UpdateBrush and then asks the chosen icon for one brush through
 * SetBrush. Measuring uses IconWidth and IconHeight, arranging places _RenderRect by alignment,
 * and OnRender fills that rectangle. Brush work waits until OnInitialized sets _IsInitialized, and
 * no brush is built until the first arrange gives _RenderRect a size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Markup;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// Acts as a toolbar icon item and reacts to color scheme changes; Dispose has an empty body.
	/// </summary>
	public class UIIconControl : FrameworkElement,
	                             IUIToolBarIconItem,
	                             IUIColorSchemeControl,
	                             IDisposable
	{
		/// <summary>
		/// Read once in the constructor; while true, SetBrush never builds a brush, so OnRender
		/// fills with Transparent.
		/// </summary>
		private readonly bool _IsInDesignMode;
		/// <summary>
		/// Stays false until OnInitialized; before that, UpdateBrush does nothing, and neither the
		/// redraw nor the remeasure request is passed to the base class.
		/// </summary>
		private bool _IsInitialized;

		/// <summary>
		/// Holds one brush per layer and is handed to the icon's GetBrush; the constructor fills
		/// all four keys, so the Count check in SetBrush passes once an instance exists.
		/// </summary>
		private readonly Dictionary<EUIIconLayers, Brush> _ActiveBrushes
			= new Dictionary<EUIIconLayers, Brush>();

		/// <summary>
		/// Empty until the first ArrangeOverride; SetBrush does nothing while it is empty.
		/// </summary>
		private Rect _RenderRect = Rect.Empty;
		/// <summary>
		/// Null until a color scheme notification arrives; readers use GetValueOrDefault, which
		/// yields the enum's default member.
		/// </summary>
		private EUIColorScheme? _ColorScheme;
		/// <summary>
		/// The brush that OnRender draws; null draws as Transparent.
		/// </summary>
		private Brush _Brush;


		/// <summary>
		/// Inherits, so setting it on a container reaches every nested icon control; on other
		/// element types the callback does nothing.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.RegisterAttached(
				"Icon",
				typeof( UIIconBase ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					UIIconBase.NoType,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[Category( "UI" )]
		[Description( "Gets or sets a resource category value to choose an icon" )]
		public UIIconBase Icon
		{
			get => (UIIconBase)GetValue( IconProperty );
			set => SetValue( IconProperty, value );
		}

		/// <summary>
		/// Every static accessor in this class throws NullReferenceException, not
		/// ArgumentNullException, for a null target.
		/// </summary>
		public static UIIconBase GetIcon( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (UIIconBase)obj.GetValue( IconProperty );
		}

		public static void SetIcon( DependencyObject obj, UIIconBase value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IconProperty, value );
		}


		/// <summary>
		/// SetBrush uses this in place of Icon only when it is non-null and IsIconActivated is
		/// true.
		/// </summary>
		public static readonly DependencyProperty ActiveIconProperty =
			DependencyProperty.RegisterAttached(
				"ActiveIcon",
				typeof( UIIconBase ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[Category( "UI" )]
		[Description( "Gets or sets a resource category value to choose an active icon" )]
		public UIIconBase ActiveIcon
		{
			get => (UIIconBase)GetValue( ActiveIconProperty );
			set => SetValue( ActiveIconProperty, value );
		}

		public static UIIconBase GetActiveIcon( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (UIIconBase)obj.GetValue( ActiveIconProperty );
		}

		public static void SetActiveIcon( DependencyObject obj, UIIconBase value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( ActiveIconProperty, value );
		}


		/// <summary>
		/// When true and the current width and height match none of the icon's ideal sizes,
		/// UpdateBrush sets the background layer to Magenta.
		/// </summary>
		public static readonly DependencyProperty HighlightUnsupportedSizeProperty =
			DependencyProperty.RegisterAttached(
				"HighlightUnsupportedSize",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[Category( "UI" )]
		[Description( "highlights all icons in unsupported sizes with pink background" )]
		public bool HighlightUnsupportedSize
		{
			get => (bool)GetValue( HighlightUnsupportedSizeProperty );
			set => SetValue( HighlightUnsupportedSizeProperty, value );
		}

		public static bool GetHighlightUnsupportedSize( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( HighlightUnsupportedSizeProperty );
		}

		public static void SetHighlightUnsupportedSize( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( HighlightUnsupportedSizeProperty, value );
		}


		/// <summary>
		/// Frozen appearances never raise Changed, so the control only subscribes to unfrozen ones.
		/// It moves its handler from the old value to the new one, then refreshes once for the swap
		/// itself.
		/// </summary>
		public static readonly DependencyProperty IconAppearanceProperty =
			DependencyProperty.RegisterAttached(
				"IconAppearance",
				typeof( UIIconAppearanceBase ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o,
					  DependencyPropertyChangedEventArgs args ) =>
					{
						var control = o as UIIconControl;

						if( control != null )
						{
							var oldValue = args.OldValue as UIIconAppearanceBase;
							if( ( oldValue != null ) && !oldValue.IsFrozen )
							{
								oldValue.Changed -= control.OnIconAppearanceChanged;
							}

							var newValue = args.NewValue as UIIconAppearanceBase;
							if( ( newValue != null ) && !newValue.IsFrozen )
							{
								newValue.Changed += control.OnIconAppearanceChanged;
							}

							control.OnIconAppearanceChanged( null, EventArgs.Empty );
						}
					} ) );

		[Category( "UI" )]
		[Description( "Gets or sets a preset for the icon appearance" )]
		public UIIconAppearanceBase IconAppearance
		{
			get => (UIIconAppearanceBase)GetValue( IconAppearanceProperty );
			set => SetValue( IconAppearanceProperty, value );
		}

		public static UIIconAppearanceBase GetIconAppearance( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (UIIconAppearanceBase)obj.GetValue( IconAppearanceProperty );
		}

		public static void SetIconAppearance( DependencyObject obj, UIIconAppearanceBase value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IconAppearanceProperty, value );
		}


		/// <summary>
		/// Not attached and not inherited. Coercion turns null into UIIconAppearance.Default. The
		/// callback refreshes only when IconAppearance is null, because otherwise this value is not
		/// read.
		/// </summary>
		public static readonly DependencyProperty IconAppearanceDefaultProperty =
			DependencyProperty.Register(
				nameof( IconAppearanceDefault ),
				typeof( UIIconAppearanceBase ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					UIIconAppearance.Default,
					FrameworkPropertyMetadataOptions.AffectsRender,
					( DependencyObject o,
					  DependencyPropertyChangedEventArgs args ) =>
					{
						var control = o as UIIconControl;

						if( ( control != null ) && ( control.IconAppearance == null ) )
						{
							control.OnIconAppearanceChanged( null, EventArgs.Empty );
						}
					},
					( DependencyObject o, object value ) => value ?? UIIconAppearance.Default ) );

		[Category( "UI" )]
		[Description( "Gets or sets value default value of IconAppearance property" )]
		public UIIconAppearanceBase IconAppearanceDefault
		{
			get => (UIIconAppearanceBase)GetValue( IconAppearanceDefaultProperty );
			set => SetValue( IconAppearanceDefaultProperty, value );
		}


		/// <summary>
		/// With a preset size, width and height are coerced again so they take the size from the
		/// settings. With Custom, they keep the values set on them. Either way the render rectangle
		/// is refreshed.
		/// </summary>
		public static readonly DependencyProperty IconSizeProperty =
			DependencyProperty.RegisterAttached(
				"IconSize",
				typeof( EUIIconSizes ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					EUIIconSizes.Size16px,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o,
					  DependencyPropertyChangedEventArgs args ) =>
					{
						var control = o as UIIconControl;

						if( control != null )
						{
							if( control.IconSize != EUIIconSizes.Custom )
							{
								o.CoerceValue( IconWidthProperty );
								o.CoerceValue( IconHeightProperty );
							}

							control.UpdateRenderRect();
						}
					} ) );


		public EUIIconSizes IconSize
		{
			get => (EUIIconSizes)GetValue( IconSizeProperty );
			set => SetValue( IconSizeProperty, value );
		}

		public static EUIIconSizes GetIconSize( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (EUIIconSizes)obj.GetValue( IconSizeProperty );
		}

		public static void SetIconSize( DependencyObject obj, EUIIconSizes value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IconSizeProperty, value );
		}


		/// <summary>
		/// BindsTwoWayByDefault lets a binding read back the size that coercion chose. The change
		/// callback acts only for Custom, because preset sizes arrive through coercion triggered by
		/// IconSize.
		/// </summary>
		public static readonly DependencyProperty IconWidthProperty =
			DependencyProperty.RegisterAttached(
				"IconWidth",
				typeof( double ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					double.NaN,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o,
					  DependencyPropertyChangedEventArgs args ) =>
					{
						var control = o as UIIconControl;

						if( ( control != null ) &&
						    ( control.IconSize == EUIIconSizes.Custom ) )
						{
							control.UpdateRenderRect();
						}
					},
					( DependencyObject o, object value ) =>
					{
						var control = o as UIIconControl;
						if( control == null )
						{
							return value;
						}

						// A preset size ignores the given value and looks it up in the element's
						// UISettings, or else in the active theme's settings.
						if( control.IconSize != EUIIconSizes.Custom )
						{
							var settings = UISettings.GetSettings( o )
							               ??
							               ApplicationResources.Instance.ActiveTheme.Settings;
							return settings?[control.IconSize];
						}

						// Custom sizes are clamped at zero, so -4 becomes 0.0 and 20 stays 20.
						return DoubleFloatHelpers.Compare( value, 0.0 ) < 0 ? 0.0 : value;
					} ) );

		[DependsOn( nameof( IconSize ) )]
		public double IconWidth
		{
			get => (double)GetValue( IconWidthProperty );
			set => SetValue( IconWidthProperty, value );
		}

		[DependsOn( nameof( IconSize ) )]
		public static double GetIconWidth( UIElement element )
		{
			if( element == null )
			{
				throw new NullReferenceException( "The passed parameter element was a null reference." );
			}

			return (double)element.GetValue( IconWidthProperty );
		}

		[DependsOn( nameof( IconSize ) )]
		public static void SetIconWidth( UIElement element, double value )
		{
			if( element == null )
			{
				throw new NullReferenceException( "The passed parameter element was a null reference." );
			}

			element.SetValue( IconWidthProperty, value );
		}


		/// <summary>
		/// Mirrors IconWidth: the same two-way binding and inheritance, a preset lookup from the
		/// settings, and clamping at zero for Custom.
		/// </summary>
		public static readonly DependencyProperty IconHeightProperty =
			DependencyProperty.RegisterAttached(
				"IconHeight",
				typeof( double ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					double.NaN,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o,
					  DependencyPropertyChangedEventArgs args ) =>
					{
						var control = o as UIIconControl;

						if( ( control != null ) &&
						    ( control.IconSize == EUIIconSizes.Custom ) )
						{
							control.UpdateRenderRect();
						}
					},
					( DependencyObject o, object value ) =>
					{
						var control = o as UIIconControl;
						if( control == null )
						{
							return value;
						}

						if( control.IconSize != EUIIconSizes.Custom )
						{
							var settings = UISettings.GetSettings( o )
							               ??
							               ApplicationResources.Instance.ActiveTheme.Settings;
							return settings?[control.IconSize];
						}

						return DoubleFloatHelpers.Compare( value, 0.0 ) < 0 ? 0.0 : value;
					} ) );

		[DependsOn( nameof( IconSize ) )]
		public double IconHeight
		{
			get => (double)GetValue( IconHeightProperty );
			set => SetValue( IconHeightProperty, value );
		}

		[DependsOn( nameof( IconSize ) )]
		public static double GetIconHeight( UIElement element )
		{
			if( element == null )
			{
				throw new NullReferenceException( "The passed parameter element was a null reference." );
			}

			return (double)element.GetValue( IconHeightProperty );
		}

		[DependsOn( nameof( IconSize ) )]
		public static void SetIconHeight( UIElement element, double value )
		{
			if( element == null )
			{
				throw new NullReferenceException( "The passed parameter element was a null reference." );
			}

			element.SetValue( IconHeightProperty, value );
		}


		/// <summary>
		/// When true, layer brushes come from the Activated state group and SetBrush may switch to
		/// ActiveIcon.
		/// </summary>
		public static readonly DependencyProperty IsIconActivatedProperty =
			DependencyProperty.RegisterAttached(
				"IsIconActivated",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public bool IsIconActivated
		{
			get => (bool)GetValue( IsIconActivatedProperty );
			set => SetValue( IsIconActivatedProperty, value );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static bool GetIsIconActivated( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( IsIconActivatedProperty );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static void SetIsIconActivated( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IsIconActivatedProperty, value );
		}


		/// <summary>
		/// Defaults to true; the icon counts as disabled when either this or IsEnabled is false.
		/// </summary>
		public static readonly DependencyProperty IsIconEnabledProperty =
			DependencyProperty.RegisterAttached(
				"IsIconEnabled",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					true,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public bool IsIconEnabled
		{
			get => (bool)GetValue( IsIconEnabledProperty );
			set => SetValue( IsIconEnabledProperty, value );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static bool GetIsIconEnabled( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( IsIconEnabledProperty );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static void SetIsIconEnabled( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IsIconEnabledProperty, value );
		}


		/// <summary>
		/// Consulted after the disabled and pressed checks, so hover only matters when neither
		/// applies.
		/// </summary>
		public static readonly DependencyProperty IsIconHoveredProperty =
			DependencyProperty.RegisterAttached(
				"IsIconHovered",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public bool IsIconHovered
		{
			get => (bool)GetValue( IsIconHoveredProperty );
			set => SetValue( IsIconHoveredProperty, value );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static bool GetIsIconHovered( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( IsIconHoveredProperty );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static void SetIsIconHovered( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IsIconHoveredProperty, value );
		}


		/// <summary>
		/// Outranks hover but not the disabled state when a layer brush is picked.
		/// </summary>
		public static readonly DependencyProperty IsIconPressedProperty =
			DependencyProperty.RegisterAttached(
				"IsIconPressed",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public bool IsIconPressed
		{
			get => (bool)GetValue( IsIconPressedProperty );
			set => SetValue( IsIconPressedProperty, value );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static bool GetIsIconPressed( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( IsIconPressedProperty );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static void SetIsIconPressed( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IsIconPressedProperty, value );
		}


		/// <summary>
		/// When true, the Selected state group is used, or the SelectedActivated group if
		/// IsIconActivated is also true.
		/// </summary>
		public static readonly DependencyProperty IsIconSelectedProperty =
			DependencyProperty.RegisterAttached(
				"IsIconSelected",
				typeof( bool ),
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.Inherits,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
						( o as UIIconControl )?.InvalidateVisual() ) );

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public bool IsIconSelected
		{
			get => (bool)GetValue( IsIconSelectedProperty );
			set => SetValue( IsIconSelectedProperty, value );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static bool GetIsIconSelected( DependencyObject obj )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			return (bool)obj.GetValue( IsIconSelectedProperty );
		}

		[DependsOn( nameof( Icon ) )]
		[DependsOn( nameof( IconAppearance ) )]
		public static void SetIsIconSelected( DependencyObject obj, bool value )
		{
			if( obj == null )
			{
				throw new NullReferenceException( "The passed parameter obj was a null reference." );
			}

			obj.SetValue( IsIconSelectedProperty, value );
		}


		static UIIconControl()
		{
			// Keys the default style to this type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata( typeof( UIIconControl ) ) );

			// Enabling or disabling switches layer brushes to or from the Disabled states, so
			// IsEnabled is overridden here to rebuild the brushes.
			UIElement.IsEnabledProperty.OverrideMetadata(
				typeof( UIIconControl ),
				new FrameworkPropertyMetadata(
					true,
					FrameworkPropertyMetadataOptions.AffectsRender,
					( DependencyObject o, DependencyPropertyChangedEventArgs args ) =>
					{
						( (UIIconControl)o ).OnIconAppearanceChanged( null, EventArgs.Empty );
					} ) );
		}

		public UIIconControl()
		{
			// Read once here; the element is not yet in a tree at this point.
			_IsInDesignMode = DesignerProperties.GetIsInDesignMode( this );

			// Fills all four layers with Transparent so _ActiveBrushes is complete before any
			// appearance is applied.
			ResetActiveBrushes();
		}

		public void Dispose()
		{
		}


		/// <summary>
		/// Hides the base method inside this class, so the property callbacks rebuild the brushes
		/// before asking for a redraw. The redraw request goes to the base class only after
		/// initialization.
		/// </summary>
		private new void InvalidateVisual()
		{
			UpdateBrush();

			if( _IsInitialized )
			{
				base.InvalidateVisual();
			}
		}

		/// <inheritdoc />
		protected override void OnInitialized( EventArgs e )
		{
			base.OnInitialized( e );

			// Set first, because UpdateBrush and the size coercions below do nothing useful while
			// the flag is false.
			_IsInitialized = true;

			// Coerces again so preset sizes pick up the settings value now that initialization is
			// done.
			CoerceValue( IconWidthProperty );
			CoerceValue( IconHeightProperty );

			UpdateBrush();

			// Coercion may have changed IconWidth or IconHeight, so measuring has to run again.
			InvalidateMeasure();
		}

		/// <inheritdoc />
		protected override Size MeasureOverride( Size availableSize )
		{
			// An explicit Width or Height wins; NaN, the unset value, falls back to the icon size.
			// With Width NaN and IconWidth 16, the desired width is 16. availableSize is ignored.
			return new Size( double.IsNaN( Width ) ? IconWidth : Width,
				double.IsNaN( Height ) ? IconHeight : Height );
		}

		/// <inheritdoc />
		protected override Size ArrangeOverride( Size finalSize )
		{
			// An infinite or NaN width counts as 0.0 when the icon is placed.
			var width = ( double.IsInfinity( finalSize.Width ) ||
			              double.IsNaN( finalSize.Width ) )
				? 0.0
				: finalSize.Width;

			var height = ( double.IsInfinity( finalSize.Height ) ||
			               double.IsNaN( finalSize.Height ) )
				? 0.0
				: finalSize.Height;

			// Left places the icon at 0, Right at the far edge, and every other alignment centers
			// it with rounding. With width 25 and IconWidth 16, (25 - 16) / 2 = 4.5, and
			// Math.Round gives 4 because it rounds halves to even.
			var x = ( HorizontalAlignment == HorizontalAlignment.Left ) ? 0 :
				( HorizontalAlignment == HorizontalAlignment.Right )
					? width - IconWidth
					: Math.Round( ( width - IconWidth ) / 2.0 );

			var y = ( VerticalAlignment == VerticalAlignment.Top ) ? 0 :
				( VerticalAlignment == VerticalAlignment.Bottom )
					? height - IconHeight
					: Math.Round( ( height - IconHeight ) / 2.0 );

			// Uses the icon size, not finalSize, so the icon is never stretched; x or y goes
			// negative when the icon is larger than its slot.
			_RenderRect = new Rect( x, y, IconWidth, IconHeight );

			// The rectangle size is an input to GetBrush, so the brush is rebuilt after each
			// arrange.
			SetBrush();

			return finalSize;
		}

		/// <inheritdoc />
		protected override void OnRender( DrawingContext drawingContext )
		{
			// Catches the case where no brush was built during arrange but an icon is now set.
			if( ( _Brush == null ) && ( Icon != null ) )
			{
				SetBrush();
			}

			drawingContext.DrawRectangle(
				_Brush ?? Brushes.Transparent,
				null,
				_RenderRect );
		}

		/// <inheritdoc />
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// Returns this library's own automation peer for the element.
			return new UIFrameworkElementAutomationPeer( this );
		}

		/// <param name="newScheme">New value</param>
		/// <param name="oldScheme">Old value</param>
		/// <inheritdoc />
		void IUIColorSchemeControl.OnColorSchemeChanged( EUIColorScheme? oldScheme,
		                                                 EUIColorScheme? newScheme )
		{
			// The scheme feeds both GetLayerStates and GetBrush, so it is stored before the
			// brushes are rebuilt.
			_ColorScheme = newScheme;

			OnIconAppearanceChanged( null, EventArgs.Empty );
		}

		/// <summary>Gets current layer state key.</summary>
		public UIIconAppearanceBase.EUIIconLayerStates CurrentState
		{
			get
			{
				// Uses the same priority as GetLayerActiveBrush: selected with activated, then
				// selected, then activated, then neither. Within each group, disabled beats
				// pressed, which beats hovered. For example, selected, enabled and hovered gives
				// SelectedHovered. Unlike the brush lookup, it never falls back to another group.
				var disabled = !IsIconEnabled || !IsEnabled;

				var pressed = IsIconPressed;
				var hovered = IsIconHovered;

				var selected = IsIconSelected;
				var activated = IsIconActivated;

				if( selected && activated )
				{
					return disabled
						? UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedDisabled
						: pressed
							? UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedPressed
							: hovered
								? UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedHovered
								: UIIconAppearanceBase.EUIIconLayerStates.SelectedActivated;
				}

				if( selected )
				{
					return disabled
						? UIIconAppearanceBase.EUIIconLayerStates.SelectedDisabled
						: pressed
							? UIIconAppearanceBase.EUIIconLayerStates.SelectedPressed
							: hovered
								? UIIconAppearanceBase.EUIIconLayerStates.SelectedHovered
								: UIIconAppearanceBase.EUIIconLayerStates.Selected;
				}

				if( activated )
				{
					return disabled
						? UIIconAppearanceBase.EUIIconLayerStates.ActivatedDisabled
						: pressed
							? UIIconAppearanceBase.EUIIconLayerStates.ActivatedPressed
							: hovered
								? UIIconAppearanceBase.EUIIconLayerStates.ActivatedHovered
								: UIIconAppearanceBase.EUIIconLayerStates.Activated;
				}

				return disabled
					? UIIconAppearanceBase.EUIIconLayerStates.Disabled
					: pressed
						? UIIconAppearanceBase.EUIIconLayerStates.Pressed
						: hovered
							? UIIconAppearanceBase.EUIIconLayerStates.Hovered
							: UIIconAppearanceBase.EUIIconLayerStates.Default;
			}
		}


		/// <inheritdoc />
		bool IUIHideableItem.IsHidden
		{
			// Both Hidden and Collapsed count as hidden; setting true always collapses.
			get => Visibility != Visibility.Visible;
			set => Visibility = value ? Visibility.Collapsed : Visibility.Visible;
		}


		/// <inheritdoc />
		Enum IUIIconItem.Icon => Icon?.Reference as Enum;

		/// <inheritdoc />
		object IUIItem.ToolTip => ToolTip;

		/// <inheritdoc />
		bool IUIItem.IsEnabled { get => IsEnabled; set
		{
			IsEnabled = value;
		} }


		/// <summary>
		/// Callers must make sure Icon is non-null; UpdateBrush calls this only in that case.
		/// </summary>
		private bool IsIdealSize()
		{
			// Ideal sizes are rounded before comparison, so 15.6 by 15.6 becomes 16 by 16 and
			// matches an IconWidth and IconHeight of 16.
			var idealSizes
				= ( from size in Icon.IdealSizes
				    select new Size(
					    Math.Round( size.Width ),
					    Math.Round( size.Height ) ) ).ToArray();

			// An icon with no ideal sizes counts as fitting every size.
			return ( idealSizes.Length == 0 ) ||
			       idealSizes.Any( size => DoubleFloatHelpers.Compare( IconWidth, size.Width ) == 0 &&
			                               DoubleFloatHelpers.Compare( IconHeight, size.Height ) == 0 );
		}

		/// <summary>
		/// Rebuilds the per-layer brushes from the appearance, color scheme and state flags, then
		/// rebuilds the drawn brush. A null Icon just clears _Brush.
		/// </summary>
		private void UpdateBrush()
		{
			if( _IsInitialized )
			{
				if( Icon == null )
				{
					_Brush = null;
				}
				else
				{
					var colorScheme = _ColorScheme.GetValueOrDefault();

					// An explicit appearance wins over the default one.
					var iconAppearance = IconAppearance ?? IconAppearanceDefault;
					if( iconAppearance != null )
					{
						// A layer whose state map yields no brush is drawn Transparent.
						_ActiveBrushes[EUIIconLayers.Background] =
							GetLayerActiveBrush(
								iconAppearance.GetLayerStates(
									colorScheme,
									EUIIconLayers.Background ) ) ?? Brushes.Transparent;

						_ActiveBrushes[EUIIconLayers.Foreground1] =
							GetLayerActiveBrush(
								iconAppearance.GetLayerStates(
									colorScheme,
									EUIIconLayers.Foreground1 ) ) ?? Brushes.Transparent;

						_ActiveBrushes[EUIIconLayers.Foreground2] =
							GetLayerActiveBrush(
								iconAppearance.GetLayerStates(
									colorScheme,
									EUIIconLayers.Foreground2 ) ) ?? Brushes.Transparent;

						_ActiveBrushes[EUIIconLayers.Foreground3] =
							GetLayerActiveBrush(
								iconAppearance.GetLayerStates(
									colorScheme,
									EUIIconLayers.Foreground3 ) ) ?? Brushes.Transparent;
					}
					else
					{
						ResetActiveBrushes();
					}

					// Builds the drawn brush from the layers just resolved; it does nothing before
					// the first arrange.
					SetBrush();

					if( HighlightUnsupportedSize &&
					    !IsIdealSize() )
					{
						// Written after SetBrush, so the Magenta background reaches the drawn
						// brush at the next SetBrush call, such as the next arrange.
						_ActiveBrushes[EUIIconLayers.Background] = Brushes.Magenta;
					}
				}
			}
		}

		/// <summary>
		/// Serves both as the appearance's Changed handler and as the shared path for other refresh
		/// triggers.
		/// </summary>
		private void OnIconAppearanceChanged( object sender, EventArgs args )
		{
			InvalidateVisual();
		}

		/// <summary>
		/// Whether the size is ideal depends on the size, so the highlight brushes are rebuilt
		/// first. Remeasuring leads to an arrange, which recomputes _RenderRect.
		/// </summary>
		private void UpdateRenderRect()
		{
			if( HighlightUnsupportedSize )
			{
				UpdateBrush();
			}

			if( _IsInitialized )
			{
				InvalidateMeasure();
			}
		}

		/// <summary>
		/// Keeps all four layer keys present with a neutral brush.
		/// </summary>
		private void ResetActiveBrushes()
		{
			_ActiveBrushes[EUIIconLayers.Background]
				= Brushes.Transparent;

			_ActiveBrushes[EUIIconLayers.Foreground1]
				= Brushes.Transparent;

			_ActiveBrushes[EUIIconLayers.Foreground2]
				= Brushes.Transparent;

			_ActiveBrushes[EUIIconLayers.Foreground3]
				= Brushes.Transparent;
		}

		/// <summary>
		/// Looks up the state group that matches the selection and activation flags, and falls back
		/// to the plain-state lookup when that group yields null. Example: activated and hovered,
		/// with ActivatedHovered and Activated both null, falls through to Hovered and then to
		/// Default. Every key used must be in the map, because the dictionary indexer throws
		/// KeyNotFoundException for a missing key; a null value is how a state opts out.
		/// </summary>
		private Brush GetLayerActiveBrush(
			IReadOnlyDictionary<UIIconAppearanceBase.EUIIconLayerStates, Brush> layerStates )
		{
			var result = ( IsIconSelected && IsIconActivated )
				? GetSelectedActivatedStateLayerBrush( layerStates )
				: IsIconSelected
					? GetSelectedStateLayerBrush( layerStates )
					: IsIconActivated
						? GetActivatedStateLayerBrush( layerStates )
						: null;

			return result ?? GetDefaultStateLayerBrush( layerStates );
		}

		private Brush GetDefaultStateLayerBrush(
			IReadOnlyDictionary<UIIconAppearanceBase.EUIIconLayerStates, Brush> layerStates )
		{
			// Disabled outranks pressed, which outranks hovered; a null brush at the chosen state
			// falls back to Default.
			Brush result = ( !IsIconEnabled || !IsEnabled ) ? layerStates[UIIconAppearanceBase.EUIIconLayerStates.Disabled]
				: IsIconPressed ? layerStates[UIIconAppearanceBase.EUIIconLayerStates.Pressed]
				: IsIconHovered ? layerStates[UIIconAppearanceBase.EUIIconLayerStates.Hovered]
				: null;

			return result ?? layerStates[UIIconAppearanceBase.EUIIconLayerStates.Default];
		}

		private Brush GetActivatedStateLayerBrush(
			IReadOnlyDictionary<UIIconAppearanceBase.EUIIconLayerStates, Brush> layerStates )
		{
			Brush result;

			// When enabled, a null pressed or hovered brush falls back to Activated. When
			// disabled, ActivatedDisabled is returned as is, so a null there makes the caller use
			// the plain states.
			if( IsIconEnabled && IsEnabled )
			{
				result = IsIconPressed
					? layerStates[UIIconAppearanceBase.EUIIconLayerStates.ActivatedPressed]
					: IsIconHovered
						? layerStates[UIIconAppearanceBase.EUIIconLayerStates.ActivatedHovered]
						: null;

				if( result == null )
				{
					return layerStates[UIIconAppearanceBase.EUIIconLayerStates.Activated];
				}
			}
			else
			{
				result = layerStates[UIIconAppearanceBase.EUIIconLayerStates.ActivatedDisabled];
			}

			return result;
		}

		private Brush GetSelectedStateLayerBrush(
			IReadOnlyDictionary<UIIconAppearanceBase.EUIIconLayerStates, Brush> layerStates )
		{
			Brush result;

			// Same shape as the activated lookup, using the Selected states.
			if( IsIconEnabled && IsEnabled )
			{
				result = IsIconPressed
					? layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedPressed]
					: IsIconHovered
						? layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedHovered]
						: null;

				if( result == null )
				{
					return layerStates[UIIconAppearanceBase.EUIIconLayerStates.Selected];
				}
			}
			else
			{
				result = layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedDisabled];
			}

			return result;
		}

		private Brush GetSelectedActivatedStateLayerBrush(
			IReadOnlyDictionary<UIIconAppearanceBase.EUIIconLayerStates, Brush> layerStates )
		{
			Brush result;

			// Same enabled and disabled split as the other groups, but its null fallback goes
			// through the selected and activated groups below before reaching the caller.
			if( IsIconEnabled && IsEnabled )
			{
				result = IsIconPressed
					? layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedPressed]
					: IsIconHovered
						? layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedHovered]
						: null;

				if( result == null )
				{
					result = layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedActivated];
				}
			}
			else
			{
				result = layerStates[UIIconAppearanceBase.EUIIconLayerStates.SelectedActivatedDisabled];
			}

			// A null result is tried against the selected group, then the activated group, before
			// the caller falls back to the plain states.
			return result ?? GetSelectedStateLayerBrush( layerStates ) ?? GetActivatedStateLayerBrush( layerStates );
		}

		private void SetBrush()
		{
			// Builds nothing in design mode or before the first arrange; in those cases _Brush
			// keeps whatever value it had.
			if( !_IsInDesignMode &&
			    !_RenderRect.IsEmpty &&
			    ( _ActiveBrushes.Count > 0 ) )
			{
				var effectiveIcon = ActiveIcon;
				// Uses ActiveIcon only when it is set and the icon is activated, otherwise Icon.
				// The brush is sized to the render rectangle and built from the current layer
				// brushes and color scheme.
				_Brush = ( ( effectiveIcon != null ) && IsIconActivated ? effectiveIcon : Icon )?.GetBrush(
					_RenderRect.Size,
					_ActiveBrushes,
					_ColorScheme.GetValueOrDefault() );
			}
		}
	}
}
