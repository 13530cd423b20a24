/*
 * Holds one histogram region as a view model: a start value, an optional base color and a
 * highlight flag, each written through the inherited SetProperty. Undefined is a shared instance
 * whose start value is NaN.
 */
namespace Zenlelio.WELVIREL.UI.Charts
{
  public class UIHistogramRegion : UIViewModel, IUIHistogramRegion
  {
    public static readonly UIHistogramRegion Undefined = new UIHistogramRegion(float.NaN);

    private float _StartValue;
    private UIColorData? _BaseColor;
    private bool _IsHighlighted;

    public UIHistogramRegion(float startValue, UIColorData? baseColor = null, bool isHighlighted = false)
    {
      _StartValue = startValue;
      _BaseColor = baseColor;
      _IsHighlighted = isHighlighted;
    }

    internal UIHistogramRegion(IUIHistogramRegion src)
    {
      // A null source is copied from Undefined, giving a NaN start, no color and no highlight; the
      // values go through the property setters rather than the fields.
      src = (src ?? Undefined);
      StartValue = src.StartValue;
      BaseColor = src.BaseColor;
      IsHighlighted = src.IsHighlighted;
    }

    public float StartValue { get => _StartValue; set => SetProperty(ref _StartValue, value, nameof(StartValue)); }
    public UIColorData? BaseColor { get => _BaseColor; set => SetProperty(ref _BaseColor, value, nameof(BaseColor)); }
    public bool IsHighlighted { get => _IsHighlighted; set => SetProperty(ref _IsHighlighted, value, nameof(IsHighlighted)); }

  }

}
