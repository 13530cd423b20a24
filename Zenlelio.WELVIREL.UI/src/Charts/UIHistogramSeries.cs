/*
 * Holds histogram bin counts as ulong values in a concurrent observable collection and turns them
 * into a polyline through UIChartHelpers.ConvertGrayScaleValuesToChartSeries. Bins can be given
 * directly or built from raw bin indexes, which BinIndexesToNumInBins tallies per bin.
 * Subscriptions to CollectionChanged are handed to the inner collection, so listeners see its own
 * arguments and sender. The axis ranges are computed from the bins unless set explicitly, and bin
 * reads run between AssociateThread and DissociateThread on the blocking access context.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Charts
{
  public sealed class UIHistogramSeries : IUIChartSeries
  {
    /// <summary>
    /// Adding or removing a handler on a disposed series does nothing, since there is no collection
    /// left to attach to.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      add
      {
        if (IsValid) _Bins.CollectionChanged += value;
      }

      remove
      {
        if (IsValid) _Bins.CollectionChanged -= value;
      }
    }

    private UIConcurrentObservableCollection<ulong> _Bins = null;
    private IUIBlockingAccessContext _AccessContext = null;
    /// <summary>
    /// Null means the range is computed from the bins on each read; a set value overrides that.
    /// </summary>
    private UIChartMinMax _MinMaxX = null;
    private UIChartMinMax _MinMaxY = null;

    public UIHistogramSeries(Guid? id = null) : this(null, id)
    {
    }

    /// <summary>
    /// The indexes are tallied before the main constructor runs, so the series stores counts per
    /// bin, not the indexes themselves.
    /// </summary>
    public UIHistogramSeries(IEnumerable<ulong> binIndexes, ulong minBinIndex, ulong maxBinIndex, Guid? id = null) : this(BinIndexesToNumInBins(binIndexes, minBinIndex, maxBinIndex), id)
    {
    }

    public UIHistogramSeries(IEnumerable<ulong> bins, Guid? id = null)
    {
      Id = id ?? Guid.NewGuid();
      _Bins = bins != null ? new UIConcurrentObservableCollection<ulong>(bins) : new UIConcurrentObservableCollection<ulong>();
      _Bins.AreResetActionsAllowed = true;
      _Bins.ForceResetAction = true;
      _AccessContext = _Bins.GetBlockingAccessContext();
    }

    public void Dispose()
    {
      if (IsValid)
      {
        // No handler is detached here, because the CollectionChanged accessors attach listeners to
        // the collection directly.
        _AccessContext.AssociateThread();
        _Bins.Clear();
        _Bins.Dispose();
        _Bins = null;
        _AccessContext = null;
      }
    }

    public void Add(params ulong[] bins) => AddRange(bins);

    public void AddRange(IEnumerable<ulong> bins)
    {
      if (IsValid)
      {
        _Bins.AddRange(bins);
      }
    }

    public void Insert(int index, params ulong[] bins) => InsertRange(index, bins);

    public void InsertRange(int index, IEnumerable<ulong> bins)
    {
      if (IsValid)
      {
        _Bins.InsertRange(index, bins);
      }
    }

    public void Replace(int index, params ulong[] bins) => ReplaceRange(index, bins);

    public void ReplaceRange(int index, params ulong[] bins)
    {
      if (IsValid)
      {
        // As in the other series, a disposed series skips this check and ignores null input.
        var list = bins?.ToList() ?? throw new ArgumentNullException("bins is null.");
        var count = list.Count;
        if (count == 0) return;
        // A multi-bin replacement is locked as one batch. Example: index 4 with bins {7, 9} sets
        // slots 4 and 5.
        if (count > 1) LockUpdate();
        try
        {
          for (var i = 0; i < count; i++) _Bins[index++] = list[i];
        }
        finally
        {
          if (count > 1) UnlockUpdate();
        }
      }
    }

    public void Remove(int index) => RemoveRange(index, 1);

    public void RemoveRange(int index, int count)
    {
      if (IsValid)
      {
        _Bins.RemoveRange(index, count);
      }
    }

    public void LockUpdate()
    {
      if (IsValid)
      {
        _Bins.LockUpdate();
      }
    }

    public void UnlockUpdate()
    {
      if (IsValid)
      {
        _Bins.UnlockUpdate();
      }
    }

    public void Clear()
    {
      if (IsValid)
      {
        _Bins.Clear();
      }
    }

    public UIChartPointsData GetAsPointsData()
    {
      UIChartPointsData retMe;
      if (IsValid)
      {
        if (Count == 0) return new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        _AccessContext.AssociateThread();
        // The snapshot is converted together with the current axis ranges and the cumulative flag;
        // MinMaxX and MinMaxY fall back to computed values when not set.
        retMe = UIChartHelpers.ConvertGrayScaleValuesToChartSeries(_Bins.ToList(), MinMaxX, MinMaxY, IsCumulative, Id);
        _AccessContext.DissociateThread();
      }
      else
      {
        retMe = new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        retMe.Dispose();
      }
      return retMe;
    }

    public List<ulong> ToList()
    {
      if (!IsValid) return null;
      if (Count == 0) return new List<ulong>();
      _AccessContext.AssociateThread();
      var retVal = _Bins.ToList();
      _AccessContext.DissociateThread();
      return retVal;
    }

    public ulong[] ToArray()
    {
      if (!IsValid) return null;
      if (Count == 0) return Array.Empty<ulong>();
      _AccessContext.AssociateThread();
      var retVal = _Bins.ToArray();
      _AccessContext.DissociateThread();
      return retVal;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static IEnumerable<ulong> BinIndexesToNumInBins(IEnumerable<ulong> binIndexes, ulong minBinIndex, ulong maxBinIndex)
    {
      // A reversed range gives an empty sequence rather than an error, so the series then starts
      // with no bins.
      if (minBinIndex > maxBinIndex) return Enumerable.Empty<ulong>();
      // An IList is used as is, without copying; any other sequence is materialized once, and null
      // leaves every bin at zero.
      var list = (binIndexes as IList<ulong>) ?? binIndexes?.ToList();
      // One counter per bin in the inclusive range. Example: indexes {3, 3, 5} with range 3 to 5
      // give [2, 0, 1].
      var retMe = new ulong[maxBinIndex - minBinIndex + 1];
      if (list != null)
      {
        // The index is offset by minBinIndex, so every index must lie between minBinIndex and
        // maxBinIndex or this throws.
        foreach (var index in list) retMe[index - minBinIndex]++;
      }
      return retMe;
    }

    public bool IsValid => _Bins != null;
    public Guid Id { get; }
    public int Count => (_Bins?.Count ?? 0);

    public UIChartMinMax MinMaxX
    {
      // Defaults to one unit per bin, so 256 bins give 0 to 255; a disposed or empty series yields
      // Undefined because Count is then 0.
      get => (_MinMaxX != null) ? _MinMaxX : (Count == 0) ? UIChartMinMax.Undefined : new UIChartMinMax(0.0f, Count - 1);
      set => _MinMaxX = value;
    }

    public UIChartMinMax MinMaxY
    {
      get
      {
        if (_MinMaxY != null) return _MinMaxY;
        if (!IsValid || Count == 0) return UIChartMinMax.Undefined;
        _AccessContext.AssociateThread();
        // In cumulative mode the top must hold the running total, so it is the sum of all bins;
        // otherwise it is the largest bin. Example: bins [2, 0, 1] give 3 when cumulative and 2
        // otherwise.
        var counterMax = (IsCumulative ? _Bins.Aggregate((ulong)0, (sum, value) => sum + value) : _Bins.Max());
        _AccessContext.DissociateThread();
        return new UIChartMinMax(0.0f, counterMax);
      }
      // Setting null restores the computed range.
      set => _MinMaxY = value;
    }

    /// <summary>
    /// Read by MinMaxY and passed to the chart conversion; changing it raises no CollectionChanged.
    /// </summary>
    public bool IsCumulative { get; set; } = false;

  }

}
