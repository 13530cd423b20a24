using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
	/// <summary>
	/// UI repeat button
	/// </summary>
	[TemplatePart(Name = IconControlName, Type = typeof(UIIconControl))]
	public class UIRepeatButton : RepeatButton, IDisposable {
		/// <summary>
		/// Name of the UI icon control template part.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public const string IconControlName = "PART_IconControl";

		/// <summary>
		/// Mode attached dependency property
		/// </summary>
		public static readonly DependencyProperty ModeProperty;
		/// <summary>
		/// CornerRadiusProperty dependency property
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty;
		/// <summary>
		/// Icon dependency property
		/// </summary>
		public static readonly DependencyProperty IconProperty;
		/// <summary>
		/// IconAppearance dependency property
		/// </summary>
		public static readonly DependencyProperty IconAppearanceProperty;

		/// <summary>
		/// Gets or sets the button mode
		/// </summary>
		public EButtonMode Mode {
			get {
				return (EButtonMode)GetValue(ModeProperty);
			}

			set {
				SetValue(ModeProperty, value);
			}
		}

		/// <summary>
		/// Gets the button mode
		/// </summary>
		/// <param name="element">The element where the mode should be retrieved for</param>
		public static EButtonMode GetMode(UIElement element) {
			if (element == null) {
				throw new NullReferenceException($"The passed parameter {nameof(element)} was a null reference.");
			}

			return (EButtonMode)element.GetValue(ModeProperty);
		}
		/// <summary>
		/// Sets the button mode
		/// </summary>
		/// <param name="element">The element where the mode should be set for</param>
		/// <param name="value">The mode that should be set</param>
		public static void SetMode(UIElement element, EButtonMode value) {
			if (element == null) {
				throw new NullReferenceException($"The passed parameter {nameof(element)} was a null reference.");
			}

			element.SetValue(ModeProperty, value);
		}

		/// <summary>
		/// Gets or sets the corner radius
		/// </summary>
		public CornerRadius CornerRadius {
			get {
				return (CornerRadius)GetValue(CornerRadiusProperty);
			}
			set {
				SetValue(CornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the icon
		/// </summary>
		public UIIconBase Icon {
			get {
				return (UIIconBase)GetValue(IconProperty);
			}
			set {
				SetValue(IconProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a preset for the icon appearance
		/// </summary>
		[Category("UI")]
		[Description("Gets or sets a preset for the icon appearance")]
		public UIIconAppearanceBase IconAppearance {
			get {
				return (UIIconAppearanceBase)GetValue(IconAppearanceProperty);
			}
			set {
				SetValue(IconAppearanceProperty, value);
			}
		}

		private UIIconControl _IconControl;
		private bool _IsTemplateApplied;
		private object _DeferredCommand;


		static UIRepeatButton() {
			ModeProperty = DependencyProperty.RegisterAttached(
				nameof(Mode),
				typeof(EButtonMode),
				typeof(UIRepeatButton),
				new FrameworkPropertyMetadata(
					EButtonMode.DefaultSmall,
					FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure
				)
			);
			CornerRadiusProperty = DependencyProperty.Register(
				nameof(CornerRadius),
				typeof(CornerRadius),
				typeof(UIRepeatButton),
				new PropertyMetadata(default(CornerRadius))
			);
			IconProperty = DependencyProperty.Register(
				nameof(Icon),
				typeof(UIIconBase),
				typeof(UIRepeatButton),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.AffectsMeasure,
					(o, args) => (o as UIRepeatButton)?.OnIconChanged(args.NewValue as UIIconBase)
				)
			);
			IconAppearanceProperty = DependencyProperty.Register(
				nameof(IconAppearance),
				typeof(UIIconAppearanceBase),
				typeof(UIRepeatButton),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.AffectsRender,
					(o, args) => (o as UIRepeatButton)?.OnIconAppearanceChanged(args.NewValue as UIIconAppearanceBase)
				)
			);

			DefaultStyleKeyProperty.OverrideMetadata(typeof(UIRepeatButton), new FrameworkPropertyMetadata(typeof(UIRepeatButton)));
			CommandProperty.OverrideMetadata(
				typeof(UIRepeatButton),
				new FrameworkPropertyMetadata(
					null,
					null,
					CoerceCommandPropertyCallback
				)
			);

		}

		/// <summary>
		/// Until the template is applied, any Command value is held back and the default is stored
		/// instead, so the command is not bound before the template exists.
		/// </summary>
		private static object CoerceCommandPropertyCallback(DependencyObject d, object basevalue) {
			var button = d as UIRepeatButton;
			if(button != null && !button._IsTemplateApplied) {
				button._DeferredCommand = basevalue;
				return CommandProperty.DefaultMetadata.DefaultValue;
			}

			return basevalue;
		}

		/// <summary>
		/// Invoked when the layout logic has finished layout update. It is
		/// the last call that is made before display. This method overridden to map the control to
		/// its default control template defined in Default style.
		/// </summary>
		/// <remarks>
		/// Definitely one of the most commonly overridden methods. By the time ApplyTemplate is called, 
		/// element tree has been created. It is logical tree for DynamicResource and template binding setup, 
		/// and visual tree that contains both templated and non-templated part of the control. Override this method 
		/// when you need to know when template has been applied - to perform initializations for controls of the template - 
		/// especially those that have names via x:Name,
		/// </remarks>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			base.ApplyTemplate();

			// The icon part is optional; without it, icon changes are ignored.
			this._IconControl = this.GetTemplateChild(IconControlName) as UIIconControl;

			// Values set before the template existed could not reach the icon control, so only
			// locally or otherwise set values are forwarded now; defaults are left alone.
			if (DependencyPropertyHelper.GetValueSource(this, IconProperty).BaseValueSource != BaseValueSource.Default) {
				OnIconChanged(Icon);
			}

			if (DependencyPropertyHelper.GetValueSource(this, IconAppearanceProperty).BaseValueSource != BaseValueSource.Default) {
				OnIconAppearanceChanged(IconAppearance);
			}

			// Must be set before the deferred command is applied below, otherwise the coerce
			// callback would defer it again.
			_IsTemplateApplied = true;

			if (_DeferredCommand != null) {
				this.UpdateBoundValue(CommandProperty, _DeferredCommand);
				_DeferredCommand = null;
			}
		}

		private void OnIconChanged(UIIconBase newValue) {
			if (this._IconControl != null) {
				if (newValue == null) {
					// A null icon only falls back to the value inherited on this button if the
					// icon control was itself taking its icon by inheritance; otherwise null is
					// passed through.
					if (DependencyPropertyHelper.GetValueSource(this._IconControl, UIIconControl.IconProperty).BaseValueSource == BaseValueSource.Inherited) {
						newValue = UIIconControl.GetIcon(this);
					}
				}
				UIIconControl.SetIcon(this._IconControl, newValue);
			}
		}
		private void OnIconAppearanceChanged(UIIconAppearanceBase newValue) {
			if (this._IconControl != null) {
				if (newValue == null) {
					// Same fallback as for the icon: use the inherited appearance only when the
					// icon control's own value comes from inheritance.
					if (DependencyPropertyHelper.GetValueSource(this._IconControl, UIIconControl.IconAppearanceProperty).BaseValueSource == BaseValueSource.Inherited) {
						newValue = UIIconControl.GetIconAppearance(this);
					}
				}
				UIIconControl.SetIconAppearance(this._IconControl, newValue);
			}
		}

		/// <summary>
		/// Disposes the button.
		/// </summary>
		public virtual void Dispose() {
		}

	}
}
