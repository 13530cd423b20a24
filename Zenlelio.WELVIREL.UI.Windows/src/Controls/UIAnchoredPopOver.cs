using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// This class represents a specialized <see cref="UIAnchoredPopOver"/> control which displays a pop-up of items.
	/// </summary>
	[TemplatePart(Name = TOGGLE_BUTTON_NAME, Type = typeof(UIToggleButton))]
	[TemplatePart(Name = POP_OVER_NAME, Type = typeof(UIPopOver))]
	public sealed class UIAnchoredPopOver : UIBaseItemsSourceControl<UIPopOver, System.Collections.IEnumerable>
	{
		#region Enums (1) 

		/// <summary>
		/// This enumeration represents possible spacing reference sizes.
		/// </summary>
		public enum Spacing
		{
			/// <summary>
			/// The width reference is used.
			/// </summary>
			Width = 0,
			/// <summary>
			/// The height reference is used.
			/// </summary>
			Height,
		}

		#endregion Enums 

		#region Fields (6) 

		/// <summary>
		/// These names must match the x:Name of the parts in the control template.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal const string TOGGLE_BUTTON_NAME = "PART_ToggleButton";
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal const string POP_OVER_NAME = "PART_PopOver";

		/// <summary>
		/// Null until Initialize finds the template parts, and reset to null by Release.
		/// </summary>
		private UIToggleButton _ToggleButton;
		private UIPopOver _PopOver;

		/// <summary>
		/// Identifies the <see cref="Icon"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IconProperty;
		/// <summary>
		/// Identifies the <see cref="Header"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty;
		/// <summary>
		/// Identifies the <see cref="IsPopupOpen"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPopupOpenProperty;
		/// <summary>
		/// Identifies the <see cref="RasterColumns"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RasterColumnsProperty;

		#endregion Fields 

		#region Properties (4) 

		/// <summary>
		/// Gets or sets the <see cref="UIIconBase"/> that is used for display.
		/// </summary>
		public UIIconBase Icon
		{
			get
			{
				return (UIIconBase)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets a value, that defines the header.
		/// </summary>
		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a value, that defines the header.")]
		public string Header
		{
			get
			{
				return (string)GetValue(HeaderProperty);
			}
			set
			{
				SetValue(HeaderProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether popup is open or not.
		/// </summary>
		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets a value indicating whether popup is open or not.")]
		public bool IsPopupOpen
		{
			get
			{
				return (bool)GetValue(IsPopupOpenProperty);
			}
			set
			{
				SetValue(IsPopupOpenProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		[System.ComponentModel.Category("UI")]
		[System.ComponentModel.Description("Gets or sets the number of columns.")]
		public byte RasterColumns
		{
			get
			{
				return (byte)GetValue(RasterColumnsProperty);
			}
			set
			{
				SetValue(RasterColumnsProperty, value);
			}
		}

		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Initializes the static members of the <see cref="UIAnchoredPopOver"/> class. 
		/// </summary>
		static UIAnchoredPopOver()
		{
			IconProperty = DependencyProperty.Register("Icon", typeof(UIIconBase), typeof(UIAnchoredPopOver), new PropertyMetadata(null));
			HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(UIAnchoredPopOver), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.AffectsArrange));
			// BindsTwoWayByDefault lets bindings on IsPopupOpen receive the changes made by the
			// toggle button and the close command.
			IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(UIAnchoredPopOver), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
			// The byte type limits the column count to 0 through 255; the default is 8.
			RasterColumnsProperty = DependencyProperty.Register("RasterColumns", typeof(byte), typeof(UIAnchoredPopOver), new FrameworkPropertyMetadata((byte)8, FrameworkPropertyMetadataOptions.AffectsMeasure));
			// Makes WPF use the theme style keyed on this type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UIAnchoredPopOver), new FrameworkPropertyMetadata(typeof(UIAnchoredPopOver)));
		}

		#endregion Constructors 

		#region Methods (7) 

		/// <summary>
		/// Initializes the generated template parts.
		/// </summary>
		protected override void Initialize()
		{
			// The null checks keep repeated Initialize calls from fetching parts and adding
			// bindings twice.
			if (_ToggleButton == null)
			{
				// The template must supply this part, because the bindings below need a non-null
				// target.
				_ToggleButton = this.GetTemplateChild<UIToggleButton>(TOGGLE_BUTTON_NAME);

				// Two-way, so checking the button opens the pop-over and closing it unchecks the
				// button.
				System.Windows.Data.BindingOperations.SetBinding(_ToggleButton, UIToggleButton.IsCheckedProperty, new Binding()
				{
					Source = this,
					Path = new PropertyPath(IsPopupOpenProperty),
					Mode = BindingMode.TwoWay
				});
				System.Windows.Data.BindingOperations.SetBinding(_ToggleButton, UIToggleButton.IconProperty, new Binding()
				{
					Source = this,
					Path = new PropertyPath(IconProperty),
					Mode = BindingMode.OneWay
				});
			}
			if (_PopOver == null)
			{
				_PopOver = this.GetTemplateChild<UIPopOver>(POP_OVER_NAME);

				System.Windows.Data.BindingOperations.SetBinding(_PopOver, UIPopOver.HeaderProperty, new Binding()
				{
					Source = this,
					Path = new PropertyPath(HeaderProperty),
					Mode = BindingMode.OneWay
				});
				System.Windows.Data.BindingOperations.SetBinding(_PopOver, UIPopOver.RasterColumnsProperty, new Binding()
				{
					Source = this,
					Path = new PropertyPath(RasterColumnsProperty),
					Mode = BindingMode.OneWay
				});

				// SetCurrentValue keeps an existing binding on IsPopupOpen alive, where a plain
				// set would replace it with a local value. The close command is enabled only while
				// Header is not null; an empty header still enables it.
				_PopOver.CloseCommand = new RelayCommand(() => SetCurrentValue(IsPopupOpenProperty, false), () => Header != default);
			}

			// _PopOver is assigned before this call, so GetItemsContainer and
			// GetItemsContainerItems return it during base initialization.
			base.Initialize();
		}
		/// <summary>
		/// Releases the generated template parts.
		/// </summary>
		protected override void Release()
		{
			// Runs while the parts are still assigned, so the container getters still return the
			// pop-over during base release.
			base.Release();

			if (_ToggleButton != null)
			{
				_ToggleButton.Command = null;

				BindingOperations.ClearBinding(_ToggleButton, UIToggleButton.IsCheckedProperty);
				BindingOperations.ClearBinding(_ToggleButton, UIToggleButton.IconProperty);

				_ToggleButton = null;
			}
			if (_PopOver != null)
			{
				// Removes the command so the released pop-over can no longer close this control.
				_PopOver.CloseCommand = null;

				BindingOperations.ClearBinding(_PopOver, UIPopOver.HeaderProperty);
				BindingOperations.ClearBinding(_PopOver, UIPopOver.RasterColumnsProperty);

				// Clearing the fields lets the next Initialize fetch the parts of a new template.
				_PopOver = null;
			}
		}

		protected override UIPopOver GetItemsContainer()
		{
			return _PopOver;
		}
		protected override System.Collections.IList GetItemsContainerItems()
		{
			// Null before Initialize and after Release.
			return _PopOver?.Items;
		}
		protected override DependencyProperty GetItemsContainerItemsSource()
		{
			// These identifiers come from the base class closed over ItemsControl, not over
			// UIPopOver.
			return UIBaseItemsSourceControl<ItemsControl, System.Collections.IEnumerable>.ItemsSourceProperty;
		}
		protected override DependencyProperty GetItemsContainerItemTemplate()
		{
			return UIBaseItemsSourceControl<ItemsControl, System.Collections.IEnumerable>.ItemTemplateProperty;
		}
		protected override DependencyProperty GetItemsContainerItemTemplateSelector()
		{
			return UIBaseItemsSourceControl<ItemsControl, System.Collections.IEnumerable>.ItemTemplateSelectorProperty;
		}

		#endregion Methods 
	}
}
