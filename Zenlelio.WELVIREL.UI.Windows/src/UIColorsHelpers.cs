/*
 * Turns theme colour keys into WPF colours, gradient stops, frozen brushes and pens, and maps
 * colours and brushes back to keys. Each forward lookup reads ApplicationResources.Instance.Colors
 * once per key and stores the result in a static dictionary. Brushes and pens are cached per
 * combination of key, geometry and opacity truncated to hundredths, so later requests return the
 * same frozen instance. Reverse lookups scan the enum values and compare their resolved colours or
 * stops with the given value. Reset empties every cache so the next calls rebuild from the current
 * resources; besides the brightness helpers, the members share only these caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
  using Windows;

  public static class UIColorsHelpers
  {
    #region Fields
    /// <summary>
    /// Enum values whose resources are gradient stop collections; they are removed from the solid
    /// colour list below and are the only candidates in the gradient reverse lookup.
    /// </summary>
    private static readonly IReadOnlyList<EUIColors> _EuiColorsGradientValuesZui = new List<EUIColors>();

    private static readonly IReadOnlyList<EUIColors> _EuiColorsValuesZui = ((IEnumerable<EUIColors>) Enum.GetValues(typeof(EUIColors))).Cast<EUIColors>().Except(_EuiColorsGradientValuesZui).ToList();

    /// <summary>
    /// The filter keeps values whose name does not contain "cad_"; GetAsEUIColors uses this list
    /// unless includingCadColors is true.
    /// </summary>
    private static readonly IReadOnlyList<EUIColors> _EuiColorsWithoutCadValuesZui = _EuiColorsValuesZui.Where(e => !e.ToString().Contains("cad_", StringComparison.InvariantCulture)).ToList();

    /// <summary>
    /// Only resources that really are a Color are stored here, so a key holding another resource
    /// type is re-read from the resources on every call.
    /// </summary>
    private static readonly Dictionary<Enum, Color> _Colors = new Dictionary<Enum, Color>();

    private static readonly Dictionary<Enum, GradientStopCollection> _GradientStops = new Dictionary<Enum, GradientStopCollection>();

    private static readonly Dictionary<SolidColorBrushKey, SolidColorBrush> _SolidColorBrushes = new Dictionary<SolidColorBrushKey, SolidColorBrush>();

    private static readonly Dictionary<LinearGradientBrushKey, LinearGradientBrush> _LinearGradientBrushes = new Dictionary<LinearGradientBrushKey, LinearGradientBrush>();

    private static readonly Dictionary<RadialGradientBrushKey, RadialGradientBrush> _RadialGradientBrushes = new Dictionary<RadialGradientBrushKey, RadialGradientBrush>();

    /// <summary>
    /// Pens are grouped by brush, then by thickness in hundredths, so one brush can have pens of
    /// several widths.
    /// </summary>
    private static readonly Dictionary<Brush, Dictionary<int, Pen>> _Pens = new Dictionary<Brush, Dictionary<int, Pen>>();

    /// <summary>
    /// Used as the zero threshold: a value below double.Epsilon can only be exactly zero.
    /// </summary>
    private const double _OPACITY_0 = double.Epsilon;

    private const double _OPACITY_1 = 1.0;
    #endregion


    #region Public Methods
    public static Color? GetAsColor(this EUIColors color)
    {
      return GetAsColor((Enum) color);
    }

    public static SolidColorBrush GetAsBrush(this EUIColors color, double opacity = 1.0)
    {
      return GetAsBrush((Enum) color, opacity);
    }

    public static LinearGradientBrush GetAsBrush(this EUIColors color, Point startPoint, Point endPoint, double opacity = 1.0)
    {
      return GetAsBrush((Enum) color, startPoint, endPoint, opacity);
    }

    public static RadialGradientBrush GetAsBrush(this EUIColors color, Point center, Point gradientOrigin, double radiusX, double radiusY, double opacity = 1.0)
    {
      return GetAsBrush((Enum) color, center, gradientOrigin, radiusX, radiusY, opacity);
    }

    /// <summary>
    /// Scans candidates in enum declaration order and returns the first whose resource colour
    /// equals the argument, or null. Every value checked before a match must have a resource, or
    /// GetAsColor throws. Gradient keys resolve to a null colour and never match.
    /// </summary>
    public static EUIColors? GetAsEUIColors(this Color color, bool includingCadColors = false)
    {
      ApplicationResources.Instance.ActiveThemeType?.ToString();

      var availableColors = includingCadColors ? _EuiColorsValuesZui : _EuiColorsWithoutCadValuesZui;
      return availableColors.Select(e => new { UIColor = e, Color = e.GetAsColor() }).Where(a => a.Color == color).Select(a => (EUIColors?) a.UIColor).FirstOrDefault();
    }

    public static EUIColors? GetAsEUIColors(this Brush brush, bool includingCadColors = false)
    {
      // The as-casts yield null for the other brush type, and both overloads return null for a
      // null brush, so any other brush type gives null.
      return (brush as SolidColorBrush).GetAsEUIColors(includingCadColors) ?? (brush as GradientBrush).GetAsEUIColors();
    }

    public static EUIColors? GetAsEUIColors(this SolidColorBrush brush, bool includingCadColors = false)
    {
      return brush == null ? null : GetAsEUIColors(brush.Color, includingCadColors);
    }

    public static EUIColors? GetAsEUIColors(this GradientBrush brush)
    {
      ApplicationResources.Instance.ActiveThemeType?.ToString();

      var availableColors = _EuiColorsGradientValuesZui;
      // Compares stop collections by count, order, colour and offset, not by reference, so an
      // equal but separate collection still matches.
      return brush == null ? null : availableColors.Where(e => Equals(brush.GradientStops, e.GetAsGradientStops())).Select(e => new EUIColors?(e)).FirstOrDefault();
    }

    public static GradientStopCollection GetAsGradientStops(this EUIColors color)
    {
      return GetAsGradientStops((Enum) color);
    }

    /// <summary>
    /// A key that resolves to a plain colour is expanded into two stops at offsets 0 and 1 with
    /// that colour, so callers can treat every key as a gradient. Null comes back only if the
    /// resource is neither type.
    /// </summary>
    public static IReadOnlyList<IUIGradientStop> GetAsUIGradientStops(this EUIColors color)
    {
      var gsc = GetAsGradientStops(color);
      if (gsc != null)
      {
        return gsc.Select(gs => (IUIGradientStop) new UIGradientStop(gs.Color, gs.Offset)).ToList();
      }
      var c = GetAsColor(color);
      return c == null ? null : new[] {(IUIGradientStop) new UIGradientStop(c.Value, 0), new UIGradientStop(c.Value, 1)};
    }

    public static Pen GetAsPen(this Brush brush, double thickness)
    {
      // Thickness is truncated to hundredths: 1.5 gives key 150, while 1.004 and 1.009 both give
      // 100 and share the pen built for whichever came first.
      var key = (int) (thickness * 100);
      if (!_Pens.ContainsKey(brush))
      {
        _Pens[brush] = new Dictionary<int, Pen>();
      }
      if (!_Pens[brush].ContainsKey(key))
      {
        var pen = new Pen(brush, thickness);
        // Freezing makes the cached pen immutable, which is what lets one instance be handed to
        // every caller.
        pen.Freeze();
        _Pens[brush][key] = pen;
      }
      return _Pens[brush][key];
    }

    /// <summary>
    /// Dispatches to the typed overload only when both brushes are the same kind; mixed kinds or
    /// other brush types fall back to object.Equals.
    /// </summary>
    public static bool Equals(Brush a, Brush b)
    {
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }

      if ((a is SolidColorBrush sa) && (b is SolidColorBrush sb))
      {
        return Equals(sa, sb);
      }
      if ((a is LinearGradientBrush la) && (b is LinearGradientBrush lb))
      {
        return Equals(la, lb);
      }
      if ((a is RadialGradientBrush ra) && (b is RadialGradientBrush rb))
      {
        return Equals(ra, rb);
      }
      return object.Equals(a, b);
    }

    public static double GetBrightness(this Color color)
    {
      // Returns 0 for a fully transparent colour, otherwise a perceived brightness from squared
      // weighted channels in the 0 to 255 range: white gives 255, pure red gives sqrt(65025 ×
      // 0.299) ≈ 139.4.
      return Math.Abs(color.A) < _OPACITY_0 ? 0 : Math.Sqrt(Math.Pow(color.R, 2) * .299 + Math.Pow(color.G, 2) * .587 + Math.Pow(color.B, 2) * .114);
    }

    public static double GetBrightnessW3C(this Color color)
    {
      // Linear weighting that ignores alpha: pure red gives 255 × 299 / 1000 = 76.245, white gives
      // 255.
      return ((color.R * 299) + (color.G * 587) + (color.B * 114)) / 1000.0;
    }

    public static Color GetColorAt(GradientBrush brush, double offset = 0.5)
    {
      if (brush == null)
      {
        return Colors.Transparent;
      }
      var gsc = brush.GradientStops;
      // Both bounds start at a stop near the extreme offsets; the loop then narrows before to the
      // greatest offset not above the target and after to the smallest offset not below it.
      var before = gsc.First(w => Math.Abs(w.Offset - gsc.Min(m => m.Offset)) < 0.1);
      var after = gsc.First(w => Math.Abs(w.Offset - gsc.Max(m => m.Offset)) < 0.1);
      foreach (var gs in gsc)
      {
        if (gs.Offset <= offset && gs.Offset >= before.Offset)
        {
          before = gs;
        }
        if (gs.Offset >= offset && gs.Offset <= after.Offset)
        {
          after = gs;
        }
      }
      // When one stop bounds both sides, such as an offset that falls exactly on a stop, its
      // colour is returned unblended.
      if (Equals(before, after))
      {
        return before.Color;
      }
      // Interpolates each scRGB channel linearly between the two bounding stops: black at 0 and
      // white at 1 sampled at 0.5 give ScR = 0.5 × (1 − 0) / (1 − 0) + 0 = 0.5.
      return new Color
             {
               ScA = ((float) ((offset - before.Offset) * (after.Color.ScA - before.Color.ScA) / (after.Offset - before.Offset) + before.Color.ScA)),
               ScR = ((float) ((offset - before.Offset) * (after.Color.ScR - before.Color.ScR) / (after.Offset - before.Offset) + before.Color.ScR)),
               ScG = ((float) ((offset - before.Offset) * (after.Color.ScG - before.Color.ScG) / (after.Offset - before.Offset) + before.Color.ScG)),
               ScB = ((float) ((offset - before.Offset) * (after.Color.ScB - before.Color.ScB) / (after.Offset - before.Offset) + before.Color.ScB)),
             };
    }

    internal static bool Equals(GradientStopCollection a, GradientStopCollection b)
    {
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null || a.Count != b.Count)
      {
        return false;
      }
      // Stops are compared pairwise by position, so the same stops in a different order are
      // unequal; colours must match exactly and offsets within 0.000001.
      return !a.Where((t, i) => t.Color != b[i].Color || Math.Abs(t.Offset - b[i].Offset) > 0.000001).Any();
    }

    internal static bool Equals(LinearGradientBrush a, LinearGradientBrush b)
    {
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }
      return a.StartPoint == b.StartPoint && a.EndPoint == b.EndPoint && Equals(a.GradientStops, b.GradientStops);
    }

    internal static bool Equals(RadialGradientBrush a, RadialGradientBrush b)
    {
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }
      // The radius tolerance is double.Epsilon, so radii must be exactly equal.
      return a.Center == b.Center && a.GradientOrigin == b.GradientOrigin && Math.Abs(a.RadiusX - b.RadiusX) < _OPACITY_0 && Math.Abs(a.RadiusY - b.RadiusY) < _OPACITY_0 && Equals(a.GradientStops, b.GradientStops);
    }

    internal static bool Equals(SolidColorBrush a, SolidColorBrush b)
    {
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }
      return a.Color == b.Color;
    }

    internal static Color? GetAsColor(this Enum color)
    {
      if (_Colors.ContainsKey(color))
      {
        return _Colors[color];
      }
      object value;
      // A missing key and a key stored with a null value both raise ArgumentException rather than
      // returning null.
      if (!ApplicationResources.Instance.Colors.Contains(color) || (value = ApplicationResources.Instance.Colors[color]) == null)
      {
        throw new ArgumentException("Can not find resources associated with EUIColors." + color + " key.");
      }
      // A resource of another type, such as a gradient stop collection, gives null here; the brush
      // builders treat that null as a wrong resource type.
      var resource = value as Color?;
      if (resource.HasValue)
      {
        _Colors[color] = resource.Value;
      }
      return resource;
    }

    internal static SolidColorBrush GetAsBrush(this Enum color, double opacity = 1.0)
    {
      if ((opacity < 0) || (opacity > 1))
      {
        throw new ArgumentException("Opacity should lay in range between 0.0 and 1.0.");
      }

      // An opacity of exactly zero returns the shared transparent brush without creating or
      // caching anything.
      if (opacity < _OPACITY_0)
      {
        return Brushes.Transparent;
      }
      if (opacity > 1)
      {
        opacity = 1;
      }
      // The key truncates opacity to hundredths, so 0.555 and 0.559 both map to 55 and reuse the
      // brush created first, whose Opacity is the value that was passed then.
      var key = new SolidColorBrushKey(color, opacity);
      if (_SolidColorBrushes.ContainsKey(key))
      {
        return _SolidColorBrushes[key];
      }
      SolidColorBrush resource;
      if (opacity < 1)
      {
        // The recursive call builds or fetches the fully opaque brush for the key, which is also
        // cached; cloning it keeps that shared frozen brush untouched while the copy gets its own
        // Opacity.
        resource = GetAsBrush(color).Clone();
        resource.Opacity = opacity;
        resource.Freeze();
      }
      else
      {
        var color1 = GetAsColor(color);
        if (color1 == null)
        {
          throw new Exception("Wrong resource type accessed by given key.");
        }
        resource = new SolidColorBrush(color1.Value);
        resource.Freeze();
      }
      _SolidColorBrushes[key] = resource;
      return resource;
    }

    internal static LinearGradientBrush GetAsBrush(this Enum color, Point startPoint, Point endPoint, double opacity = 1.0)
    {
      if ((opacity < 0) || (opacity > 1))
      {
        throw new ArgumentException("Opacity should lay in range between 0.0 and 1.0.");
      }
      // Unlike the solid brush, zero opacity is not short-cut: it goes through the clone path and
      // is cached with Opacity 0.
      if (opacity < _OPACITY_0)
      {
        opacity = 0;
      }
      if (opacity > 1)
      {
        opacity = 1;
      }
      var key = new LinearGradientBrushKey(color, startPoint, endPoint, opacity);
      if (_LinearGradientBrushes.ContainsKey(key))
      {
        return _LinearGradientBrushes[key];
      }
      LinearGradientBrush resource;
      if (opacity < 1)
      {
        // Same pattern as the solid brush: clone the cached opaque gradient for the same points,
        // then set opacity and freeze the copy.
        resource = GetAsBrush(color, startPoint, endPoint).Clone();
        resource.Opacity = opacity;
        resource.Freeze();
      }
      else
      {
        var stops = GetAsGradientStops(color);
        if (stops == null)
        {
          throw new Exception("Wrong resource type accessed by given key.");
        }
        resource = new LinearGradientBrush(stops, startPoint, endPoint);
        resource.Freeze();
      }
      _LinearGradientBrushes[key] = resource;
      return resource;
    }

    internal static RadialGradientBrush GetAsBrush(this Enum color, Point center, Point gradientOrigin, double radiusX, double radiusY, double opacity = 1.0)
    {
      if ((opacity < 0) || (opacity > 1))
      {
        throw new ArgumentException("Opacity should lay in range between 0.0 and 1.0.");
      }
      if (opacity < _OPACITY_0)
      {
        opacity = 0;
      }
      if (opacity > 1)
      {
        opacity = 1;
      }
      // The radii go into the key unrounded, so brushes differing only slightly in radius are
      // cached separately.
      var key = new RadialGradientBrushKey(color, center, gradientOrigin, radiusX, radiusY, opacity);
      if (_RadialGradientBrushes.ContainsKey(key))
      {
        return _RadialGradientBrushes[key];
      }
      RadialGradientBrush resource;
      if (opacity < 1)
      {
        resource = GetAsBrush(color, center, gradientOrigin, radiusX, radiusY).Clone();
        resource.Opacity = opacity;
        resource.Freeze();
      }
      else
      {
        var stops = GetAsGradientStops(color);
        if (stops == null)
        {
          throw new Exception("Wrong resource type accessed by given key.");
        }
        resource = new RadialGradientBrush(stops) {Center = center, GradientOrigin = gradientOrigin, RadiusX = radiusX, RadiusY = radiusY};
        resource.Freeze();
      }
      _RadialGradientBrushes[key] = resource;
      return resource;
    }

    internal static GradientStopCollection GetAsGradientStops(this Enum color)
    {
      if (_GradientStops.ContainsKey(color))
      {
        return _GradientStops[color];
      }
      object value;
      if (!ApplicationResources.Instance.Colors.Contains(color) || (value = ApplicationResources.Instance.Colors[color]) == null)
      {
        throw new ArgumentException("Can not find resources associated with EUIColors." + color + " key.");
      }
      // Mirrors GetAsColor: only a GradientStopCollection is cached, and any other resource type
      // returns null.
      var resource = value as GradientStopCollection;
      if (resource != null)
      {
        _GradientStops[color] = resource;
      }
      return resource;
    }

    internal static double GetBrightness(this Brush brush)
    {
      if (brush is SolidColorBrush scb)
      {
        return scb.Color.GetBrightness();
      }
      if (brush is GradientBrush gb)
      {
        return GetBrightness(gb);
      }
      // Brush types other than solid and gradient have no defined brightness and give NaN.
      return double.NaN;
    }

    internal static double GetBrightness(GradientBrush brush, double offset = 0.5)
    {
      // A gradient's brightness is that of the colour interpolated at the offset, the middle by
      // default.
      return brush == null ? double.NaN : GetColorAt(brush, offset).GetBrightness();
    }

    internal static double GetBrightnessAlternative(this Color color)
    {
      // Another squared weighting; the weights add up to 1, so white gives 255 and black 0, and
      // alpha is ignored.
      return Math.Sqrt(color.R * color.R * .241 + color.G * color.G * .691 + color.B * color.B * .068);
    }

    /// <summary>
    /// Synchronized on a static method locks on the type while all caches are cleared together.
    /// Brushes already handed out stay usable because they are frozen, but later lookups create new
    /// instances.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static void Reset()
    {
      _Colors.Clear();
      _GradientStops.Clear();
      _SolidColorBrushes.Clear();
      _LinearGradientBrushes.Clear();
      _RadialGradientBrushes.Clear();
      _Pens.Clear();
    }
    #endregion


    /// <summary>
    /// Immutable stop whose UIColor comes from a reverse lookup at construction, excluding cad
    /// colours, and is null when no key has that exact colour.
    /// </summary>
    private sealed class UIGradientStop : IUIGradientStop
    {
      #region Constructors
      public UIGradientStop(Color color, double offset)
      {
        this.Color = color;
        this.Offset = offset;
        this.UIColor = color.GetAsEUIColors();
      }
      #endregion


      #region Properties
      public EUIColors? UIColor
      {
        get;
      }

      public Color Color
      {
        get;
      }

      public double Offset
      {
        get;
      }
      #endregion
    }

    /// <summary>
    /// Tuple supplies value equality and hashing, so two keys with the same colour and opacity in
    /// hundredths find the same cache entry.
    /// </summary>
    private sealed class SolidColorBrushKey : Tuple<Enum, int>
    {
      #region Constructors
      public SolidColorBrushKey(Enum color, double opacity) : base(color, (int) (opacity * 100))
      {
      }
      #endregion
    }

    private sealed class LinearGradientBrushKey : Tuple<Enum, Point, Point, int>
    {
      #region Constructors
      public LinearGradientBrushKey(Enum color, Point startPoint, Point endPoint, double opacity) : base(color, startPoint, endPoint, (int) (opacity * 100))
      {
      }
      #endregion
    }

    /// <summary>
    /// Radii are stored as raw doubles, so only bit-equal radii produce equal keys.
    /// </summary>
    private sealed class RadialGradientBrushKey : Tuple<Enum, Point, Point, double, double, int>
    {
      #region Constructors
      public RadialGradientBrushKey(Enum color, Point center, Point origin, double radiusX, double radiusY, double opacity) : base(color, center, origin, radiusX, radiusY, (int) (opacity * 100))
      {
      }
      #endregion
    }

    public interface IUIGradientStop
    {
      #region Properties
      EUIColors? UIColor
      {
        get;
      }

      Color Color
      {
        get;
      }

      double Offset
      {
        get;
      }
      #endregion
    }
  }
}
