/*
 * Abstract WPF panel base that holds the layout settings for placing children along a contour and
 * caches one size value per child for derived panels to use. Edge and rotation alignment are
 * coerced against each other so a Stretch edge never stands with a None rotation: whichever of the
 * two is set last is overridden. The Polygon list is built lazily and dropped whenever children
 * are added or removed, a child's desired size changes or ItemsSizePath changes, so the next read
 * rebuilds it. VisibleItemsCount is read-only to callers, and derived classes write it only
 * through SetVisibleItemsCount, which briefly unlocks its coercion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public abstract class UIContourPanel : Panel
  {
    #region dependency property definitions

    /// <summary>
    /// Changing the close-contour alignment only re-arranges the children and does not invalidate
    /// measure.
    /// </summary>
    public static readonly DependencyProperty CloseContourContentAlignmentProperty    = DependencyProperty.Register("CloseContourContentAlignment"   , typeof(EUICloseContourAlignment), typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: EUICloseContourAlignment.Densely   , flags: FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Requesting Stretch while RotationContentAlignment is None is coerced to Center. When Stretch
    /// does take effect, the change callback re-coerces rotation.
    /// </summary>
    public static readonly DependencyProperty EdgeContentAlignmentProperty             = DependencyProperty.Register("EdgeContentAlignment"            , typeof(EUIEdgeAlignment)       , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: EUIEdgeAlignment.Center          , flags: FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                                                                                                                   propertyChangedCallback: (o, args) => ((UIContourPanel)o).OnEdgeContentAlignmentChanged(args.OldValue as EUIEdgeAlignment?, args.NewValue as EUIEdgeAlignment?),
                                                                                                                                                                                   coerceValueCallback: (o, value) => ((UIContourPanel)o).CoerceEdgeContentAlignment(value)));
    
    public static readonly DependencyProperty HorizontalContentAlignmentProperty       = DependencyProperty.Register("HorizontalContentAlignment"      , typeof(HorizontalAlignment)    , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: HorizontalAlignment.Stretch, flags: FrameworkPropertyMetadataOptions.AffectsMeasure));
    
    /// <summary>
    /// A new path clears the cached Polygon, so the sizes are read again through the path.
    /// </summary>
    public static readonly DependencyProperty ItemsSizePathProperty                    = DependencyProperty.Register("ItemsSizePath"                   , typeof(PropertyPath)           , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: default(PropertyPath)                      , flags: FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                                                                                                                   propertyChangedCallback: (o, args) => ((UIContourPanel)o).OnItemsSizePathChanged(args.OldValue as PropertyPath, args.NewValue as PropertyPath)));

    public static readonly DependencyProperty OrientationProperty                      = DependencyProperty.Register("Orientation"                     , typeof(EUIPanelOrientation)    , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: EUIPanelOrientation.Clockwise      , flags: FrameworkPropertyMetadataOptions.AffectsMeasure));
    
    public static readonly DependencyProperty PaddingProperty                          = DependencyProperty.Register("Padding"                         , typeof(Thickness)              , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: new Thickness()                            , flags: FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty RotationContentAlignmentProperty         = DependencyProperty.Register("RotationContentAlignment"        , typeof(EUIRotationAlignment)   , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: EUIRotationAlignment.None        , flags: FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                                                                                                                   propertyChangedCallback: (o, args) => ((UIContourPanel)o).OnRotationContentAlignmentChanged(args.OldValue as EUIRotationAlignment?, args.NewValue as EUIRotationAlignment?),
                                                                                                                                                                                   coerceValueCallback: (o, value) => ((UIContourPanel)o).CoerceRotationContentAlignment(value)));

    /// <summary>
    /// The angle is in degrees and defaults to 0.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty                       = DependencyProperty.Register("StartAngle"                      , typeof(double)                 , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: default(double)                            , flags: FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty StartAngleContentAlignmentProperty       = DependencyProperty.Register("StartAngleContentAlignment"      , typeof(EUIStartAngleAlignment) , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: EUIStartAngleAlignment.Center, flags: FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty VerticalContentAlignmentProperty         = DependencyProperty.Register("VerticalContentAlignment"        , typeof(VerticalAlignment)      , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: VerticalAlignment.Stretch,   flags: FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// There are no layout flags, so a new count triggers neither measure nor arrange. The coercion
    /// callback rejects writes that don't come through SetVisibleItemsCount.
    /// </summary>
    public static readonly DependencyProperty VisibleItemsCountProperty                = DependencyProperty.Register("VisibleItemsCount"               , typeof(int)                    , typeof(UIContourPanel), new FrameworkPropertyMetadata(defaultValue: default(int)                               , flags: FrameworkPropertyMetadataOptions.None,
                                                                                                                                                                                   propertyChangedCallback: null,
                                                                                                                                                                                   coerceValueCallback: (o, value) => ((UIContourPanel)o).CoerceVisibleItemsCount(value)));

    #endregion

    #region dependency property accessors

    [Description("Defines items close contour content alignment.")]
    [Category("UI")]
    public EUICloseContourAlignment CloseContourContentAlignment
    {
      get { return (EUICloseContourAlignment)GetValue(CloseContourContentAlignmentProperty); }
      set { SetValue(CloseContourContentAlignmentProperty, value); }
    }

    [Description("Defines items edge alignment.")]
    [Category("UI")]
    public EUIEdgeAlignment EdgeContentAlignment
    {
      get { return (EUIEdgeAlignment)GetValue(EdgeContentAlignmentProperty); }
      set { SetValue(EdgeContentAlignmentProperty, value); }
    }

    [Description("Defines horizontal alignment of imaginary circle inside of Panel's rectangle.")]
    [Category("UI")]
    public HorizontalAlignment HorizontalContentAlignment
    {
      get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
      set { SetValue(HorizontalContentAlignmentProperty, value); }
    }

    [Description("Defines path to a item property that contains the radius on the geometry of the corresponding item. If set to null, then will be taken ActualWidth, ActualHeight or actual rectangle diagonal length, depends on RotationContentAlignment. Default value is null.")]
    [Category("UI")]
    public PropertyPath ItemsSizePath
    {
      get { return (PropertyPath)GetValue(ItemsSizePathProperty); }
      set { SetValue(ItemsSizePathProperty, value); }
    }

    [Description("Defines orientation.")]
    [Category("UI")]
    public EUIPanelOrientation Orientation
    {
      get { return (EUIPanelOrientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    [Description("Defines padding.")]
    [Category("UI")]
    public Thickness Padding
    {
      get { return (Thickness)GetValue(PaddingProperty); }
      set { SetValue(PaddingProperty, value); }
    }

    [Description("Defines items rotation alignment.")]
    [Category("UI")]
    public EUIRotationAlignment RotationContentAlignment
    {
      get { return (EUIRotationAlignment)GetValue(RotationContentAlignmentProperty); }
      set { SetValue(RotationContentAlignmentProperty, value); }
    }

    [Description("Defines angle in degrees to align first item on the circle.")]
    [Category("UI")]
    public double StartAngle
    {
      get { return (double)GetValue(StartAngleProperty); }
      set { SetValue(StartAngleProperty, value); }
    }

    [Description("Defines first item alignment to the start angle.")]
    [Category("UI")]
    public EUIStartAngleAlignment StartAngleContentAlignment
    {
      get { return (EUIStartAngleAlignment)GetValue(StartAngleContentAlignmentProperty); }
      set { SetValue(StartAngleContentAlignmentProperty, value); }
    }

    [Description("Defines vertical alignment of imaginary circle inside of Panel's rectangle.")]
    [Category("UI")]
    public VerticalAlignment VerticalContentAlignment
    {
      get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
      set { SetValue(VerticalContentAlignmentProperty, value); }
    }

    [Description("Gets how many of defined items are placed on the geometry.")]
    [Category("UI")]
    public int VisibleItemsCount
    {
      get { return (int)GetValue(VisibleItemsCountProperty); }
      // Writing through the CLR setter always throws. A direct SetValue is coerced back to the
      // current value, so only SetVisibleItemsCount changes the count.
      set { throw new Exception("An attempt to modify read-only property VisibleItemsCount"); }
    }

    /// <summary>
    /// The order matters. The flag is cleared before SetValue so that CoerceVisibleItemsCount
    /// accepts the new value, and it is set back afterwards so that later outside writes are
    /// coerced back to the current count.
    /// </summary>
    protected void SetVisibleItemsCount(int value)
    {
      _VisibleItemsCountLocked = false;
      SetValue(VisibleItemsCountProperty, value);
      _VisibleItemsCountLocked = true;
    }
    
    #endregion

    #region dependency property callbacks

    protected virtual void OnItemsSizePathChanged(PropertyPath oldValue, PropertyPath newValue)
    {
      _Polygon = null;
    }

    /// <summary>
    /// Only a change to Stretch matters here: re-coercing rotation turns a None rotation into Top,
    /// so the Stretch/None pair can't stand.
    /// </summary>
    protected virtual void OnEdgeContentAlignmentChanged(EUIEdgeAlignment? oldValue, EUIEdgeAlignment? newValue)
    {
      if (newValue == EUIEdgeAlignment.Stretch)
      {
        CoerceValue(RotationContentAlignmentProperty);
      }
    }

    /// <summary>
    /// Example: Stretch requested while rotation is None returns Center. Any other value, or
    /// Stretch with a non-None rotation, passes through unchanged.
    /// </summary>
    protected virtual object CoerceEdgeContentAlignment(object value)
    {
      if ((value as EUIEdgeAlignment?) == EUIEdgeAlignment.Stretch)
      {
        if (RotationContentAlignment == EUIRotationAlignment.None)
        {
          return EUIEdgeAlignment.Center;
        }
      }

      return value;
    }

    /// <summary>
    /// When rotation enters or leaves None, edge coercion runs again on the requested base value.
    /// Leaving None therefore lets an edge of Stretch that was earlier coerced to Center take
    /// effect.
    /// </summary>
    protected virtual void OnRotationContentAlignmentChanged(EUIRotationAlignment? oldValue, EUIRotationAlignment? newValue)
    {
      if (newValue == EUIRotationAlignment.None || oldValue == EUIRotationAlignment.None)
      {
        CoerceValue(EdgeContentAlignmentProperty);
      }
    }

    /// <summary>
    /// Example: None requested while the edge is Stretch returns Top. Otherwise the value passes
    /// through unchanged.
    /// </summary>
    protected virtual object CoerceRotationContentAlignment(object value)
    {
      if ((value as EUIRotationAlignment?) == EUIRotationAlignment.None)
      {
        if (EdgeContentAlignment == EUIEdgeAlignment.Stretch)
        {
          return EUIRotationAlignment.Top;
        }
      }

      return value;
    }

    /// <summary>
    /// While locked, which is the normal state, the current count is returned, so any write leaves
    /// it unchanged. While SetVisibleItemsCount has it unlocked, a non-int value becomes 0.
    /// </summary>
    private object CoerceVisibleItemsCount(object value)
    {
      if (_VisibleItemsCountLocked == false)
      {
        if (value is int == false)
        {
          return 0;
        }
        else
        {
          return value;
        }
      }

      return VisibleItemsCount;
    }

    #endregion

    #region framework methods

    /// <summary>
    /// Adding or removing children changes the Polygon entries, so the cache is dropped before the
    /// base handling runs.
    /// </summary>
    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
    {
      _Polygon = null;

      base.OnVisualChildrenChanged(visualAdded, visualRemoved);
    }

    /// <summary>
    /// Polygon sizes come from DesiredSize, so a child's new desired size drops the cache.
    /// </summary>
    protected override void OnChildDesiredSizeChanged(UIElement child)
    {
      _Polygon = null;

      base.OnChildDesiredSizeChanged(child);
    }

    #endregion

    #region protected properties

    /// <summary>
    /// The list is built lazily, with one entry per FrameworkElement child in InternalChildren
    /// order; other child types are skipped. With ItemsSizePath set, each entry is the path value
    /// converted to double, or 0 when that value is null. Without a path, Left/Right rotation takes
    /// the desired width, Top/Bottom takes the desired height, and any other rotation takes the
    /// diagonal. Example: a 30 by 40 child with None rotation gives 50.
    /// </summary>
    protected IList<double> Polygon
    {
      get
      {
        if (_Polygon == null)
        {
          _Polygon = InternalChildren.OfType<FrameworkElement>().Select(item =>
          {
            var width = 0.0;

            if (ItemsSizePath != null)
            {
              var value = PropertyChain.GetValue(item, ItemsSizePath);

              if (value != null)
              {
                width = Convert.ToDouble(value);
              }
            }
            else if (RotationContentAlignment == EUIRotationAlignment.Left || RotationContentAlignment == EUIRotationAlignment.Right)
            {
              width = item.DesiredSize.Width;
            }
            else if (RotationContentAlignment == EUIRotationAlignment.Top || RotationContentAlignment == EUIRotationAlignment.Bottom)
            {
              width = item.DesiredSize.Height;
            }
            else
            {
              width = Math.Sqrt(Math.Pow(item.DesiredSize.Width, 2) + Math.Pow(item.DesiredSize.Height, 2));
            }

            return width;
          }).ToList();
        }

        return _Polygon;
      }
    }

    #endregion

    #region private fields

    /// <summary>
    /// Null means the cache is stale. The children, desired-size and ItemsSizePath callbacks set it
    /// back to null.
    /// </summary>
    private IList<double> _Polygon;

    /// <summary>
    /// The flag starts locked, so VisibleItemsCount can change only inside SetVisibleItemsCount.
    /// </summary>
    private bool _VisibleItemsCountLocked = true;

    #endregion

    #region protected fields

    /// <summary>
    /// Both dimensions are infinite, for measuring children without any constraint.
    /// </summary>
    protected static readonly Size InfinitySize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

    #endregion
  }
}
