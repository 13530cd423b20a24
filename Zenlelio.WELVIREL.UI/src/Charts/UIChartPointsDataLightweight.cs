/*
 * Implements IUIChartPointsData without change notification, copying its points and valid indexes
 * into new lists and reporting IsValid as true. On first read, UIChartFilters.MinMax computes
 * Minimum and Maximum, and both are then cached. CatmullRomSplineInterpolation returns this type
 * when its input is this type, so the result keeps the lighter kind.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
	internal sealed class UIChartPointsDataLightweight : IUIChartPointsData
	{
		#region Constructors

		public UIChartPointsDataLightweight( Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline )
			: this( null, null, false, id, type )
		{
		}

		public UIChartPointsDataLightweight( IEnumerable<UIChartPoint> rawData, Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline )
			: this( rawData, null, false, id, type )
		{
		}

		public UIChartPointsDataLightweight( IEnumerable<UIChartPoint> rawData, IEnumerable<int> validIndexes, bool expectedValidIndexes = false, Guid? id = null, EUIChartPointsType type = EUIChartPointsType.Polyline )
		{
			// A missing id becomes Guid.Empty, not a new Guid.
			Id = id ?? Guid.Empty;
			Type = type;
			RawData = rawData != null ? new List<UIChartPoint>( rawData ) : new List<UIChartPoint>();
			ValidIndexes = validIndexes != null ? new List<int>( validIndexes ) : new List<int>();
			ExpectValidIndexes = expectedValidIndexes;
		}

		#endregion

		#region IUIChartPointsData implementation

		public bool IsValid { get; } = true;

		public void UpdateMinimumMaximum( bool force = false )
		{
			// Once both bounds exist, edits to RawData do not refresh them; only force set to true
			// recomputes them.
			if ( force || _Minimum == null || _Maximum == null )
			{
				UIChartFilters.MinMax( this, out Vector2 min, out Vector2 max );
				_Minimum = new UIChartPoint( min );
				_Maximum = new UIChartPoint( max );
			}
		}

		#endregion

		#region IUIChartPointsDataReadOnly implementation

		public Guid Id { get; }

		public EUIChartPointsType Type { get; }

		public IList<UIChartPoint> RawData { get; }

		public IList<int> ValidIndexes { get; }

		public bool ExpectValidIndexes { get; set; }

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
		/// Example: Minimum (1, 2) and Maximum (4, 7) give a rect at (1, 2) with width 3 and height
		/// 5.
		/// </summary>
		public UIChartRect BoundingBox => new UIChartRect( Minimum.X, Minimum.Y, Maximum.X - Minimum.X, Maximum.Y - Minimum.Y );

		/// <summary>
		/// RawData and ValidIndexes are always the List instances built in the constructor, so
		/// these casts never yield null.
		/// </summary>
		IReadOnlyList<UIChartPoint> IUIChartPointsDataReadOnly.RawData => RawData as List<UIChartPoint>;

		IReadOnlyList<int> IUIChartPointsDataReadOnly.ValidIndexes => ValidIndexes as List<int>;

		bool IUIChartPointsDataReadOnly.ExpectValidIndexes => ExpectValidIndexes;

		#endregion

		#region Private members

		private UIChartPoint _Minimum;
		private UIChartPoint _Maximum;

		#endregion
	}
}
