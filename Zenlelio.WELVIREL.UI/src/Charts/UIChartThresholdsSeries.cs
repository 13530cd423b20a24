/*
 * Keeps an ordered set of chart thresholds in a concurrent observable collection and renders them
 * as vertical marker lines. Edits go straight to the collection and are ignored once Dispose has
 * nulled it. Every change the collection reports is raised again to listeners as a single Reset,
 * with this series as sender. Reads take a snapshot between AssociateThread and DissociateThread
 * on the collection's blocking access context, and GetAsPointsData turns each threshold value into
 * a pair of points at y 0 and y 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Charts
{
  public sealed class UIChartThresholdsSeries : IUIChartSeries
  {
    /// <summary>
    /// Each threshold yields two consecutive points, so output points at even positions get this y
    /// and those at odd positions get ODD_INDEX_Y.
    /// </summary>
    public const float EVEN_INDEX_Y = 0.0f;
    public const float ODD_INDEX_Y = 1.0f;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Null only after Dispose; IsValid and Count both key off this field, so a disposed series
    /// reports Count 0.
    /// </summary>
    private UIConcurrentObservableCollection<IUIChartThreshold> _Thresholds = null;
    private IUIBlockingAccessContext _AccessContext = null;

    public UIChartThresholdsSeries(Guid? id = null) : this(null, id)
    {
    }

    public UIChartThresholdsSeries(IEnumerable<IUIChartThreshold> thresholds, Guid? id = null)
    {
      Id = id ?? Guid.NewGuid();
      _Thresholds = thresholds != null ? new UIConcurrentObservableCollection<IUIChartThreshold>(thresholds) : new UIConcurrentObservableCollection<IUIChartThreshold>();
      _Thresholds.AreResetActionsAllowed = true;
      _Thresholds.ForceResetAction = true;
      // The context is fetched once here and reused by every read; Dispose drops it together with
      // the collection.
      _AccessContext = _Thresholds.GetBlockingAccessContext();
      _Thresholds.CollectionChanged += OnThresholdsCollectionChanged;
    }

    public void Dispose()
    {
      if (IsValid)
      {
        // The handler is detached only after Clear, so any change event the clear raises still
        // reaches listeners as a Reset.
        _AccessContext.AssociateThread();
        _Thresholds.Clear();
        _Thresholds.CollectionChanged -= OnThresholdsCollectionChanged;
        _Thresholds.Dispose();
        _Thresholds = null;
        _AccessContext = null;
      }
    }

    public void Add(params IUIChartThreshold[] thresholds) => AddRange(thresholds);

    public void AddRange(IEnumerable<IUIChartThreshold> thresholds)
    {
      if (IsValid)
      {
        _Thresholds.AddRange(thresholds);
      }
    }

    public void Insert(int index, params IUIChartThreshold[] thresholds) => InsertRange(index, thresholds);

    public void InsertRange(int index, IEnumerable<IUIChartThreshold> thresholds)
    {
      if (IsValid)
      {
        _Thresholds.InsertRange(index, thresholds);
      }
    }

    public void Replace(int index, params IUIChartThreshold[] thresholds) => ReplaceRange(index, thresholds);

    public void ReplaceRange(int index, params IUIChartThreshold[] thresholds)
    {
      if (IsValid)
      {
        // The null check sits inside the IsValid branch, so a disposed series ignores a null
        // argument instead of throwing.
        var list = thresholds?.ToList() ?? throw new ArgumentNullException("thresholds is null.");
        var count = list.Count;
        if (count == 0) return;
        // Several writes are batched by locking updates, while a single write goes through
        // unlocked. Example: index 2 with three thresholds overwrites slots 2, 3 and 4.
        if (count > 1) LockUpdate();
        try
        {
          for (var i = 0; i < count; i++) _Thresholds[index++] = list[i];
        }
        finally
        {
          // Unlocking in finally keeps the collection from staying locked when one of the indexed
          // writes throws.
          if (count > 1) UnlockUpdate();
        }
      }
    }

    public void Remove(int index) => RemoveRange(index, 1);

    public void RemoveRange(int index, int count)
    {
      if (IsValid)
      {
        _Thresholds.RemoveRange(index, count);
      }
    }

    public void LockUpdate()
    {
      if (IsValid)
      {
        _Thresholds.LockUpdate();
      }
    }

    public void UnlockUpdate()
    {
      if (IsValid)
      {
        _Thresholds.UnlockUpdate();
      }
    }

    public void Clear()
    {
      if (IsValid)
      {
        _Thresholds.Clear();
      }
    }

    public UIChartPointsData GetAsPointsData()
    {
      UIChartPointsData retMe;
      if (IsValid)
      {
        // An empty series returns a fresh empty polyline without touching the access context.
        if (Count == 0) return new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        _AccessContext.AssociateThread();
        // Example: thresholds at 5 and 8 give the points (5,0), (5,1), (8,0), (8,1), in collection
        // order.
        retMe = new UIChartPointsData(_Thresholds.ToList().Select(threshold => new UIChartPoint[] { new UIChartPoint(threshold.Value, EVEN_INDEX_Y), new UIChartPoint(threshold.Value, ODD_INDEX_Y) }).SelectMany(pt => pt), Id, Enumerations.EUIChartPointsType.Polyline);
        _AccessContext.DissociateThread();
      }
      else
      {
        // A disposed series still returns an object, but one that is already disposed, so callers
        // never receive null.
        retMe = new UIChartPointsData(Id, Enumerations.EUIChartPointsType.Polyline);
        retMe.Dispose();
      }
      return retMe;
    }

    public List<IUIChartThreshold> ToList()
    {
      // ToList and ToArray both return null for a disposed series and a new empty result when it
      // holds nothing.
      if (!IsValid) return null;
      if (Count == 0) return new List<IUIChartThreshold>();
      _AccessContext.AssociateThread();
      var retVal = _Thresholds.ToList();
      _AccessContext.DissociateThread();
      return retVal;
    }

    public IUIChartThreshold[] ToArray()
    {
      if (!IsValid) return null;
      if (Count == 0) return Array.Empty<IUIChartThreshold>();
      _AccessContext.AssociateThread();
      var retVal = _Thresholds.ToArray(); 
      _AccessContext.DissociateThread();
      return retVal;
    }

    private void OnThresholdsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      if (IsValid)
      {
        // The incoming arguments are dropped and replaced with a Reset, so listeners must read the
        // whole series again rather than apply item-level changes.
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }
    }

    public bool IsValid => _Thresholds != null;
    public Guid Id { get; }
    public int Count => (_Thresholds?.Count ?? 0);

  }

}
