/*
 * A drop-down color picker control that keeps a Brush selection and a Color selection in step, and
 * grows a list of custom colors as new colors are picked. Setting SelectedBrush or SelectedColor
 * first runs its coercion, which may hold the value back until load or append it to
 * CustomColorsSource. The change callback then writes the matching value to the other property
 * under a reentrancy flag and raises SelectionChanged. Values held back before load are applied
 * again by InitializeDeferredValues, called from OnLoaded or OnApplyTemplate. The template's popup
 * is looked up in OnApplyTemplate, and its open and close events drive the mouse cursor, a
 * UISettings flag and the Opened and Closed events.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// The template must supply a Popup named PART_Popup. OnApplyTemplate looks it up through
	/// GetTemplateChild&lt;T&gt;, which throws when the part is absent or of another type.
	/// </summary>
	[TemplatePart(Name = PopupName, Type= typeof(Popup))] 
	public class UIColorChooser : Control, IDisposable
	{
		#region Constants...

		public enum LayerActive
		{
			BgFill = 0,
			BgStroke = 1,
			ItemBgStroke = 2,
			ItemBgFill = 3,
			ItemIcn = 4,
			TransparentIcn = 5
		}

		public enum LayerDefault
		{
			BgFill = 0,
			BgStroke = 1,
			BgInnerStroke = 2,
			Icn = 3,
			PopUpStroke = 4,
			Arrow = 5
		}

		/// <summary>
		/// Only Margin has an explicit value, so Height, Width and ToggleButtonWidth take 1, 2 and
		/// 3 by implicit numbering.
		/// </summary>
		public enum Spacing
		{
			Margin = 0,
			Height,
			Width,
			ToggleButtonWidth
		}

		public const string PopupName = "PART_Popup";

		#endregion Constants...

		#region DependencyProperties...

		/// <summary>
		/// The default collection is read once at registration, so every instance that keeps the
		/// default shares that same object.
		/// </summary>
		public static readonly DependencyProperty AdvancedColorsSourceProperty = DependencyProperty.Register("AdvancedColorsSource",
			typeof(System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>), typeof(UIColorChooser), new FrameworkPropertyMetadata(UIColorChooserHelpers.DefaultAdvancedItems,
				FrameworkPropertyMetadataOptions.AffectsArrange));

		public static readonly DependencyProperty AdvancedColorsVisibilityProperty = DependencyProperty.Register("AdvancedColorsVisibility", 
			typeof(UIColorChooserAdvancedColorsVisibility), typeof(UIColorChooser), new FrameworkPropertyMetadata(UIColorChooserAdvancedColorsVisibility.Collapsed, 
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Replacing the custom list runs UpdateCustomColors again for the current SelectedColor. A
		/// color picked before the list arrived is then added to it if no source holds it yet.
		/// </summary>
		public static readonly DependencyProperty CustomColorsSourceProperty = DependencyProperty.Register("CustomColorsSource",
			typeof(System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>), typeof(UIColorChooser), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) =>
				{
					var element = (UIColorChooser)o;
					element.OnCustomColorsSourceChanged();
				}));

		public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(UIColorChooser), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Both callbacks cast to SolidColorBrush, so any other Brush reaches coercion as null and
		/// is stored as null. Like any null, it then resets SelectedColor to DefaultColor.
		/// </summary>
		public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(UIColorChooser), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, args) =>
				{
					var element = (UIColorChooser)o;
					element.OnSelectedBrushChanged(args.NewValue as SolidColorBrush);
				}, (o, value) =>
				{
					var element = (UIColorChooser)o;
					return element.CoerceSelectedBrush(value as SolidColorBrush);
				}));

		/// <summary>
		/// Coercion runs before the change callback. A color set before load is stored as
		/// DefaultColor and kept in _SelectedColorDeferredInitialize until InitializeDeferredValues
		/// sets it again.
		/// </summary>
		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(UIColorChooser), new FrameworkPropertyMetadata(DefaultColor, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, args) =>
				{
					var element = (UIColorChooser)o;
					element.OnSelectedColorChanged(args.NewValue as Color?);
				}, (o, value) =>
				{
					var element = (UIColorChooser)o;
					return element.CoerceSelectedColor(value as Color?);
				}));

		public static readonly DependencyProperty StandardColorsSourceProperty = DependencyProperty.Register("StandardColorsSource", 
			typeof(System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>), typeof(UIColorChooser), 
				new FrameworkPropertyMetadata(UIColorChooserHelpers.DefaultStandardItems,
				FrameworkPropertyMetadataOptions.AffectsArrange));

		#endregion DependencyProperties...
		#region Events...

		/// <summary>
		/// Raised once for each outside change to SelectedBrush or SelectedColor, because the
		/// nested sync callback returns early while the lock flag is set.
		/// </summary>
		public event EventHandler SelectionChanged;

		public event EventHandler Opened;

		public event EventHandler Closed;

		#endregion Events...
		#region Constructors...

		/// <summary>
		/// Initializes an instance of the <see cref="UIColorChooser"/> class.
		/// </summary>
		public UIColorChooser()
		{
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			// CustomColors and CommonColors start empty. StandardColors copies the default
			// standard items into its own collection, which is separate from StandardColorsSource.
			CustomColors = new System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserBrushItem>();
			CommonColors = new System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserItem>();
			StandardColors = new System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserBrushItem>(UIColorChooserHelpers.DefaultStandardItems);
			// Picking an item writes its brush to SelectedBrush, which also updates SelectedColor
			// through the change callbacks, and then closes the drop-down by setting IsOpen to
			// false.
			SelectionCommand = new RelayCommand<Brush>(brush =>
				{
					this.UpdateBoundValue(SelectedBrushProperty, brush);
					this.UpdateBoundValue(IsOpenProperty, false);
				});
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// In design mode _IsLoaded stays false, so coerced colors keep being deferred and are
			// not applied here.
			if(DesignerProperties.GetIsInDesignMode(this))
				return;

			_IsLoaded = true;
			InitializeDeferredValues();
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Clearing the flag makes later SelectedColor writes defer again until the next Loaded
			// event or template application.
			_IsLoaded = false;
		}

		#endregion Constructors...
		#region IDisposable implementation...

		/// <summary>
		/// Releases resources used by the <see cref="UIColorChooser"/>.
		/// </summary>
		public void Dispose()
		{
			// Runs on the control's dispatcher, so Dispose may be called from another thread. It
			// detaches the Unloaded handler and clears _IsLoaded directly, passing a null event
			// argument that the handler does not read.
			Dispatcher.Invoke(() =>
			{
				Unloaded -= OnUnloaded;
				OnUnloaded(this, null);
			});
        }

		#endregion IDisposable implementation...

		public override void OnApplyTemplate()
		{
			// Detaches the previous popup's binding and handlers first, so a second template
			// application leaves none of them on the old popup.
			if(_Popup != null)
			{
				BindingOperations.ClearBinding(_Popup, Popup.HorizontalOffsetProperty);
				_Popup.Opened -= OnPopupOpened;
				_Popup.Closed -= OnPopupClosed;
				_Popup = null;
			}

			base.OnApplyTemplate();

			if(DesignerProperties.GetIsInDesignMode(this))
				return;

			ApplyTemplate();
			
			// Marking the control loaded here lets deferred selection values apply as soon as the
			// template exists, even before the Loaded event.
			_IsLoaded = true;
			InitializeDeferredValues();

			_Popup = this.GetTemplateChild<Popup>(PopupName);

			// The popup's horizontal offset follows the UISettings InternalVariable2 value on this
			// control, one way.
			BindingOperations.SetBinding(_Popup, Popup.HorizontalOffsetProperty, new Binding
				{
					Source = this,
					Path = new PropertyPath(UISettings.InternalVariable2Property),
					Mode = BindingMode.OneWay
				});

			_Popup.Opened += OnPopupOpened;
			_Popup.Closed += OnPopupClosed;
		}

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new UIFrameworkElementAutomationPeer(this);
		}
		
		protected T GetTemplateChild<T>(string controlName) where T : FrameworkElement
		{
			// The pattern match rejects both a missing part (null) and one of the wrong type.
			if(GetTemplateChild(controlName) is T child)
				return child;

			throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T), null);
		}

		private void OnPopupOpened(object sender, EventArgs e)
		{
			// The arrow cursor overrides the application's cursor while the popup is open;
			// OnPopupClosed resets it to null.
			Mouse.OverrideCursor = UICursors.Arrow;

			if(_Popup?.Child is FrameworkElement child)
			{
				// Compares the left screen edge of the popup content with that of the control. A
				// negative difference means the popup opened further left: content at X=80 and
				// control at X=100 give -20.
				if(DoubleFloatHelpers.Compare(child.PointToScreen(new Point(0, 0)).X - PointToScreen(new Point(0, 0)).X, 0) < 0)
				{
					// Writes true only when the stored value is not already the boolean true, so
					// opening again in the same position sets nothing. The else branch does the
					// same for false.
					if(!(UISettings.GetInternalVariable(this) is bool true1) || !true1)
						UISettings.SetInternalVariable(this, true);
					
				}
				else
				{
					if(!(UISettings.GetInternalVariable(this) is bool false1) || false1)
						UISettings.SetInternalVariable(this, false);
				}
			}
			
			Opened?.Invoke(this, e);
		}

		private void OnPopupClosed(object sender, EventArgs e)
		{
			Mouse.OverrideCursor = null;
			Closed?.Invoke(this, e);
		}

		private void InitializeDeferredValues()
		{
			// A pending brush wins: it is applied and the method returns, leaving any pending
			// color in place, since setting the brush also sets SelectedColor.
			if(_SelectedBrushDeferredInitialize != null)
			{
				SetCurrentValue(SelectedBrushProperty, _SelectedBrushDeferredInitialize);
				_SelectedBrushDeferredInitialize = null;

				return;
			}

			// A deferred DefaultColor is skipped, since it equals the value coercion already
			// stored.
			if(_SelectedColorDeferredInitialize.HasValue && _SelectedColorDeferredInitialize.Value != DefaultColor)
			{
				SetCurrentValue(SelectedColorProperty, _SelectedColorDeferredInitialize.Value);
				_SelectedColorDeferredInitialize = null;
			}
		}

		private void OnSelectedBrushChanged(SolidColorBrush newValue)
		{
			// The flag breaks the loop between the two properties. The write to SelectedColor
			// below calls OnSelectedColorChanged, which returns at once.
			if(_IsSetSelectedColorLocked)
				return;

			_IsSetSelectedColorLocked = true;

			// A null brush, including any non-solid brush cast to null, maps to DefaultColor. A
			// solid brush writes its color only when it differs: an opaque red brush while
			// SelectedColor is already opaque red writes nothing.
			if(newValue == null)
			{
				this.UpdateBoundValue(SelectedColorProperty, DefaultColor);
			}
			else if(SelectedColor != newValue.Color)
			{
				this.UpdateBoundValue(SelectedColorProperty, newValue.Color);
			}

			_IsSetSelectedColorLocked = false;
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnSelectedColorChanged(Color? newValue)
		{
			if(_IsSetSelectedColorLocked)
				return;

			_IsSetSelectedColorLocked = true;

			// DefaultColor means no selection and clears SelectedBrush. Any other color gets a new
			// SolidColorBrush only when the current brush is not a solid brush of that color.
			if(!newValue.HasValue || newValue == DefaultColor)
			{
				this.UpdateBoundValue(SelectedBrushProperty, null);
			}
			else if((SelectedBrush as SolidColorBrush)?.Color != newValue.Value)
			{
				this.UpdateBoundValue(SelectedBrushProperty, new SolidColorBrush(newValue.Value));
			}

			_IsSetSelectedColorLocked = false;
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private Brush CoerceSelectedBrush(Brush value)
		{
			// Acts only when a brush is already waiting. Before load, the newest value takes that
			// brush's place and null is stored meanwhile.
			if(!_IsLoaded && _SelectedBrushDeferredInitialize != null)
			{
				_SelectedBrushDeferredInitialize = value;

				return null;
			}

			if(value == null)
				return null;

			// Coercion has a side effect here: the color is offered to the custom list before the
			// brush is accepted.
			if(value is SolidColorBrush brush)
			{
				UpdateCustomColors(brush.Color);
				return brush;
			}

			// A brush that is not solid keeps the current SelectedBrush.
			return SelectedBrush;
		}

		private Color CoerceSelectedColor(Color? value)
		{
			if(value.HasValue)
			{
				// Before load the color is parked and DefaultColor is returned, so the color is
				// neither stored nor offered to the custom list until InitializeDeferredValues
				// sets it again.
				if(!_IsLoaded)
				{
					_SelectedColorDeferredInitialize = value.Value;
					return DefaultColor;
				}

				UpdateCustomColors(value.Value);
				return value.Value;
			}

			// A null input keeps the current color.
			return SelectedColor;
		}

		private void UpdateCustomColors(Color value)
		{
			// Adds only when the custom source implements IList and the color is not DefaultColor.
			// A null source, or one that is not an IList, leaves everything unchanged.
			if(CustomColorsSource is System.Collections.IList customColorsList && value != DefaultColor)
			{
				var brush = new SolidColorBrush(value);
				// Each of the three sources counts as empty when null. A color is a duplicate when
				// UIColorsHelpers.Equals matches it against any item's brush, so picking a
				// standard color adds no custom entry.
				var exist = (StandardColorsSource ?? Enumerable.Empty<IUIGradientChooserBrushItem>()).Concat(AdvancedColorsSource ?? Enumerable.Empty<IUIGradientChooserBrushItem>()).Concat(CustomColorsSource ?? Enumerable.Empty<IUIGradientChooserBrushItem>()).Select(item => item.Brush.ToBrush()).Any(item => UIColorsHelpers.Equals(brush, item));

				if(!exist)
					customColorsList.Add(new UIGradientChooserBrushItem { Brush = brush.ToUIBrushData() });
			}
		}

		private void OnCustomColorsSourceChanged()
		{
			UpdateCustomColors(SelectedColor);
		}

		#region Wpf converters...

		/// <summary>
		/// Converter instances shared by every UIColorChooser; they keep no per-control state.
		/// </summary>
		public static System.Windows.Data.IValueConverter AdvancedColorsVisibilityToIsExpanded { get; } = new AdvancedColorsVisibilityToIsExpandedInt();

		public static System.Windows.Data.IMultiValueConverter BrightnessToColorSchemeConverter { get; } = new BrightnessToColorSchemeConverterInt();

		public static System.Windows.Data.IValueConverter BrushTransparencyToVisibilityConverter { get; } = new BrushTransparencyToVisibilityConverterInt();

		public static System.Windows.Data.IValueConverter TransparentBrushToSolidBrushConverter { get; } = new TransparentBrushToSolidBrushConverterInt();

		public static System.Windows.Data.IMultiValueConverter CheckMarkVisibilityConverter { get; } = new CheckMarkVisibilityConverterInt();

		public static System.Windows.Data.IValueConverter ParentToCommandConverter { get; } = new ParentToCommandConverterInt();

		public static System.Windows.Data.IMultiValueConverter BrightnessBackgroundToBorderBrushConverter { get; } = new BrightnessBackgroundToBorderBrushConverterInt();

		#endregion Wpf converters...

		// ReSharper disable ConvertToNullCoalescingCompoundAssignment

		#region DependencyProperties wrappers...

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a collection for the custom colors.")]
		public System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> AdvancedColorsSource
		{
			get
			{
				return (System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>)GetValue(AdvancedColorsSourceProperty);
			}

			set
			{
				SetValue(AdvancedColorsSourceProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a UIColorChooserAdvancedColorsVisibility value to control the visibility and Expand / Collapse functionality of the Advanced / Custom colors section.")]
		public UIColorChooserAdvancedColorsVisibility AdvancedColorsVisibility
		{
			get
			{
				return (UIColorChooserAdvancedColorsVisibility)GetValue(AdvancedColorsVisibilityProperty);
			}

			set
			{
				SetValue(AdvancedColorsVisibilityProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a collection for the custom colors.")]
		public System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> CustomColorsSource
		{
			get
			{
				return (System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>)GetValue(CustomColorsSourceProperty);
			}

			set
			{
				SetValue(CustomColorsSourceProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a value that indicates whether the drop-down is currently open.")]
		public bool IsOpen
		{
			get
			{
				return (bool)GetValue(IsOpenProperty);
			}

			set
			{
				SetValue(IsOpenProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a selected Brush. The corresponding item is marked as selected, if available, otherwise it is added to the CustomColors.")]
		public Brush SelectedBrush
		{
			get
			{
				return (Brush)GetValue(SelectedBrushProperty);
			}

			set
			{
				SetValue(SelectedBrushProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a selected Color. The corresponding item is marked as selected, if available, otherwise it is added to the CustomColors.")]
		public Color SelectedColor
		{
			get
			{
				return (Color)GetValue(SelectedColorProperty);
			}

			set
			{
				SetValue(SelectedColorProperty, value);
			}
		}

		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a collection for the custom colors.")]
		public System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> StandardColorsSource
		{
			get
			{
				return (System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem>)GetValue(StandardColorsSourceProperty);
			}

			set
			{
				SetValue(StandardColorsSourceProperty, value);
			}
		}

		#endregion DependencyProperties wrappers...
		// ReSharper restore ConvertToNullCoalescingCompoundAssignment

		#region Public properties

		/// <summary>
		/// Gets a collection of custom colors
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserBrushItem> CustomColors { get; }

		public System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserItem> CommonColors { get; }

		public System.Collections.ObjectModel.ObservableCollection<IUIGradientChooserBrushItem> StandardColors { get; }

		/// <summary>
		/// Counts CustomColors, the collection created in the constructor, not CustomColorsSource.
		/// </summary>
		public bool HasCustomColors
		{
			get { return CustomColors.Count > 0; }
		}

		/// <summary>
		/// Private, so the template reaches it only through ParentToCommandConverter.
		/// </summary>
		private ICommand<Brush> SelectionCommand { get; }

		#endregion Public properties
		#region Private...
		
		/// <summary>
		/// All four channels are zero. Both sync callbacks treat this color as nothing selected,
		/// and UpdateCustomColors never adds it.
		/// </summary>
		internal static readonly Color DefaultColor = new Color { A = 0, R = 0, B = 0, G = 0 };

		/// <summary>
		/// Values held back by coercion while _IsLoaded is false, applied later by
		/// InitializeDeferredValues.
		/// </summary>
		private Color? _SelectedColorDeferredInitialize;
		private Brush _SelectedBrushDeferredInitialize;
		private Popup _Popup;
		/// <summary>
		/// Reentrancy flag shared by both change callbacks.
		/// </summary>
		private bool _IsSetSelectedColorLocked;
		private bool _IsLoaded;

		#region Wpf converters classes...

		private class AdvancedColorsVisibilityToIsExpandedInt : System.Windows.Data.IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// The parameter is only checked for its type; the bound value alone decides the
				// result.
				if(value == DependencyProperty.UnsetValue || !(value is UIColorChooserAdvancedColorsVisibility visibility) || !(parameter is UIColorChooserAdvancedColorsVisibility))
					return Binding.DoNothing;

				// Any visibility other than Collapsed and Hidden, such as Expanded, yields true.
				return visibility != UIColorChooserAdvancedColorsVisibility.Collapsed && visibility != UIColorChooserAdvancedColorsVisibility.Hidden;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if(value == DependencyProperty.UnsetValue || !(value is bool isExpanded) || !(parameter is UIColorChooserAdvancedColorsVisibility visibility))
					return Binding.DoNothing;

				// When the parameter is Expanded, the toggle state decides: true gives Expanded
				// and false gives Collapsed. Any other parameter is returned unchanged, whatever
				// the toggle says.
				return visibility != UIColorChooserAdvancedColorsVisibility.Expanded ? visibility : (isExpanded ? UIColorChooserAdvancedColorsVisibility.Expanded : UIColorChooserAdvancedColorsVisibility.Collapsed);
			}
		}

		private class BrightnessToColorSchemeConverterInt : System.Windows.Data.IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if(values == DependencyProperty.UnsetValue || values == null || values.Length != 2 || !(values[0] is SolidColorBrush background))
					return Binding.DoNothing;

				// A fully transparent background keeps the passed scheme, mapping anything but
				// Dark to Brite. Otherwise a brightness below 130 gives Dark: a brightness of 90
				// yields Dark and one of 200 yields Brite.
				return background.Color.A == 0 ? ((Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme)values[1] == Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme.Dark
					? Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme.Dark : Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme.Brite) : (background.Color.GetBrightnessAlternative() < 130d ? Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme.Dark : Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme.Brite);
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		private class BrightnessBackgroundToBorderBrushConverterInt : System.Windows.Data.IMultiValueConverter
		{
			public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// Expects the border color, the item color and a fallback brush, in that order.
				if(values == DependencyProperty.UnsetValue || values == null || values.Length != 3 || !(values[0] is SolidColorBrush colorBorder) || !(values[1] is SolidColorBrush colorItem) ||
					!(values[2] is Brush brush))
					return Binding.DoNothing;

				var brightIcn = colorBorder.Color.GetBrightnessW3C();
				var brightBg = colorItem.Color.GetBrightnessW3C();
				// When the two W3C brightness values differ by at least 10 and the border color is
				// not fully transparent, the border becomes Transparent. Values of 120 and 125
				// differ by only 5, so the fallback brush is returned.
				if(Math.Abs(brightIcn - brightBg) >= 10 && colorBorder.Color.A != 0)
					return Brushes.Transparent;

				return brush;
			}

			public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		private class BrushTransparencyToVisibilityConverterInt : System.Windows.Data.IValueConverter
		{
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if(value == DependencyProperty.UnsetValue || !(value is SolidColorBrush brush))
					return Binding.DoNothing;

				// Shows the element for any brush that can be seen through, either through Opacity
				// below 1 or through alpha under 255.
				return DoubleFloatHelpers.Compare(brush.Opacity, 1d) < 0 || brush.Color.A < 255 ? Visibility.Visible : Visibility.Collapsed;
			}

			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		private class TransparentBrushToSolidBrushConverterInt : System.Windows.Data.IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if(value == DependencyProperty.UnsetValue || !(value is SolidColorBrush brush))
					return Binding.DoNothing;

				// Fully opaque and fully transparent colors pass through unchanged when Opacity is
				// at least 1. A color with alpha 128 becomes a new brush with alpha 255 and the
				// same R, G and B, and the new brush's Opacity is the default of 1.
				if(DoubleFloatHelpers.Compare(brush.Opacity, 1d) >= 0 && (brush.Color.A >= 255 || brush.Color.A <= 0))
					return brush;

				return new SolidColorBrush(Color.FromArgb(255, brush.Color.R, brush.Color.G, brush.Color.B));
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		private class CheckMarkVisibilityConverterInt : System.Windows.Data.IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// Unlike the other converters, bad input yields Collapsed instead of
				// Binding.DoNothing, so the check mark is hidden rather than left as it was.
				if(values == DependencyProperty.UnsetValue || values?.Length != 2 || !(values[0] is Brush brushItem) || !(values[1] is Brush brushSelected))
					return Visibility.Collapsed;

				return UIColorsHelpers.Equals(brushItem, brushSelected) ? Visibility.Visible : Visibility.Collapsed;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		private class ParentToCommandConverterInt : System.Windows.Data.IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if(value == DependencyProperty.UnsetValue || !(value is UIColorChooser parent))
					return Binding.DoNothing;

				// Hands the template the private SelectionCommand of the chooser it is bound to.
				return parent.SelectionCommand;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		#endregion Wpf converters classes...

		#endregion Private...
	}
}
