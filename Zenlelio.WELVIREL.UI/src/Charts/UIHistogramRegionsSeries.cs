/*
 * Keeps an ordered set of histogram regions in a concurrent observable collection and draws each
 * region's start as a vertical line. Edits are passed to the collection and do nothing once
 * Dispose has nulled it. Whatever change the collection reports is forwarded as one Reset sent
 * from this series. Snapshots are read between AssociateThread and DissociateThread on the
 * blocking access context, and GetAsPointsData emits two points per region, at its StartValue with
 * y 0 and then y 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Charts
{
  public sealed class UIHistogramRegionsSeries : IUIChartSeries
  {
    /// <summary>
    /// Regions are emitted as point pairs, so even output positions take this y and odd positions
    /// take ODD_INDEX_Y.
    /// </summary>
    public const float EVEN_INDEX_Y = 0.0f;
    public const float ODD_INDEX_Y = 1.0f;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Nulled by Dispose; IsValid tests it, and Count falls back to 0 once it is null.
    /// </summary>
    private UIConcurrentObservableCollection<IUIHistogramRegion> _Regions = null;
    private IUIBlockingAccessContext _AccessContext = null;

    public UIHistogramRegionsSeries(Guid? id = null) : this(null, id)
    {
    }

    public UIHistogramRegionsSeries(IEnumerable<IUIHistogramRegion> regions, Guid? id = null)
    {
      Id = id ?? Guid.NewGuid();
      _Regions = regions != null ? new UIConcurrentObservableCollection<IUIHistogramRegion>(regions) : new UIConcurrentObservableCollection<IUIHistogramRegion>();
      _Regions.AreResetActionsAllowed = true;
      _Regions.ForceResetAction = true;
      // Obtained once and shared by all reads until Dispose releases it along with the collection.
      _AccessContext = _Regions.GetBlockingAccessContext();
      _Regions.CollectionChanged += OnRegionsCollectionChanged;
    }

    public void Dispose()
    {
      if (IsValid)
      {
        _AccessContext.AssociateThread();
        _Regions.Clear();
        // Detaching after Clear lets any change event raised by the clear still go out to
        // listeners as a Reset.
        _Regions.CollectionChanged -= OnRegionsCollectionChanged;
        _Regions.Dispose();
        _Regions = null;
        _AccessContext = null;
      }
    }

    public void Add(params IUIHistogramRegion[] regions) => AddRange(regions);

    public void AddRange(IEnumerable<IUIHistogramRegion> regions)
    {
      if (IsValid)
      {
        _Regions.AddRange(regions);
      }
    }

    public void Insert(int index, params IUIHistogramRegion[] regions) => InsertRange(index, regions);

    public void InsertRange(int index, IEnumerable<IUIHistogramRegion> regions)
    {
      if (IsValid)
      {
        _Regions.InsertRange(index, regions);
      }
    }

    public void Replace(int index, params IUIHistogramRegion[] regions) => ReplaceRange(index, regions);

    public void ReplaceRange(int index, params IUIHistogramRegion[] regions)
    {
      if (IsValid)
      {
        // Because this check only runs while the series is valid, null input to a disposed series
        // is ignored rather than rejected.
        var list = regions?.ToList() ?? throw new ArgumentNullException("regions is null.");
        var count = list.Count;
        if (count == 0) return;
        // Only multi-item replacements are wrapped in a lock. Example: index 0 with two regions
        // overwrites slots 0 and 1 under one lock.
        if (count > 1) LockUpdate();
        try
        {
          for (var i = 0; i < count; i++) _Regions[index++] = list[i];
        }
        finally
        {
          // The finally block releases the lock even when one of the indexed writes throws.
          if (count > 1) UnlockUpdate();
        }
      }
    }

    public void Remove(int index) => RemoveRange(index, 1);

    public void RemoveRange(int index, int count)
    {
      if (IsValid)
      {
        _Regions.RemoveRange(index, count);
      }
    }

    public void LockUpdate()
    {
      if (IsValid)
      {
        _Regions.LockUpdate();
      }
    }

    public void UnlockUpdate()
    {
      if (IsValid)
      {
        _Regions.UnlockUpdate();
      }
    }

    public void Clear()
    {
      if (IsValid)
      {
        _Regions.Clear();
      }
    }

    public UIChartPointsData GetAsPointsData()
    {
      UIChartPointsData retMe;
      if (IsValid)
      {
        // Nothing to draw, so a new empty polyline is returned and the access context is left
        // alone.
        if (Count == 0) return new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        _AccessContext.AssociateThread();
        // Example: regions starting at 10 and 40 give (10,0), (10,1), (40,0), (40,1), in
        // collection order.
        retMe = new UIChartPointsData(_Regions.ToList().Select(region => new UIChartPoint[] { new UIChartPoint(region.StartValue, EVEN_INDEX_Y), new UIChartPoint(region.StartValue, ODD_INDEX_Y) }).SelectMany(pt => pt), Id, Enumerations.EUIChartPointsType.Polyline);
        _AccessContext.DissociateThread();
      }
      else
      {
        // The returned object is disposed before it is handed back, so callers get a disposed
        // result instead of null.
        retMe = new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        retMe.Dispose();
      }
      return retMe;
    }

    public List<IUIHistogramRegion> ToList()
    {
      // Null signals a disposed series; an empty series gets a new empty list, and ToArray follows
      // the same rules.
      if (!IsValid) return null;
      if (Count == 0) return new List<IUIHistogramRegion>();
      _AccessContext.AssociateThread();
      var retVal = _Regions.ToList();
      _AccessContext.DissociateThread();
      return retVal;
    }

    public IUIHistogramRegion[] ToArray()
    {
      if (!IsValid) return null;
      if (Count == 0) return Array.Empty<IUIHistogramRegion>();
      _AccessContext.AssociateThread();
      var retVal = _Regions.ToArray(); 
      _AccessContext.DissociateThread();
      return retVal;
    }

    private void OnRegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      if (IsValid)
      {
        // The original change details are discarded, so subscribers should reload every region on
        // each notification.
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }
    }

    public bool IsValid => _Regions != null;
    public Guid Id { get; }
    public int Count => (_Regions?.Count ?? 0);

  }

}
