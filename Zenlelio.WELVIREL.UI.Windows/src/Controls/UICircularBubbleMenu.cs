using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

/// <summary>
/// A special presented for the circular bubble control
/// </summary>
[TemplatePart(Name =_ITEMS_PRESENTER_NAME, Type = typeof(ItemsPresenter))]
[TemplatePart(Name = _ITEMS_PANEL_NAME, Type = typeof(UICircularPanel))]
public class UICircularBubbleMenu : UIMenu
{
    #region Members

    private const string _ITEMS_PRESENTER_NAME = "PART_ItemsPresenter";
    private const string _ITEMS_PANEL_NAME = "PART_ItemsPanel";

    #endregion

    #region Properties

    /// <summary>
    /// Identifies the <see cref="Radius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(UICircularBubbleMenu), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (d, value) => ((UICircularBubbleMenu)d).CoerceRadius((double)value)));

    /// <summary>
    /// Gets or sets a value for the item panel radius.
    /// </summary>
    [System.ComponentModel.Category("UI")]
    [System.ComponentModel.Description("Gets or sets a value for the item panel radius.")]
    public double Radius { get => (double) GetValue(RadiusProperty); set => SetValue(RadiusProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="MaxRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MaxRadiusProperty = DependencyProperty.Register("MaxRadius", typeof(double), typeof(UICircularBubbleMenu), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => d.CoerceValue(RadiusProperty), (d, value) => ((UICircularBubbleMenu)d).CoerceMaxRadius((double)value)));

    /// <summary>
    /// Gets or sets a value for the maximum item panel radius.
    /// </summary>
    [System.ComponentModel.Category("UI")]
    [System.ComponentModel.Description("Gets or sets a value for the maximum item panel radius.")]
    public double MaxRadius { get => (double) GetValue(MaxRadiusProperty); set => SetValue(MaxRadiusProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="MinRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MinRadiusProperty = DependencyProperty.Register("MinRadius", typeof(double), typeof(UICircularBubbleMenu), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => d.CoerceValue(RadiusProperty), (d, value) => ((UICircularBubbleMenu)d).CoerceMinRadius((double)value)));

    /// <summary>
    /// Gets or sets a value for the minimum item panel radius.
    /// </summary>
    [System.ComponentModel.Category("UI")]
    [System.ComponentModel.Description("Gets or sets a value for the minimum item panel radius.")]
    public double MinRadius { get => (double) GetValue(MinRadiusProperty); set => SetValue(MinRadiusProperty, value);
    }

    private readonly System.TimeSpan _TimerDelayValue = System.TimeSpan.FromMilliseconds(200);
    /// <summary>
    /// Milliseconds per item; the full animation length grows with the item count, e.g. 5 items
    /// give 500 ms.
    /// </summary>
    private readonly double _ItemAnimationDuration = 100;

    private UICircularPanel _ItemsPanel;
    private System.Windows.Threading.DispatcherTimer _SetVisibleStartAngleTimer;

    private DoubleAnimation _StartAngleAnimation;
    private DoubleAnimation _VisibleSectorAngleAnimation;

    private System.Windows.Media.Animation.EasingFunctionBase _EasingFunction;

    /// <summary>
    /// Returns the defined value for the property if it is animated.
    /// </summary>
    public bool IsAnimated { get; set; } = true;
    /// <exclude />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IMultiValueConverter IsItemVisibleConverter { get; } = new IsItemVisible();

    /// <summary>
    /// Determines if the control is already animating
    /// </summary>
    public bool IsAnimating { get; private set; }
    #endregion
    #region Enums
    /// <exclude />
    public enum BubbleLayerDefault
    {
        Icn
    }
    #endregion
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="UICircularBubbleMenu" /> class.
    /// </summary>
    public UICircularBubbleMenu()
    {
        Loaded += OnLoaded;
    }
    #endregion

    #region Methods

    /// <summary>
    /// With animation, the sector is collapsed and the fan-out begins after a 200 ms delay so the
    /// panel has been found in OnRender first.
    /// </summary>
    private void OnLoaded(object o, RoutedEventArgs routedEventArgs)
    {
         
        if (IsAnimated)
        {
            if (_ItemsPanel != null)
            {
                _ItemsPanel.VisibleSectorAngle = 0;
            }
            PrepareAnimations();
            _SetVisibleStartAngleTimer = new System.Windows.Threading.DispatcherTimer { Interval = _TimerDelayValue };
            _SetVisibleStartAngleTimer.Tick += (sender, args) =>
            {
                StartAnimations();
                // Stopped after the first tick so the fan-out runs only once per load.
                _SetVisibleStartAngleTimer.Stop();
            };
            _SetVisibleStartAngleTimer.Start();
        }
        else
        {
            if (_ItemsPanel != null && HasItems)
            {
                double minRadius; IList<double> angles; _ItemsPanel.GetAnimationInfo(out minRadius, out angles);
                // Without animation, the final start angle of a fade-in is set at once, e.g.
                // angles 30,30,30 give 360 - (90 - 30) = 300.
                _ItemsPanel.StartAngle = 360 - (angles.Sum() - (angles.First() + angles.Last()) / 2);
            }
        }
    }
    /// <summary>
    /// Builds the visual tree for the control when a new template is applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
        // Cleared so OnRender looks up the panel again in the new template.
        _ItemsPanel = null;
        base.OnApplyTemplate();

        if (DesignerProperties.GetIsInDesignMode(this)) return;

        ApplyTemplate();

        // The items presenter is required; a template without it is rejected here rather than
        // failing later.
        if (!(GetTemplateChild(_ITEMS_PRESENTER_NAME) is ItemsPresenter))
            throw UIExceptions.ThrowUITemplateKeyException(_ITEMS_PRESENTER_NAME, typeof(ItemsPresenter));
    }

    /// <summary>Renders the content of a <see cref="T:System.Windows.FrameworkElement"/> into a drawing context.</summary>
    /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        if (DesignerProperties.GetIsInDesignMode(this)) return;

        // The panel sits in the items panel, not the template itself, so it is found in the visual
        // tree at render time.
        if (_ItemsPanel == null)
            _ItemsPanel = ExtendedVisualTreeHelper.FindVisualChild(this, typeof(UICircularPanel)) as UICircularPanel;

        if (_ItemsPanel == null)
            throw UIExceptions.ThrowUITemplateKeyException(_ITEMS_PANEL_NAME, typeof(UICircularPanel));
    }

    /// <summary>
    /// Fans the items out (fadeIn) or back in by animating the panel's visible sector and start
    /// angle; a second call while one runs is ignored.
    /// </summary>
    internal void StartAnimations(bool fadeIn = true)
    {
          
        if (_ItemsPanel == null
            || IsAnimating)
            return;

        // Get the animation information
        double minRadius; IList<double> angles; _ItemsPanel.GetAnimationInfo(out minRadius, out angles);

        if (angles == null || angles.Count == 0) return;

        _StartAngleAnimation.Duration = _VisibleSectorAngleAnimation.Duration = new Duration(System.TimeSpan.FromMilliseconds(angles.Count * _ItemAnimationDuration));

        // Fetch bindings for cleanup later
        var radiusBinding = BindingOperations.GetBindingBase(_ItemsPanel, UICircularPanel.RadiusProperty);

        _ItemsPanel.Radius = minRadius;

        var sectorTotal = angles.Sum();
        // Total sweep less half of the first and last sectors, e.g. 30,40,50 give 120 - 40 = 80,
        // so fade-in ends at start angle 280.
        var startAngle = sectorTotal - (angles.First() + angles.Last()) / 2;

        if (fadeIn)
        {
            _ItemsPanel.VisibleSectorAngle = 0;
            // Starts with only half the end sectors visible and opens to the full sweep plus half
            // the last sector.
            _VisibleSectorAngleAnimation.From = (angles.First() + angles.Last()) / 2;
            _VisibleSectorAngleAnimation.To = sectorTotal + angles.Last() / 2;

            _StartAngleAnimation.From = 360 + angles.First() / 2;
            _StartAngleAnimation.To = 360 - startAngle;

            // The shared QuarticEase is switched between EaseOut for opening and EaseIn for
            // closing.
            _EasingFunction.EasingMode = EasingMode.EaseOut;
        }
        else
        {
            _StartAngleAnimation.From = 360 - startAngle;
            _StartAngleAnimation.To = 360;

            _VisibleSectorAngleAnimation.From = sectorTotal + angles.Last() / 2;
            _VisibleSectorAngleAnimation.To = angles.Last() / 2;

            _EasingFunction.EasingMode = EasingMode.EaseIn;
        }

        // Handlers are added on each call and never removed, so reused animations fire every
        // earlier handler too.
        _VisibleSectorAngleAnimation.Completed += delegate
        {
            // Removing the animation clock makes the panel show the plain value set here; the
            // radius binding is restored, or made to Radius if none existed.
            _ItemsPanel.VisibleSectorAngle = fadeIn ? 360 : 0;
            _ItemsPanel.BeginAnimation(UICircularPanel.VisibleSectorAngleProperty, null);
            _ItemsPanel.SetBinding(UICircularPanel.RadiusProperty, radiusBinding ?? new Binding {Source = this, Path = new PropertyPath(RadiusProperty) });
        };

        _StartAngleAnimation.Completed += delegate
        {
            // IsAnimating is cleared only by the start-angle animation; both animations share one
            // duration.
            IsAnimating = false;
            _ItemsPanel.BeginAnimation(UIContourPanel.StartAngleProperty, null);
            _ItemsPanel.StartAngle = fadeIn ? 360 - startAngle : 360;
        };

        IsAnimating = true;
        _ItemsPanel.BeginAnimation(UICircularPanel.VisibleSectorAngleProperty, _VisibleSectorAngleAnimation);
        _ItemsPanel.BeginAnimation(UIContourPanel.StartAngleProperty, _StartAngleAnimation);
    }

    /// <summary>
    /// MaxRadius is checked last, so it wins when MinRadius exceeds it; NaN bounds never clamp
    /// because NaN compares false.
    /// </summary>
    private double CoerceRadius(double newValue)
    {
        var value = newValue;
        if (newValue < MinRadius) value = MinRadius;
        if (newValue > MaxRadius) value = MaxRadius;
        return value;
    }

    /// <summary>
    /// MinRadius is capped at MaxRadius, and Radius is coerced again against the new bound.
    /// </summary>
    private double CoerceMinRadius(double newValue)
    {
        var value = newValue;
        if (newValue > MaxRadius) value = MaxRadius;
        CoerceValue(RadiusProperty);
        return value;
    }

    /// <summary>
    /// MaxRadius is raised to at least MinRadius, and Radius is coerced again.
    /// </summary>
    private double CoerceMaxRadius(double newValue)
    {
        var value = newValue;
        if (newValue < MinRadius) value = MinRadius;
        CoerceValue(RadiusProperty);
        return value;
    }

    private void PrepareAnimations()
    {
        // One easing instance is shared by both animations so their easing mode always matches.
        _EasingFunction = new QuarticEase();

        _VisibleSectorAngleAnimation = new DoubleAnimation
        {
            FillBehavior = FillBehavior.HoldEnd,
            EasingFunction = _EasingFunction
        };
        _StartAngleAnimation = new DoubleAnimation
        {
            FillBehavior = FillBehavior.HoldEnd,
            EasingFunction = _EasingFunction
        };
    }

    /// <summary>
    /// Takes the menu, an item and an int limit; returns "true" when the item's index is below the
    /// limit, as a string, not a bool.
    /// </summary>
    private sealed class IsItemVisible : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding cannot provide a value.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values of the wrong count or type leave the target unchanged; the menu type must
            // match exactly, so subclasses are not accepted.
            if (values?.Length != 3 || values[0] == null || values[0].GetType() != typeof(UICircularBubbleMenu) || values[1] == null || values[2] == null || values[2].GetType() != typeof(int))
                return Binding.DoNothing;

            var bubbleMenu = (UICircularBubbleMenu)values[0];
            // An item missing from Items gives index -1, which is below any limit of 0 or more, so
            // it counts as visible.
            var index = bubbleMenu.Items.IndexOf(values[1]);
            var limit = (int)values[2];

            if (index < limit)
                return "true";

            return "false";
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
}
