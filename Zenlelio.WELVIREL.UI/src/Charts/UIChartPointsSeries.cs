/*
 * Keeps an editable list of chart points in a UIConcurrentObservableCollection and turns each of
 * its changes into a Reset event on this series. Edits go straight to that collection, and
 * ReplaceRange groups multi-point writes between LockUpdate and UnlockUpdate. Reads that copy the
 * points, such as ToList, ToArray and GetAsPointsData, run between AssociateThread and
 * DissociateThread on the collection's blocking access context. Once Dispose has set IsValid to
 * false, the editing methods do nothing and the reads return null, empty or disposed results.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public sealed class UIChartPointsSeries : IUIChartSeries
    {
        #region Private data members

        private UIConcurrentObservableCollection<UIChartPoint> _Points;
        private IUIBlockingAccessContext _AccessContext;

        #endregion
        #region Constructors

        public UIChartPointsSeries()
          : this(null)
        {
        }

        public UIChartPointsSeries(IEnumerable<UIChartPoint> points, EUIChartPointsType type = EUIChartPointsType.Polyline, Guid? id = null)
        {
            // Unlike UIChartPointsData, a missing id here gets a fresh Guid, so each series is
            // distinct by default.
            Id=id ?? Guid.NewGuid();
            Type=type;
            _Points=points != null ? new UIConcurrentObservableCollection<UIChartPoint>(points) : new UIConcurrentObservableCollection<UIChartPoint>();
            _Points.AreResetActionsAllowed=true;
            _Points.ForceResetAction=true;
            // The access context is obtained once and reused for every copying read below.
            _AccessContext=_Points.GetBlockingAccessContext();

            _Points.CollectionChanged+=OnPointsCollectionChanged;
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            if (IsValid)
            {
                // Clearing while still subscribed sends listeners a final Reset before the handler
                // is removed and the collection disposed.
                _AccessContext.AssociateThread();
                _Points.Clear();
                _Points.CollectionChanged-=OnPointsCollectionChanged;
                _Points.Dispose();
                _Points=null;
                _AccessContext=null;
            }
        }

        #endregion
        #region Public methods

        public void Add(params UIChartPoint[] points)
        {
            AddRange(points);
        }

        public void AddRange(IEnumerable<UIChartPoint> points)
        {
            if (IsValid)
            {
                _Points.AddRange(points);
            }
        }

        public void Insert(int index, params UIChartPoint[] points)
        {
            InsertRange(index, points);
        }

        public void InsertRange(int index, IEnumerable<UIChartPoint> points)
        {
            if (IsValid)
            {
                _Points.InsertRange(index, points);
            }
        }

        public void Replace(int index, params UIChartPoint[] points)
        {
            ReplaceRange(index, points);
        }

        public void ReplaceRange(int index, params UIChartPoint[] points)
        {
            if (IsValid)
            {
                // A null array throws ArgumentNullException, and an empty one returns with no
                // change.
                IList<UIChartPoint> list=points as IList<UIChartPoint> ?? points?.ToList();

                if (list == null)
                    throw new ArgumentNullException("points is null.");

                int count=list.Count;

                if (count == 0)
                    return;
                // Several writes are wrapped in LockUpdate, while a single write skips the lock.
                // Writes go to consecutive slots, so index 2 with three points overwrites slots 2,
                // 3 and 4.
                if (count > 1)
                    LockUpdate();

                try
                {
                    for (int i = 0; i < count; ++i)
                    {
                        _Points[index++]=list[i];
                    }
                }
                finally
                {
                    // The finally block unlocks even when an index is out of range and a write
                    // throws partway through.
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
                _Points.RemoveRange(index, count);
            }
        }

        public void LockUpdate()
        {
            if (IsValid)
            {
                _Points.LockUpdate();
            }
        }

        public void UnlockUpdate()
        {
            if (IsValid)
            {
                _Points.UnlockUpdate();
            }
        }

        public void Clear()
        {
            if (IsValid)
            {
                _Points.Clear();
            }
        }

        /// <summary>
        /// An empty series yields a new empty data object with the same Id and Type, and a filled
        /// one yields a copy of the points taken under the access context. A disposed series yields
        /// a data object that is already disposed, so its IsValid is false.
        /// </summary>
        public UIChartPointsData GetAsPointsData()
        {
            if (IsValid)
            {
                if (Count == 0)
                    return new UIChartPointsData(Id, Type);
                else
                {
                    _AccessContext.AssociateThread();
                    var ret = new UIChartPointsData(_Points.ToList(), Id, Type);
                    _AccessContext.DissociateThread();

                    return ret;
                }
            }
            else
            {
                var ret = new UIChartPointsData(Id, Type);

                ret.Dispose();

                return ret;
            }
        }

        /// <summary>
        /// Returns null when disposed and a new empty list when there are no points, both without
        /// touching the access context.
        /// </summary>
        public List<UIChartPoint> ToList()
        {
            if (!IsValid)
                return null;
            else if (Count == 0)
                return new List<UIChartPoint>();

            _AccessContext.AssociateThread();
            var ret = _Points.ToList();
            _AccessContext.DissociateThread();

            return ret;
        }

        public UIChartPoint[] ToArray()
        {
            if (!IsValid)
                return null;
            else if (Count == 0)
                return Array.Empty<UIChartPoint>();

            _AccessContext.AssociateThread();
            var ret = _Points.ToArray();

            _AccessContext.DissociateThread();

            return ret;
        }

        #endregion
        #region Private methods

        private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (IsValid)
            {
                // Fresh Reset arguments are built for each event; the arguments from the
                // collection are not passed on.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        #endregion
        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
        #region IUIChartSeries Members

        public bool IsValid => _Points != null;
        public Guid Id { get; }
        public EUIChartPointsType Type { get; }
        public int Count => _Points?.Count ?? 0;

        #endregion
    }
}
