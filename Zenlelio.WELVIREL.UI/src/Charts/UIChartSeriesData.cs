/*
 * Holds the list of series shown in a chart and raises one Reset event whenever the list or any
 * series in it changes. The list lives in a UIConcurrentObservableCollection.
 * OnSeriesCollectionChanged re-subscribes to every current series after each list change, and
 * OnSeriesItemsCollectionChanged forwards the change of a single series. Both paths end in
 * OnChanged, which sets ChangedSeriesId while listeners run when one series was the source. Reads
 * of the list are bracketed by AssociateThread and DissociateThread on the collection's access
 * context.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Numerics;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public sealed class UIChartSeriesData : INotifyCollectionChanged
    {
        #region Private static data members

        private static readonly NotifyCollectionChangedEventArgs _ResetEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        #endregion
        #region Private data members

        private UIConcurrentObservableCollection<IUIChartSeries> _Series;
        private IUIBlockingAccessContext _AccessContext;

        #endregion
        #region Constructors

        public UIChartSeriesData()
          : this(null)
        {
        }

        public UIChartSeriesData(IEnumerable<IUIChartSeries> series)
        {
            _Series=series != null ? new UIConcurrentObservableCollection<IUIChartSeries>(series) : new UIConcurrentObservableCollection<IUIChartSeries>();
            _Series.AreResetActionsAllowed=true;
            _Series.ForceResetAction=true;
            _AccessContext=_Series.GetBlockingAccessContext();

            _Series.CollectionChanged+=OnSeriesCollectionChanged;

            // The series passed in were added before the handler was attached, so it is run once
            // by hand to subscribe to each of them and notify.
            if (_Series.Count > 0)
                OnSeriesCollectionChanged(_Series, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
        #region IDisposable Member

        public void Dispose()
        {
            if (IsValid)
            {
                // Clearing while still subscribed lets the handler run once more and detach from
                // the removed series before the collection is disposed.
                _AccessContext.AssociateThread();
                _Series.Clear();
                _Series.CollectionChanged-=OnSeriesCollectionChanged;
                _Series.Dispose();
                _Series=null;
                _AccessContext=null;
            }
        }

        #endregion
        #region Public methods

        public void Add(params IUIChartSeries[] series)
        {
            AddRange(series);
        }

        public void AddRange(IEnumerable<IUIChartSeries> series)
        {
            if (IsValid)
            {
                _Series.AddRange(series);
            }
        }

        public void Insert(int index, params IUIChartSeries[] series)
        {
            InsertRange(index, series);
        }

        public void InsertRange(int index, IEnumerable<IUIChartSeries> series)
        {
            if (IsValid)
            {
                _Series.InsertRange(index, series);
            }
        }

        public void Replace(int index, params IUIChartSeries[] series)
        {
            ReplaceRange(index, series);
        }

        /// <summary>
        /// Uses the same batching as the point series: writes fill consecutive slots from index,
        /// are grouped by LockUpdate when there is more than one, and are unlocked in finally. A
        /// null array throws, and an empty one does nothing.
        /// </summary>
        public void ReplaceRange(int index, params IUIChartSeries[] series)
        {
            if (IsValid)
            {
                IList<IUIChartSeries> list=series as IList<IUIChartSeries> ?? series?.ToList();

                if (list == null)
                    throw new ArgumentNullException("series is null.");

                int count=list.Count;

                if (count == 0)
                    return;
                if (count > 1)
                    LockUpdate();

                try
                {
                    for (int i = 0; i < count; ++i)
                    {
                        _Series[index++]=list[i];
                    }
                }
                finally
                {
                    if (count > 1)
                        UnlockUpdate();
                }
            }
        }

        public void Remove(int index)
        {
            RemoveRange(index, 1);
        }

        public void RemoveRange(int index, int count)
        {
            if (IsValid)
            {
                _Series.RemoveRange(index, count);
            }
        }

        public void LockUpdate()
        {
            if (IsValid)
            {
                _Series.LockUpdate();
            }
        }

        public void UnlockUpdate()
        {
            if (IsValid)
            {
                _Series.UnlockUpdate();
            }
        }

        public void Clear()
        {
            if (IsValid)
            {
                _Series.Clear();
            }
        }

        /// <summary>
        /// Returns an empty list rather than null when disposed, unlike the point series' ToList.
        /// </summary>
        public List<IUIChartSeries> ToList()
        {
            if (!IsValid)
                return new List<IUIChartSeries>();

            _AccessContext.AssociateThread();
            var ret = _Series.ToList();
            _AccessContext.DissociateThread();

            return ret;
        }

        public IUIChartSeries[] ToArray()
        {
            if (!IsValid)
                return Array.Empty<IUIChartSeries>();

            _AccessContext.AssociateThread();
            var ret = _Series.ToArray();

            _AccessContext.DissociateThread();

            return ret;
        }

        public Guid GetId(int index)
        {
            if (!IsValid)
                return Guid.Empty;

            Guid ret;
            _AccessContext.AssociateThread();
            // The try/finally releases the context even when index is out of range and the lookup
            // throws.
            try
            {
                ret = _Series[index].Id;
            }
            finally
            {
                _AccessContext.DissociateThread();
            }

            return ret;
        }

        public List<UIChartPoint> GetPoints(int index)
        {
            if (!IsValid)
                return new List<UIChartPoint>();

            List<UIChartPoint> ret;
            _AccessContext.AssociateThread();
            try
            {
                // The data object built by GetAsPointsData selects no indexes, so this yields all
                // of the series' points in order.
                ret = _Series[index].GetAsPointsData().ToList();
            }
            finally
            {
                _AccessContext.DissociateThread();
            }

            return ret;
        }

        /// <summary>
        /// With one or more ids, returns snapshots only of valid series whose Id is listed; with
        /// null or no ids, returns snapshots of every valid series. For ids [A], a list holding
        /// series A, series B and a disposed series with Id A gives one snapshot.
        /// </summary>
        internal List<IUIChartPointsData> GetAsPointsDataList(params Guid[] ids)
        {
            List<IUIChartPointsData> ret;

            if (IsValid)
            {
                _AccessContext.AssociateThread();

                if (ids?.Length > 0)
                {
                    IList<Guid> idsList=ids;

                    ret=_Series.ToList().Where(series => series.IsValid && idsList.Contains(series.Id)).Select(series => series.GetAsPointsData()).ToList<IUIChartPointsData>();
                }
                else
                {
                    ret=_Series.ToList().Where(series => series.IsValid).Select(series => series.GetAsPointsData()).ToList<IUIChartPointsData>();
                }

                _AccessContext.DissociateThread();
            }
            else
            {
                ret=new List<IUIChartPointsData>();
            }

            return ret;
        }

        #endregion
        #region Private methods

        private void OnChanged(object sender)
        {
            if (CollectionChanged != null)
            {
                if (sender is IUIChartSeries series)
                {
                    // ChangedSeriesId is set only while listeners run, so a handler can read which
                    // series changed; it is null again afterwards and stays null when the list
                    // itself changed.
                    this.ChangedSeriesId=series.Id;

                    CollectionChanged.Invoke(this, _ResetEventArgs);

                    this.ChangedSeriesId=null;
                }
                else
                {
                    CollectionChanged.Invoke(this, _ResetEventArgs);
                }
            }
        }

        #endregion
        #region Event Handlers

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (IsValid)
            {
                _AccessContext.AssociateThread();

                // Collects the series that may need unhooking: removed items from the event, plus,
                // on a Reset, the collection's weakly held last-reset items that are still alive.
                var oldList=args.OldItems?.OfType<INotifyCollectionChanged>() ?? Array.Empty<INotifyCollectionChanged>();
                var oldSet=new HashSet<INotifyCollectionChanged>(oldList);

                if (args.Action == NotifyCollectionChangedAction.Reset && _Series.LastResetItems != null)
                {
                    foreach (var weakReference in _Series.LastResetItems)
                    {
                        if (weakReference.TryGetTarget(out object o) && o is INotifyCollectionChanged notify)
                            oldSet.Add(notify);
                    }
                }

                // The current series join the set too, so the next loop removes their existing
                // handler before it is attached again, and repeated runs don't stack handlers on
                // the same series.
                var list=_Series.ToList();
                foreach (var item in list)
                {
                    oldSet.Add(item);
                }

                foreach(var item in oldSet)
                {
                    item.CollectionChanged-=OnSeriesItemsCollectionChanged;
                }

                foreach(var item in list)
                {
                    item.CollectionChanged+=OnSeriesItemsCollectionChanged;
                }

                // The context is released before listeners are told, so their handlers run outside
                // it.
                _AccessContext.DissociateThread();

                OnChanged(this);
            }
        }

        private void OnSeriesItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            OnChanged(sender);
        }

        #endregion
        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
        #region Public properties

        public bool IsValid => _Series != null;
        public int Count => _Series?.Count ?? 0;

        #endregion
        #region Internal properties

        /// <summary>
        /// Set only inside OnChanged.
        /// </summary>
        internal Guid? ChangedSeriesId { get; private set; }

        #endregion
    }
}
