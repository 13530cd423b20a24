using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// This class provides functionality to dynamically implement an adorner on the <see cref="UIAdornedControl"/>
	/// via binding to the <see cref="IsAdornerVisible"/> property.
	/// </summary>
	[Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class UIAdornedControl : ContentControl, IDisposable
	{
		#region Fields (10) 

		/// <summary>
		/// Gets the type independent command for <see cref="P:IsAdornerVisible"/> = <value>true</value> resp. to show the adorner.
		/// </summary>
		public static readonly RoutedCommand ShowAdornerCommand;
		/// <summary>
		/// Gets the type independent command for <see cref="P:IsAdornerVisible"/> = <value>false</value> resp. to hide the adorner.
		/// </summary>
		public static readonly RoutedCommand HideAdornerCommand;

		/// <summary>
		/// Identifies the <see cref="AdornerContent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdornerContentProperty;
		/// <summary>
		/// Identifies the <see cref="AdornerOffsetLeft"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdornerOffsetLeftProperty;
		/// <summary>
		/// Identifies the <see cref="AdornerOffsetTop"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdornerOffsetTopProperty;
		/// <summary>
		/// Identifies the <see cref="HorizontalAdornerPlacement"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalAdornerPlacementProperty;
		/// <summary>
		/// Identifies the <see cref="IsAdornerVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsAdornerVisibleProperty;
		/// <summary>
		/// Identifies the <see cref="VerticalAdornerPlacement"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalAdornerPlacementProperty;

		/// <summary>
		/// Registered once for the class in the static constructor, so every instance handles both
		/// commands without bindings of its own.
		/// </summary>
		private static readonly CommandBinding _ShowAdornerCommandBinding;
		private static readonly CommandBinding _HideAdornerCommandBinding;

		/// <summary>
		/// Cached on first attach and cleared on detach, so each new attach looks the layer up
		/// again.
		/// </summary>
		private AdornerLayer _AdornerLayer;
		/// <summary>
		/// Non-null exactly while an adorner is attached; AttachAdorner and DetachAdorner use this
		/// as their guard.
		/// </summary>
		private UIFrameworkElementAdorner _Adorner;

		#endregion Fields 

		#region Properties (7) 

		/// <summary>
		/// Gets or sets the adorner content.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public FrameworkElement AdornerContent
		{
			get
			{
				return (FrameworkElement)GetValue(AdornerContentProperty);
			}
			set
			{
				SetValue(AdornerContentProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the x-axis offset (pixel) of the adorner.
		/// </summary>
		public double AdornerOffsetLeft
		{
			get
			{
				return (double)GetValue(AdornerOffsetLeftProperty);
			}
			set
			{
				SetValue(AdornerOffsetLeftProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the y-axis offset (pixel) of the adorner.
		/// </summary>
		public double AdornerOffsetTop
		{
			get
			{
				return (double)GetValue(AdornerOffsetTopProperty);
			}
			set
			{
				SetValue(AdornerOffsetTopProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the horizontal placement of the adorner.
		/// </summary>
		public EUIAdornerPlacement HorizontalAdornerPlacement
		{
			get
			{
				return (EUIAdornerPlacement)GetValue(HorizontalAdornerPlacementProperty);
			}
			set
			{
				SetValue(HorizontalAdornerPlacementProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the adorner is visible or not.
		/// </summary>
		public bool IsAdornerVisible
		{
			get
			{
				return (bool)GetValue(IsAdornerVisibleProperty);
			}
			set
			{
				SetValue(IsAdornerVisibleProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the vertical placement of the adorner.
		/// </summary>
		public EUIAdornerPlacement VerticalAdornerPlacement
		{
			get
			{
				return (EUIAdornerPlacement)GetValue(VerticalAdornerPlacementProperty);
			}
			set
			{
				SetValue(VerticalAdornerPlacementProperty, value);
			}
		}

		#endregion Properties 

		#region Constructors (2) 

		/// <summary>
		/// The commands must exist before the CommandBindings that reference them are created, and
		/// the bindings must exist before they are registered.
		/// </summary>
		static UIAdornedControl()
		{
			ShowAdornerCommand = new RoutedCommand("ShowAdorner", typeof(UIAdornedControl));
			HideAdornerCommand = new RoutedCommand("HideAdorner", typeof(UIAdornedControl));

			_ShowAdornerCommandBinding = new CommandBinding(ShowAdornerCommand, ShowAdornerCommandExecuted);
			_HideAdornerCommandBinding = new CommandBinding(HideAdornerCommand, HideAdornerCommandExecuted);

			AdornerContentProperty = DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(UIAdornedControl), new FrameworkPropertyMetadata(OnAdornerContentChanged));
			AdornerOffsetLeftProperty = DependencyProperty.Register("AdornerOffsetLeft", typeof(double), typeof(UIAdornedControl));
			AdornerOffsetTopProperty = DependencyProperty.Register("AdornerOffsetTop", typeof(double), typeof(UIAdornedControl));
			HorizontalAdornerPlacementProperty = DependencyProperty.Register("HorizontalAdornerPlacement", typeof(EUIAdornerPlacement), typeof(UIAdornedControl), new FrameworkPropertyMetadata(EUIAdornerPlacement.Inside));
			IsAdornerVisibleProperty = DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(UIAdornedControl), new FrameworkPropertyMetadata(OnIsAdornerVisibleChanged));
			VerticalAdornerPlacementProperty = DependencyProperty.Register("VerticalAdornerPlacement", typeof(EUIAdornerPlacement), typeof(UIAdornedControl), new FrameworkPropertyMetadata(EUIAdornerPlacement.Inside));

			CommandManager.RegisterClassCommandBinding(typeof(UIAdornedControl), _ShowAdornerCommandBinding);
			CommandManager.RegisterClassCommandBinding(typeof(UIAdornedControl), _HideAdornerCommandBinding);
		}
		/// <summary>
		/// Initializes a new instance of <see cref="UIAdornedControl"/>.
		/// </summary>
		public UIAdornedControl()
			: base()
		{
			// Dispose removes this handler again and calls OnUnloaded itself.
			Unloaded += OnUnloaded;
		}

		#endregion Constructors 

		#region Methods (6) 

		/// <summary>
		/// This method is invoked whenever this object gets unloaded.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
		{
		}

		public void Dispose()
		{
			// Invoke runs synchronously on the control's thread, so Dispose may be called from
			// another thread and still returns only after the cleanup ran.
			Dispatcher.Invoke(new Action(() =>
			{
				Unloaded -= OnUnloaded;
				// Passes null event arguments, so overrides of OnUnloaded must not rely on e.
				OnUnloaded(this, null);
			}));
		}

		/// <summary>
		/// GetAdornerLayer finds no layer before the control is in a visual tree. Retrying here
		/// attaches an adorner that was requested earlier.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ShowOrHideAdorner();
		}

		/// <summary>
		/// The binding is registered only for UIAdornedControl, so the target cast holds.
		/// </summary>
		private static void ShowAdornerCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			UIAdornedControl control = (UIAdornedControl)target;

			control.IsAdornerVisible = true;
		}
		private static void HideAdornerCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			UIAdornedControl control = (UIAdornedControl)target;

			control.IsAdornerVisible = false;
		}

		private void ShowOrHideAdorner()
		{
			if (IsAdornerVisible)
			{
				AttachAdorner();
			}
			else
			{
				DetachAdorner();
			}
		}
		private void AttachAdorner()
		{
			// Returns early while an adorner exists. Later changes to content, offsets or
			// placements take effect only after a detach and a new attach.
			if (_Adorner != null) return;

			// Without content nothing is attached, but IsAdornerVisible stays true. Setting
			// AdornerContent later attaches it through OnAdornerContentChanged.
			if (AdornerContent != null)
			{
				if (_AdornerLayer == null)
				{
					// Null when no adorner layer exists above this control; then nothing is
					// attached until the next property change or template application.
					_AdornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this);
				}
				if (_AdornerLayer != null)
				{
					// Placements and offsets are copied once here; changing the properties
					// afterwards does not move an attached adorner.
					_Adorner = new UIFrameworkElementAdorner(AdornerContent, this, HorizontalAdornerPlacement, VerticalAdornerPlacement, false)
					{
						OffsetLeft = AdornerOffsetLeft,
						OffsetTop = AdornerOffsetTop
					};
					_AdornerLayer.Add(_Adorner);

					// The DataContext is copied once at attach time; later DataContext changes on
					// this control are not forwarded to the content.
					LinkAdornerDataContext();
				}
			}
		}
		private void DetachAdorner()
		{
			// Nothing attached means nothing to remove, so hiding twice is harmless.
			if ((_AdornerLayer == null) || (_Adorner == null)) return;

			_AdornerLayer.Remove(_Adorner);
			_Adorner.DisconnectChild();
			_Adorner = null;
			// Forces a fresh lookup on the next attach, because the control may then sit under a
			// different adorner layer.
			_AdornerLayer = null;
		}

		private void LinkAdornerDataContext()
		{
			if (AdornerContent != null)
			{
				AdornerContent.DataContext = DataContext;
			}
		}

		private static void OnIsAdornerVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			UIAdornedControl control = (UIAdornedControl)o;

			control.ShowOrHideAdorner();
		}
		/// <summary>
		/// A content change while hidden only reaches DetachAdorner, which returns at once.
		/// </summary>
		private static void OnAdornerContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			UIAdornedControl control = (UIAdornedControl)o;

			control.ShowOrHideAdorner();
		}

		#endregion Methods 
	}
}
