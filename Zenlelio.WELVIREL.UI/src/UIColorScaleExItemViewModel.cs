using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
  /// <summary>
  /// Default implementation of <see cref="IUIColorScaleExItem"/>
  /// </summary>
  public class UIColorScaleExItemViewModel : UIViewModel, IUIColorScaleExItem, INotifyPropertyChanged
  {
    /// <summary>
    /// NaN marks a range that has not been set; Equals compares it through DoubleFloatHelpers.
    /// </summary>
    private double _Range = double.NaN;
    private UIColorData _StartColor = UIColorData.Transparent;
    private UIColorData _EndColor = UIColorData.Transparent;
    private double _SecondaryTicksFrequency = double.NaN;

    /// <summary>
    /// Empty ctor. Creates color scale block with NaN range, and transparent colors.
    /// </summary>
    public UIColorScaleExItemViewModel()
    {

    }

    /// <summary>
    /// Creates color scale block with specified range and custom colors.
    /// </summary>
    /// <param name="range">block range</param>
    /// <param name="startColor">start color</param>
    /// <param name="endColor">end color</param>
    public UIColorScaleExItemViewModel(double range, UIColorData startColor, UIColorData endColor)
    {
      _Range = range;
      _StartColor = startColor;
      _EndColor = endColor;
    }

    public override bool Equals(object obj)
    {
      var item = obj as UIColorScaleExItemViewModel;
      // Equality is by value over range, tick frequency and colors, which the editor's sequence
      // comparisons and IndexOf lookups rely on.
      return item != null
             && DoubleFloatHelpers.Equals(Range, item.Range)
             && DoubleFloatHelpers.Equals(SecondaryTicksFrequency, item.SecondaryTicksFrequency)
             && StartColor == item.StartColor
             && EndColor == item.EndColor;
    }

    public override int GetHashCode()
    {
      // Hash falls back to the base implementation, so equal blocks need not share a hash; avoid
      // value-keyed hashing.
      return base.GetHashCode();
    }

    public double Range
    {
      get => _Range;
      set => SetProperty(ref _Range, value, nameof(Range));
    }

    public UIColorData StartColor
    {
      get => _StartColor;
      set => SetProperty(ref _StartColor, value, nameof(StartColor));
    }

    public UIColorData EndColor
    {
      get => _EndColor;
      set => SetProperty(ref _EndColor, value, nameof(EndColor));
    }

    public double SecondaryTicksFrequency
    {
      get => _SecondaryTicksFrequency;
      set => SetProperty(ref _SecondaryTicksFrequency, value, nameof(SecondaryTicksFrequency));
    }
  }
}
