/*
 * Edits a color scale: an ordered list of blocks, each with a range and start and end colors,
 * between a Minimum and a Maximum, plus a list of selectable templates. Setting StepsCount first
 * calls UpdateStepsCount, which sorts the finite-range blocks into a linear gradient (in four
 * quarters) or into solid steps sampled from the selected template's base brush.
 * ValidateStepsCount then checks the count, and UpdateItems rebuilds the blocks through
 * SplitGradient or StepGradient. While UpdateItems runs, the shared _LockUpdate flag stops these
 * same methods from reacting to the changes it makes. The ticks edit filter moves Minimum or
 * Maximum when an end tick is dragged and rescales every block to the new span.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{

  public class UIColorScaleEditorViewModel : UIViewModel, IEquatable<UIColorScaleEditorViewModel>
  {
    #region fields

    /// <summary>
    /// Defaults give a span of 0.2, which the first constructor uses to size the blocks built from
    /// the RGB template.
    /// </summary>
    private double _Maximum = 0.1;
    private double _Minimum = -0.1;
    private byte _Precision = 3;
    private string _Unit = "mm";
    private IUIColorScaleTemplate _SelectedTemplate;
    private bool _IsStepsCountEnabled;
    private int _StepsCount = 1;
    /// <summary>
    /// Cached result of UpdateStepsCount, read by ValidateStepsCount and UpdateItems; it is only
    /// refreshed while _LockUpdate is false.
    /// </summary>
    private bool _IsGradient;
    private bool _IsSteps;
    /// <summary>
    /// Set by UpdateItems for its whole run, so that StepsCount and UpdateStepsCount ignore the
    /// item changes it causes.
    /// </summary>
    private bool _LockUpdate;
    private bool _CanUserEditTemplate = true;
    private bool _CanUserAddTemplates = true;
    private bool _CanUserDeleteTemplates = true;
    private bool _CanUserEditMinMax = true;
    #endregion

    #region props.
    /// <summary>
    /// SplitGradient casts this to UIObservableCollection, so it must stay that type; Items[0] is
    /// the block at the Maximum end, and the first and last blocks may carry infinite ranges.
    /// </summary>
    public IList<IUIColorScaleExItem> Items { get; } = new UIObservableCollection<IUIColorScaleExItem>();

    /// <summary>
    /// Templates, that can be selected by user as a basis for color scale
    /// </summary>
    public IList<IUIColorScaleTemplate> Templates { get; } = new ObservableCollection<IUIColorScaleTemplate>();

    //Min & Max
    public double Maximum
    {
      get { return _Maximum; }
      set { SetProperty(ref _Maximum, value, double.Epsilon, nameof(Maximum)); }
    }

    public double Minimum
    {
      get { return _Minimum; }
      set { SetProperty(ref _Minimum, value, double.Epsilon, nameof(Minimum)); }
    }

    //Ticks

    public byte TickPrecision
    {
      get => _Precision;
      set => SetProperty(ref _Precision, value, nameof(TickPrecision));
    }

    public string TicksAdditionalLabel
    {
      get => _Unit;
      set => SetProperty(ref _Unit, value, nameof(TicksAdditionalLabel));
    }

    /// <summary>
    /// Wraps TicksEditFilterInt and is created in both constructors.
    /// </summary>
    public UIColorScaleExTicksEditFilter TicksEditFilter { get; }

    //Template
    /// <summary>
    /// Currently selected template. Used to calc current steps count
    /// </summary>
    public IUIColorScaleTemplate SelectedTemplate
    {
      get => _SelectedTemplate;
      set => SetProperty(ref _SelectedTemplate, value, nameof(SelectedTemplate));
    }

    /// <summary>
    /// Defines, whether steps count is editable
    /// </summary>
    public bool IsStepsCountEnabled
    {
      get => _IsStepsCountEnabled;
      set => SetProperty(ref _IsStepsCountEnabled, value, nameof(IsStepsCountEnabled));
    }

    /// <summary>
    /// Stepscount
    /// </summary>
    public int StepsCount
    {
      get => _StepsCount;
      set
      {
        // Ignoring writes here keeps UpdateItems from re-entering itself through a binding while
        // it rebuilds the blocks.
        if (_LockUpdate)
        {
          return;
        }

        if (SetProperty(ref _StepsCount, value, nameof(StepsCount)))
        {
          // Reclassifies before validating, because the validation reads _IsGradient and _IsSteps;
          // if the value is invalid the blocks are left unchanged, e.g. 6 in gradient mode records
          // an error and stops.
          UpdateStepsCount();
          if (ValidateStepsCount(value))
          {
            UpdateItems();
          }
        }
      }
    }
    #endregion

    #region commands

    /// <summary>
    /// Cursor service which is used when the editor is doing time consuming operation,
    /// e.g. on huge ranges.
    /// </summary>
    public IUICursorService CursorService { get; set; }

    public ICommand ExportCommand { get; }

    public ICommand ImportCommand { get; }

    public bool CanUserEditTemplate
    {
      get => _CanUserEditTemplate;
      set => SetProperty(ref _CanUserEditTemplate, value, nameof(CanUserEditTemplate));
    }

    public bool CanUserAddTemplates
    {
      get => _CanUserAddTemplates;
      set => SetProperty(ref _CanUserAddTemplates, value, nameof(CanUserAddTemplates));
    }

    public bool CanUserDeleteTemplates
    {
      get => _CanUserDeleteTemplates;
      set => SetProperty(ref _CanUserDeleteTemplates, value, nameof(CanUserDeleteTemplates));
    }

    public bool CanUserEditMinMax
    {
      get => _CanUserEditMinMax;
      set => SetProperty(ref _CanUserEditMinMax, value, nameof(CanUserEditMinMax));
    }
    #endregion

    #region ctor.

    /// <summary>
    /// Creates default instance of view model
    /// </summary>
    /// <param name="cursorService">cursor service</param>
    public UIColorScaleEditorViewModel(IUICursorService cursorService)
    {
      CursorService = cursorService;

      Templates.Add(UIColorScaleHelpers.RGBTemplate);
      Templates.Add(UIColorScaleHelpers.RainbowStepsTemplate);
      Templates.Add(UIColorScaleHelpers.RainbowGradientTemplate);
      Templates.Add(UIColorScaleHelpers.PastelTemplate);

      // The blocks are sized to |0.1 - (-0.1)| = 0.2.
      var items = UIColorScaleHelpers.ConvertBrushDataToItems(UIColorScaleHelpers.RGBTemplate.Brush as UIGradientBrushData, Math.Abs(Maximum - Minimum), null);
      foreach (var item in items)
      {
        Items.Add(item);
      }

      TicksEditFilter = new UIColorScaleExTicksEditFilter(TicksEditFilterInt);
    }

    /// <summary>
    /// Creates copy of given instance. Templates are not cloned, the same
    /// template instances are shared.
    /// </summary>
    public UIColorScaleEditorViewModel(UIColorScaleEditorViewModel src, IUICursorService cursorService = null)
    {
      // If src already equals this new instance, SetupFrom copies nothing, and CursorService keeps
      // whatever value it had.
      SetupFrom(src);
      if (cursorService != null)
      {
        CursorService = cursorService;
      }

      TicksEditFilter = new UIColorScaleExTicksEditFilter(TicksEditFilterInt);

      // The subscription comes after SetupFrom, so only blocks added later get the property-change
      // handler.
      var collection = Items as INotifyCollectionChanged;
      if (collection != null)
      {
        collection.CollectionChanged += OnItemsCollectionChanged;
      }
    }
    #endregion

    #region public functions

    /// <summary>
    /// Minimum and Maximum match within 1e-7; templates and blocks are compared in order by their
    /// own Equals, while StepsCount, SelectedTemplate and CursorService are not compared.
    /// </summary>
    public bool Equals(UIColorScaleEditorViewModel other)
    {
      return other != null
             && Math.Abs(Minimum - other.Minimum) < 0.0000001
             && Math.Abs(Maximum - other.Maximum) < 0.0000001
             && TickPrecision == other.TickPrecision
             && TicksAdditionalLabel == other.TicksAdditionalLabel
             && CanUserAddTemplates == other.CanUserAddTemplates
             && CanUserDeleteTemplates == other.CanUserDeleteTemplates
             && CanUserEditMinMax == other.CanUserEditMinMax
             && CanUserEditTemplate == other.CanUserEditTemplate
             && Templates.SequenceEqual(other.Templates)
             && Items.SequenceEqual(other.Items);
    }

    public override bool Equals(object obj)
    {
      // Requires an exact type match, so a subclass instance never equals a base instance.
      if (obj?.GetType() != GetType())
      {
        return false;
      }

      return Equals((UIColorScaleEditorViewModel)obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Template and block instances are shared with src, not cloned; Items is cleared before
    /// Maximum and Minimum are assigned, so no blocks exist while the range changes.
    /// </summary>
    public void SetupFrom(UIColorScaleEditorViewModel src)
    {
      if (src == null || Equals(src))
      {
        return;
      }

      CanUserAddTemplates = src.CanUserAddTemplates;
      CanUserDeleteTemplates = src.CanUserDeleteTemplates;
      CanUserEditMinMax = src.CanUserEditMinMax;
      CanUserEditTemplate = src.CanUserEditTemplate;

      TickPrecision = src.TickPrecision;
      TicksAdditionalLabel = src.TicksAdditionalLabel;

      Templates.Clear();
      foreach (var template in src.Templates)
      {
        Templates.Add(template);
      }

      Items.Clear();

      Maximum = src.Maximum;
      Minimum = src.Minimum;
      IsStepsCountEnabled = src.IsStepsCountEnabled;
      if (src.CursorService != null)
      {
        CursorService = src.CursorService;
      }

      foreach (var item in src.Items)
      {
        Items.Add(item);
      }
    }
    #endregion

    #region protected functions

    /// <summary>
    /// Returns true for any inner tick, leaving that tick to the caller; it returns false after
    /// rebuilding the scale here. The test reads (maxBlock != null &amp;&amp; first == maxBlock) ||
    /// first == minBlock, because &amp;&amp; binds tighter than ||. eps is 0.1% of the span: with
    /// -0.1..0.1 it is 0.0002, so dragging the top tick to -0.2 gives Maximum -0.0998.
    /// </summary>
    protected bool TicksEditFilterInt(IUIColorScaleExItem maxBlock, IUIColorScaleExItem minBlock, double value, double correctedValue)
    {
      var minV = Minimum;
      var maxV = Maximum;
      var eps = Math.Abs(maxV - minV) * 0.001;

      if (maxBlock != null && Equals(Items[0], maxBlock) || Equals(Items[0], minBlock))
      {
        maxV = value < minV + eps ? minV + eps : value;
      }
      else if (minBlock != null && Equals(Items[Items.Count - 1], minBlock) || Equals(Items[Items.Count - 1], maxBlock))
      {
        minV = value > maxV - eps ? maxV - eps : value;
      }
      else
      {
        return true;
      }

      // The blocks are converted to brush data before the range changes, and then rebuilt over the
      // new span so that their ranges scale with it.
      var brushData = UIColorScaleHelpers.ConvertItemsToBrushData(Items);
      Items.Clear();
      Minimum = minV;
      Maximum = maxV;
      var newItems = UIColorScaleHelpers.ConvertBrushDataToItems(brushData, Math.Abs(Maximum - Minimum), null);
      foreach (var item in newItems)
      {
        Items.Add(item);
      }

      return false;
    }

    /// <summary>
    /// Old StepsCount errors are removed first, so at most one is listed; gradient mode needs a
    /// multiple of 4 because each of the four gradient quarters gets StepsCount / 4 blocks, e.g. 10
    /// fails.
    /// </summary>
    protected bool ValidateStepsCount(int stepsCount)
    {
      var errors = Errors.Where(pair => pair.First == nameof(StepsCount)).ToList();
      foreach (var pair in errors)
      {
        Errors.Remove(pair);
      }

      if (IsStepsCountEnabled && _IsGradient && !_IsSteps && stepsCount % 4 > 0)
      {
        Errors.Add(new Pair<string, IUIPropertyErrorInfo>(nameof(StepsCount), new UIPropertyErrorInfoViewModel(Properties.Resources._UIColorScaleEditor_InvalidInput_, Properties.Resources._UIColorScaleEditor_InvalidInput_Message_)));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Stores the current cursor and shows Wait; the finally block restores the cursor and clears
    /// _LockUpdate even if a rebuild throws.
    /// </summary>
    protected void UpdateItems()
    {
      var cursor = CursorService?.ActiveCursor;
      try
      {
        _LockUpdate = true;
        if (CursorService != null)
        {
          CursorService.ActiveCursor = EUICursors.Wait;
        }

        var items = Items.Where(i => !double.IsInfinity(i.Range)).ToList();
        if (IsStepsCountEnabled && _IsGradient && !_IsSteps)
        {
          // With 8 finite blocks, count is 2, so the groups [0,2), [2,4), [4,6) and [6,8) are each
          // merged and re-split; SplitGradient finds each group by its first block in the current
          // Items.
          var count = items.Count / 4;
          for (var i = 0; i < items.Count; i += count)
          {
            SplitGradient(items.GetRange(i, count));
          }
        }
        else if (IsStepsCountEnabled && _IsSteps)
        {
          // Needs a non-null SelectedTemplate; IsSteps assigns its BaseBrush whenever it finds
          // steps with no brush given.
          var brush = SelectedTemplate.BaseBrush;
          StepGradient(brush, StepsCount);
          SelectedTemplate.BaseBrush = brush;
        }
      }
      finally
      {
        if (CursorService != null)
        {
          CursorService.ActiveCursor = cursor;
        }

        _LockUpdate = false;
      }
    }

    /// <summary>
    /// Blocks with an infinite range are left out of the gradient test. IsSteps receives the full
    /// list, and its step count is items.Count - 2 on the assumption of two infinite end blocks.
    /// </summary>
    protected void UpdateStepsCount()
    {
      if (_LockUpdate)
      {
        return;
      }

      var items = Items.Where(i => !double.IsInfinity(i.Range)).ToList();
      if (items.Any())
      {
        _IsSteps = IsSteps(Items, SelectedTemplate?.BaseBrush);
        // A gradient needs a multiple of 4 finite blocks, forming either one linear run or four
        // linear quarters, each checked on its own.
        _IsGradient = items.Count % 4 == 0;
        if (_IsGradient && !IsGradient(items))
        {
          var count = items.Count / 4;
          for (var i = 0; i < items.Count; i += count)
          {
            if (!IsGradient(items.GetRange(i, count)))
            {
              _IsGradient = false;
              break;
            }
          }
        }

        // Editing is enabled only when every finite range equals the first within 1e-7 and the
        // blocks are a gradient or steps.
        IsStepsCountEnabled = !items.Any(item => Math.Abs(item.Range - items[0].Range) > 0.0000001)
                              && (_IsGradient || _IsSteps);
      }
    }

    /// <summary>
    /// StepsColors returns stepsCount + 2 colors, and only the inner ones become solid blocks, each
    /// of range step; e.g. -0.1..0.1 with 4 steps gives four blocks of 0.05. The two infinite
    /// blocks keep their own colors at the ends, so at least two must exist.
    /// </summary>
    internal void StepGradient(UIBrushData baseBrush, int stepsCount)
    {
      var step = (Maximum - Minimum) / stepsCount;
      var infItems = Items.Where(i => double.IsInfinity(i.Range)).ToList();
      var colors = StepsColors(baseBrush, stepsCount);
      if (colors == null)
      {
        return;
      }

      Items.Clear();
      Items.Add(infItems[0]);
      for (var i = 1; i < colors.Length - 1; i++)
      {
        var item = new UIColorScaleExItemViewModel
        {
          StartColor = colors[i],
          EndColor = colors[i],
          Range = step
        };
        Items.Add(item);
      }

      Items.Add(infItems[1]);
    }

    /// <summary>
    /// Block i must run from expected[i] to expected[i + 1], with ranges rounded to 7 decimals; the
    /// result is false when either end color has a Color value, since GradientColors then returns
    /// null.
    /// </summary>
    internal static bool IsGradient(IList<IUIColorScaleExItem> items)
    {
      var expectedColors = GradientColors(items[0].StartColor, items[items.Count - 1].EndColor, items.Select(item => Math.Round(item.Range, 7)).ToArray());
      return expectedColors != null &&
             items.Count == expectedColors.Length - 1 &&
             !items.Where((item, i) => !AlmostEqual(item.StartColor, expectedColors[i]) ||
                                       !AlmostEqual(item.EndColor, expectedColors[i + 1])).Any();
    }

    /// <summary>
    /// Apart from exact equality, colors match when at least one has no Color value and every
    /// channel differs by at most 1, which absorbs rounding from the interpolation.
    /// </summary>
    internal static bool AlmostEqual(UIColorData first, UIColorData second)
    {
      return Equals(first, second)
             || ((!first.Color.HasValue || !second.Color.HasValue)
                                       && Math.Abs(first.A - second.A) < 2
                                       && Math.Abs(first.R - second.R) < 2
                                       && Math.Abs(first.G - second.G) < 2
                                       && Math.Abs(first.B - second.B) < 2);
    }

    /// <summary>
    /// Returns start followed by one color per weight at its running total of weights; infinite
    /// weights add nothing, so the neighboring colors repeat. E.g. R0 to R200 with weights [1, 1]:
    /// sum 2, r = 100, giving R0, R100, R200.
    /// </summary>
    internal static UIColorData[] GradientColors(UIColorData start, UIColorData end, double[] weights)
    {
      if (start.Color != null || end.Color != null)
      {
        return null;
      }

      var sum = weights.Aggregate((acc, weight) => double.IsInfinity(acc) ? weight
        : double.IsInfinity(weight) ? acc
        : acc + weight);
      var a = (end.A - start.A) / sum;
      var r = (end.R - start.R) / sum;
      var g = (end.G - start.G) / sum;
      var b = (end.B - start.B) / sum;
      var wa = 0d;
      return new[] { start }
        .Concat(
          weights.Select(weight =>
          {
            wa = double.IsInfinity(weight) ? wa : wa + weight;
            return new UIColorData(
              (byte)Math.Round(start.A + a * wa),
              (byte)Math.Round(start.R + r * wa),
              (byte)Math.Round(start.G + g * wa),
              (byte)Math.Round(start.B + b * wa));
          }))
        .ToArray();
    }

    /// <summary>
    /// When no base brush is given, this also assigns SelectedTemplate.BaseBrush from the first
    /// template whose sampled steps match, or from the blocks themselves if they are all solid;
    /// both paths require a selected template.
    /// </summary>
    internal bool IsSteps(IList<IUIColorScaleExItem> items, UIBrushData baseBrush)
    {
      if (items == null)
      {
        return false;
      }

      if (baseBrush == null)
      {
        var query = Templates.Where(t => t.BaseBrush != null);
        foreach (var template in query)
        {
          if (AreStepsEqual(items, StepsColors(template.BaseBrush, items.Count - 2)?.ToArray())
              && SelectedTemplate != null)
          {
            SelectedTemplate.BaseBrush = template.BaseBrush;
            return true;
          }
        }


        if (AreSolid(items) && SelectedTemplate != null)
        {
          SelectedTemplate.BaseBrush = UIColorScaleHelpers.ConvertItemsToBrushData(items);
          return true;
        }

        return false;
      }

      return AreStepsEqual(items, StepsColors(baseBrush, items.Count - 2)?.ToArray());
    }

    internal static bool AreSolid(IList<IUIColorScaleExItem> items)
    {
      return items?.All(item => Equals(item.StartColor, item.EndColor)) == true;
    }

    /// <summary>
    /// Each block must be solid in steppedColors[index], and the counts must match, so the end
    /// blocks must equal the brush's last and first stops.
    /// </summary>
    internal static bool AreStepsEqual(IList<IUIColorScaleExItem> items, UIColorData[] steppedColors)
    {
      return items != null
             && steppedColors != null
             && items.Count == steppedColors.Length
             && !items.Where((item, index) => !Equals(item.StartColor, steppedColors[index])
                                              || !Equals(item.EndColor, steppedColors[index])).Any();
    }

    /// <summary>
    /// Samples stepCount colors at the centres of equal slices of 0.05..0.95: 3 steps give a step
    /// of 0.3 and offsets 0.2, 0.5 and 0.8. The first and last stops are taken in list order, not
    /// sorted by offset, and the result is reversed so that index 0 matches the Maximum-end block;
    /// its length is stepCount + 2.
    /// </summary>
    internal static UIColorData[] StepsColors(UIBrushData baseBrush, int stepCount)
    {
      var brushData = baseBrush as UIGradientBrushData;
      if (brushData == null || stepCount < 1)
      {
        return null;
      }

      var resultList = new List<UIColorData>
      {
        brushData.GradientStops.First().Color
      };

      var step = 0.9 / stepCount;
      var offset = 0.05 + step / 2;
      for (var i = 0; i < stepCount; i++)
      {
        var color = GetColorByOffset(brushData, offset);
        resultList.Add(color);
        offset += step;
      }

      resultList.Add(brushData.GradientStops.Last().Color);

      resultList.Reverse();

      return resultList.ToArray();
    }

    /// <summary>
    /// Offsets at or beyond 0 and 1 take the end stop colors; otherwise the code interpolates
    /// linearly between the surrounding stops after sorting them, e.g. stops R0 at 0 and R200 at 1
    /// give R50 at 0.25.
    /// </summary>
    internal static UIColorData GetColorByOffset(UIGradientBrushData brushData, double offset)
    {
      if (brushData == null)
      {
        return new UIColorData(0, 0, 0, 0);
      }

      var orderedStops = brushData.GradientStops.OrderBy(x => x.Offset).ToArray();
      if (offset <= 0)
      {
        return orderedStops[0].Color;
      }

      if (offset >= 1)
      {
        return orderedStops[orderedStops.Length - 1].Color;
      }

      var prevStop = orderedStops.Last(s => s.Offset <= offset);
      var nextStop = orderedStops.First(s => s.Offset > offset);
      offset = (offset - prevStop.Offset) / (nextStop.Offset - prevStop.Offset);
      var a = (byte)Math.Round((nextStop.Color.A - prevStop.Color.A) * offset + prevStop.Color.A);
      var r = (byte)Math.Round((nextStop.Color.R - prevStop.Color.R) * offset + prevStop.Color.R);
      var g = (byte)Math.Round((nextStop.Color.G - prevStop.Color.G) * offset + prevStop.Color.G);
      var b = (byte)Math.Round((nextStop.Color.B - prevStop.Color.B) * offset + prevStop.Color.B);
      return new UIColorData(a, r, g, b);
    }
    #endregion

    #region private functions

    /// <summary>
    /// Any property change on an added block clears the selected template's base brush when the
    /// blocks no longer match its steps, and then reclassifies them; these handlers are never
    /// removed.
    /// </summary>
    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.NewItems == null)
      {
        return;
      }

      foreach (var item in e.NewItems.OfType<INotifyPropertyChanged>())
      {
        item.PropertyChanged += (s, arg) =>
        {
          if (SelectedTemplate?.BaseBrush != null && !IsSteps(Items, SelectedTemplate.BaseBrush))
          {
            SelectedTemplate.BaseBrush = null;
          }

          UpdateStepsCount();
        };
      }
    }

    /// <summary>
    /// Works on a copy of Items: the group is merged into one block spanning its summed range, then
    /// cut into StepsCount / 4 equal pieces with linearly interpolated boundary colors. E.g.
    /// StepsCount 8 and a group of range 0.1 from R0 to R100 give two blocks of 0.05 meeting at
    /// R50.
    /// </summary>
    private void SplitGradient(List<IUIColorScaleExItem> list)
    {
      var items = Items.ToList();
      var item = new UIColorScaleExItemViewModel
      {
        StartColor = list.First().StartColor,
        EndColor = list.Last().EndColor,
        Range = list.Sum(i => i.Range)
      };
      var stepsCount = StepsCount / 4.0;
      var indexOf = items.IndexOf(list.First());
      list.ForEach(i => items.Remove(i));
      items.Insert(indexOf, item);
      var itemRange = item.Range / stepsCount;
      var startColor = item.StartColor;
      var endColor = item.EndColor;
      var prevItem = item;
      for (var i = 1; i < stepsCount; i++)
      {
        var weight = i / stepsCount;
        var newColor = startColor == endColor
          ? startColor
          : new UIColorData(
            (byte)Math.Round((endColor.A - startColor.A) * weight + startColor.A),
            (byte)Math.Round((endColor.R - startColor.R) * weight + startColor.R),
            (byte)Math.Round((endColor.G - startColor.G) * weight + startColor.G),
            (byte)Math.Round((endColor.B - startColor.B) * weight + startColor.B));
        // Initializers run in order, so EndColor captures the previous block's old end before that
        // end is overwritten with newColor, which chains each piece onto the next.
        var newItem = new UIColorScaleExItemViewModel
        {
          EndColor = prevItem.EndColor,
          StartColor = prevItem.EndColor = newColor,
          Range = prevItem.Range = itemRange
        };
        prevItem = newItem;
        items.Insert(indexOf + i, newItem);
      }

      // Items is replaced in one AddRange, after clearing, rather than edited block by block.
      Items.Clear();
      ((UIObservableCollection<IUIColorScaleExItem>)Items).AddRange(items);
    }
    #endregion
  }
}
