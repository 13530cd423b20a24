/*
 * Holds a snapshot of chart points plus an optional list of indexes that selects which points to
 * walk, and reports any change as a single Reset notification. Two private observable lists store
 * the points and the indexes. Edits made through their IList interfaces reach OnCollectionChanged,
 * which drops the cached minimum and maximum and re-raises the event. Enumeration walks either
 * every point or, when ExpectValidIndexes is set, the sorted selected indexes, and any change
 * invalidates live enumerators. Minimum, Maximum and BoundingBox are computed lazily and cached
 * until the next change, and after Dispose the lists are null and IsValid is false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Numerics;

using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public sealed class UIChartPointsData : IUIChartPointsData, IEnumerable<UIChartPoint>, System.Collections.Specialized.INotifyCollectionChanged
    {
        #region internal class

        /// <summary>
        /// List that raises a Reset event only for edits made through its explicit
        /// ICollection&lt;T&gt; and IList&lt;T&gt; members; calls on the concrete List&lt;T&gt;
        /// type, such as the public Clear or RemoveAt, change the list without raising anything.
        /// </summary>
        private class UIObservableList<T> : List<T>, IList<T>, INotifyCollectionChanged
        {
            #region Public events

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            #endregion
            #region Private static data members

            private static readonly System.Collections.Generic.EqualityComparer<T> _EqualityComparer = System.Collections.Generic.EqualityComparer<T>.Default;

            #endregion
            #region Constructors

            public UIObservableList()
              : base()
            {

            }

            public UIObservableList(IEnumerable<T> collection)
              : base(collection)
            {

            }

            #endregion
            #region Private methods

            private void OnCollectionChanged()
            {
                // Every notification reuses the outer class's shared Reset arguments, so listeners
                // learn only that something changed, not what.
                CollectionChanged?.Invoke(this, _Args);
            }

            #endregion
            #region ICollection<T> Members

            void ICollection<T>.Add(T item)
            {
                // A null item is dropped without an event rather than stored.
                if (item != null)
                {
                    base.Add(item);

                    OnCollectionChanged();
                }
            }

            void ICollection<T>.Clear()
            {
                // The count is taken before clearing so that clearing an already empty list raises
                // nothing.
                int count = Count;

                Clear();

                if (count > 0)
                {
                    OnCollectionChanged();
                }
            }

            bool ICollection<T>.Remove(T item)
            {
                bool ret = base.Remove(item);

                if (ret)
                {
                    OnCollectionChanged();
                }

                return ret;
            }

            #endregion
            #region IList<T> Members

            void IList<T>.Insert(int index, T item)
            {
                if (item != null)
                {
                    base.Insert(index, item);

                    OnCollectionChanged();
                }
            }

            void IList<T>.RemoveAt(int index)
            {
                // Calls the base List<T>.RemoveAt, so the event is raised once, here, and only
                // after a valid index; an invalid index throws before it.
                RemoveAt(index);

                OnCollectionChanged();
            }

            T IList<T>.this[int index]
            {
                get { return base[index]; }
                set
                {
                    // Assigning a value equal to the current one by the default comparer leaves
                    // the list untouched and raises no event.
                    if (!_EqualityComparer.Equals(base[index], value))
                    {
                        base[index] = value;

                        OnCollectionChanged();
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Enumerator that yields points by position and stops working once the parent changes: its
        /// handler on the parent's CollectionChanged disposes it, after which MoveNext and Current
        /// throw InvalidOperationException.
        /// </summary>
        private class UIChartSeriesEnumerator : IEnumerator<UIChartPoint>
        {
            #region Private data members

            private UIChartPointsData _Parent;
            private IEnumerator<int> _ValidIndexesEnumerator;
            private int _Index = -1;

            #endregion
            #region Constructors

            public UIChartSeriesEnumerator(UIChartPointsData parent)
            {
                _Parent = parent;

                // The selected indexes are copied and sorted up front, so later edits to
                // ValidIndexes can't disturb the walk, and duplicates end up next to each other.
                if (_Parent.ExpectValidIndexes)
                    _ValidIndexesEnumerator=_Parent
                      .ValidIndexes
                      .OrderBy(i => i)
                      .ToList()
                      .GetEnumerator();

                _Parent.CollectionChanged+=OnParentCollectionChanged;
            }

            #endregion
            #region IDisposable Members

            public void Dispose()
            {
                if (_Parent != null)
                    _Parent.CollectionChanged-=OnParentCollectionChanged;
                _Parent=null;
                _ValidIndexesEnumerator?.Dispose();
                _ValidIndexesEnumerator=null;
            }

            #endregion
            #region IEnumerator Members

            /// <summary>
            /// With selected indexes, each step takes the next sorted index greater than the
            /// current one; duplicates and negative values are skipped, and an index at or past the
            /// point count ends the walk. For example, indexes [3, 1, 3, 7] over five points sort
            /// to [1, 3, 3, 7] and yield points 1 and 3; the second 3 is skipped and 7 is out of
            /// range, so MoveNext returns false. Without selected indexes it steps from 0 to count
            /// - 1.
            /// </summary>
            public bool MoveNext()
            {
                if (_Parent == null)
                    throw new InvalidOperationException("Collection was changed while iterating it or disposed.");

                int count=_Parent.RawData.Count;

                if (_ValidIndexesEnumerator != null)
                {
                    if (_ValidIndexesEnumerator.MoveNext())
                    {
                        if (_ValidIndexesEnumerator.Current > _Index)
                        {
                            _Index=_ValidIndexesEnumerator.Current;
                        }
                        else
                        {
                            do
                            {
                                // When the indexes run out, _Index is set to count, which both
                                // ends this loop and marks the enumeration finished.
                                if (!_ValidIndexesEnumerator.MoveNext())
                                    _Index=count;
                            } while ((_ValidIndexesEnumerator.Current <= _Index) && (_Index < count));

                            if (_Index != count)
                                _Index=_ValidIndexesEnumerator.Current;
                        }
                    }
                    else
                    {
                        _Index=count;
                    }
                }
                else
                {
                    // Capping at count keeps repeated MoveNext calls after the end from growing
                    // the index.
                    _Index=Math.Min(count, _Index+1);
                }

                return (_Index < count);
            }

            #endregion
            #region IEnumerator<UIChartPoint> Members

            /// <summary>
            /// Throws rather than returning a point when the enumerator was disposed, MoveNext has
            /// not yet been called, or the index is past the point count.
            /// </summary>
            public UIChartPoint Current => (_Parent != null && _Index >= 0 && _Index < _Parent.RawData.Count) ? _Parent.RawData[_Index] : throw new InvalidOperationException("Collection was changed while iterating it or disposed.");

            #endregion
            #region IEnumerator Members

            object System.Collections.IEnumerator.Current => Current;

            public void Reset()
            {
                _Index=-1;

                _ValidIndexesEnumerator?.Reset();
            }

            #endregion
            #region Event Handlers

            /// <summary>
            /// Any change to the parent, including a switch of ExpectValidIndexes, detaches and
            /// disposes this enumerator.
            /// </summary>
            private void OnParentCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                Dispose();
            }

            #endregion
        }

        #endregion
        #region Private static data members

        private static readonly NotifyCollectionChangedEventArgs _Args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        #endregion
        #region Private data members

        private UIObservableList<UIChartPoint> _RawData;
        private UIObservableList<int> _ValidIndexes;
        private bool _ExpectValidIndexes;
        private UIChartPoint _Minimum;
        private UIChartPoint _Maximum;

        #endregion
        #region Constructors

        public UIChartPointsData(Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline)
          : this(null, null, false, id, type)
        {
        }

        public UIChartPointsData(IEnumerable<UIChartPoint> rawData, Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline)
          : this(rawData, null, false, id, type)
        {
        }

        /// <summary>
        /// Id defaults to Guid.Empty. ExpectValidIndexes is assigned before the handlers are
        /// attached; when true, the setter's change path runs with no listeners yet and only clears
        /// the already empty caches.
        /// </summary>
        public UIChartPointsData(IEnumerable<UIChartPoint> rawData, IEnumerable<int> validIndexes, bool expectedValidIndexes = true, Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline)
        {
            Id=id ?? Guid.Empty;
            Type=type;
            _RawData=rawData != null ? new UIObservableList<UIChartPoint>(rawData) : new UIObservableList<UIChartPoint>();
            _ValidIndexes=validIndexes != null ? new UIObservableList<int>(validIndexes) : new UIObservableList<int>();
            ExpectValidIndexes=expectedValidIndexes;

            _RawData.CollectionChanged+=OnCollectionChanged;
            _ValidIndexes.CollectionChanged+=OnCollectionChanged;
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Afterwards IsValid is false and RawData and ValidIndexes return null; a second call does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (IsValid)
            {
                _RawData.CollectionChanged-=OnCollectionChanged;
                _ValidIndexes.CollectionChanged-=OnCollectionChanged;

                _ValidIndexes.Clear();
                _ValidIndexes=null;

                _RawData.Clear();
                _RawData=null;
            }
        }

        #endregion
        #region IEnumerable<UIChartPoint> Members

        public IEnumerator<UIChartPoint> GetEnumerator()
        {
            return new UIChartSeriesEnumerator(this);
        }

        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Shared by both inner lists and the ExpectValidIndexes setter, which passes nulls;
        /// whatever changed, the cached extremes are dropped and listeners get one Reset event.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            _Minimum=null;
            _Maximum=null;

            CollectionChanged?.Invoke(this, _Args);
        }

        /// <summary>
        /// Both extremes are recomputed together when either is missing, so they always come from
        /// the same MinMax call, which receives this object and fills the two vectors.
        /// </summary>
        private void UpdateMinimumMaximum()
        {
            if (_Minimum == null || _Maximum == null)
            {
                Vector2 min, max;

                UIChartFilters.MinMax(this, out min, out max);

                _Minimum=new UIChartPoint(min);
                _Maximum=new UIChartPoint(max);
            }
        }

        #endregion
        #region INotifyCollectionChanged Members

        /// <summary>
        /// The event is private, so outside code subscribes only through the
        /// INotifyCollectionChanged interface, while the nested enumerator reaches it directly.
        /// </summary>
        private event NotifyCollectionChangedEventHandler CollectionChanged;

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add { this.CollectionChanged+=value; }
            remove { this.CollectionChanged-=value; }
        }

        #endregion
        #region IUIChartPointsDataReadOnly Members

        public bool IsValid => _RawData != null;
        public Guid Id { get; }
        public EUIChartPointsType Type { get; }
        /// <summary>
        /// Handing out the observable list as IList means edits made through this property use the
        /// notifying interface members and reach the listeners.
        /// </summary>
        public IList<UIChartPoint> RawData => _RawData;
        public IList<int> ValidIndexes => _ValidIndexes;

        public bool ExpectValidIndexes
        {
            get { return _ExpectValidIndexes; }
            set
            {
                if (_ExpectValidIndexes != value)
                {
                    _ExpectValidIndexes=value;

                    OnCollectionChanged(null, null);
                }
            }
        }

        public UIChartPoint Minimum
        {
            get
            {
                UpdateMinimumMaximum();

                return _Minimum;
            }
        }

        public UIChartPoint Maximum
        {
            get
            {
                UpdateMinimumMaximum();

                return _Maximum;
            }
        }

        /// <summary>
        /// Built from the cached extremes: a minimum of (1, 2) and a maximum of (4, 6) give a rect
        /// at (1, 2) with width 3 and height 4.
        /// </summary>
        public UIChartRect BoundingBox => new UIChartRect(Minimum.X, Minimum.Y, Maximum.X-Minimum.X, Maximum.Y-Minimum.Y);

        #endregion
        #region IReadOnly Members

        /// <summary>
        /// The read-only views return the same live lists, not copies.
        /// </summary>
        IReadOnlyList<UIChartPoint> IUIChartPointsDataReadOnly.RawData => _RawData;
        IReadOnlyList<int> IUIChartPointsDataReadOnly.ValidIndexes => _ValidIndexes;
        bool IUIChartPointsDataReadOnly.ExpectValidIndexes => _ExpectValidIndexes;

        #endregion
    }
}
