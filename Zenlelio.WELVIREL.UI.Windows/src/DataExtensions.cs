/*
 * Converts WPF points, colors, gradient stops and brushes into the toolkit's UI*Data records and
 * back, so brush settings can be held as plain values. Each brush conversion is built from the
 * point, color and gradient-stop converters beside it. Solid, linear and radial brushes are the
 * only kinds mapped; any other kind gives null both ways.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows
{
  public static class DataExtensions
  {
    public static UIPointData ToUIPointData(this System.Windows.Point point) => new UIPointData(point.X, point.Y);
    public static System.Windows.Point ToPoint(this UIPointData data) => new System.Windows.Point(data.X, data.Y);

    public static UIColorData ToUIColorData(this Color color) => new UIColorData(color.A, color.R, color.G, color.B);
    /// <summary>
    /// A set Color value wins over the ARGB channels: with Color null and A=255, R=0, G=128, B=0,
    /// the result is Color.FromArgb(255, 0, 128, 0).
    /// </summary>
    public static Color ToColor(this UIColorData data) => data.Color?.GetAsColor() ?? Color.FromArgb(data.A, data.R, data.G, data.B);
    /// <summary>
    /// Returns the stored Color if set; otherwise the ARGB channels are rebuilt into a Color and
    /// passed to GetAsEUIColors.
    /// </summary>
    public static UI.Enumerations.EUIColors? ToUIColor(this UIColorData data) => data.Color ?? Color.FromArgb(data.A, data.R, data.G, data.B).GetAsEUIColors();

    public static UIGradientStopData ToUIGradientStopData(this GradientStop stop) => new UIGradientStopData(ToUIColorData(stop.Color), stop.Offset);
    public static GradientStop ToGradientStop(this UIGradientStopData data) => new GradientStop(ToColor(data.Color), data.Offset);

    /// <summary>
    /// A null collection gives null rather than an empty list; otherwise each stop's color and
    /// offset are copied into a new list.
    /// </summary>
    public static IEnumerable<UIGradientStopData> ToUIGradientStops(this GradientStopCollection stops) => stops?.Select(stop => ToUIGradientStopData(stop)).ToList();
    /// <summary>
    /// Null input gives null, matching ToUIGradientStops.
    /// </summary>
    public static GradientStopCollection ToGradientStops(this IEnumerable<UIGradientStopData> data) => data != null? new GradientStopCollection(data.Select(stopData => ToGradientStop(stopData))): null;

    /// <summary>
    /// Checks the brush's runtime type in turn: solid, then linear, then radial, keeping each one's
    /// Opacity.
    /// </summary>
    public static UIBrushData ToUIBrushData(this Brush brush)
    {
      if(brush is SolidColorBrush solidColorBrush) return new UISolidColorBrushData(ToUIColorData(solidColorBrush.Color), solidColorBrush.Opacity);
      if(brush is LinearGradientBrush linearGradientBrush) return new UILinearGradientBrushData(ToUIGradientStops(linearGradientBrush.GradientStops), ToUIPointData(linearGradientBrush.StartPoint), ToUIPointData(linearGradientBrush.EndPoint), linearGradientBrush.Opacity);
      if(brush is RadialGradientBrush radialGradientBrush) return new UIRadialGradientBrushData(ToUIGradientStops(radialGradientBrush.GradientStops), ToUIPointData(radialGradientBrush.Center), ToUIPointData(radialGradientBrush.GradientOrigin), radialGradientBrush.RadiusX, radialGradientBrush.RadiusY, radialGradientBrush.Opacity);
      // Any other brush type, or a null brush, ends here.
      return null;
    }

    /// <summary>
    /// Every brush built here is frozen before it is returned, so callers cannot change it after
    /// creation.
    /// </summary>
    public static Brush ToBrush(this UIBrushData data)
    {
      if(data is UISolidColorBrushData solidBrushData)
      {
        SolidColorBrush brush = new SolidColorBrush(ToColor(solidBrushData.Color)) { Opacity = solidBrushData.Opacity };
        brush.Freeze();
        return brush;
      }
      if(data is UILinearGradientBrushData linearBrushData)
      {
        // A set Gradient takes priority over the stored GradientStops list.
        LinearGradientBrush brush = new LinearGradientBrush(linearBrushData.Gradient?.GetAsGradientStops() ?? ToGradientStops(linearBrushData.GradientStops), ToPoint(linearBrushData.StartPoint), ToPoint(linearBrushData.EndPoint)) { Opacity = linearBrushData.Opacity };
        brush.Freeze();
        return brush;
      }
      if(data is UIRadialGradientBrushData radialBrushData)
      {
        // Unlike the linear case, only GradientStops is read here; no Gradient value is consulted.
        RadialGradientBrush brush = new RadialGradientBrush(ToGradientStops(radialBrushData.GradientStops)) { Center = ToPoint(radialBrushData.Center), GradientOrigin = ToPoint(radialBrushData.GradientOrigin), RadiusX = radialBrushData.RadiusX, RadiusY = radialBrushData.RadiusY, Opacity = radialBrushData.Opacity };
        brush.Freeze();
        return brush;
      }
      return null;
    }
  }
}
