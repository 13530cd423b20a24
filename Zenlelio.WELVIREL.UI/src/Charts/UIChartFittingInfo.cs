/*
 * Describes an immutable affine fit that maps each axis as (v + translateBefore) * multiply +
 * translateAfter, and TransformBack undoes that mapping. The public constructor rejects NaN or
 * infinite factors and caches a hash code over all six. It then flags itself as the identity when
 * it equals NoFitting, so Transform and TransformBack return their input as is. Equality checks
 * the cached hash first and then compares each factor with DoubleFloatHelpers.Equals. Both
 * operators route to it.
 */
using System;
using System.ComponentModel;
using Debug = System.Diagnostics.Debug;

namespace Zenlelio.WELVIREL.UI.Charts
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public sealed class UIChartFittingInfo : IEquatable< UIChartFittingInfo >
	{
		#region Constructors

		public UIChartFittingInfo( double translateBeforeMultiplyX, double translateBeforeMultiplyY,
			double multiplyX, double multiplyY,
			double translateAfterMultiplyX, double translateAfterMultiplyY )
		{
			// Each factor is checked in parameter order, so the first NaN or infinite one raises
			// ArgumentOutOfRangeException before any later one is stored.
			if ( double.IsNaN( translateBeforeMultiplyX ) || double.IsInfinity( translateBeforeMultiplyX ) )
				throw new ArgumentOutOfRangeException( "translateBeforeMultiplyX is not a number." );

			TranslateBeforeMultiplyX = translateBeforeMultiplyX;

			if ( double.IsNaN( translateBeforeMultiplyY ) || double.IsInfinity( translateBeforeMultiplyY ) )
				throw new ArgumentOutOfRangeException( "translateBeforeMultiplyY is not a number." );

			TranslateBeforeMultiplyY = translateBeforeMultiplyY;

			if ( double.IsNaN( multiplyX ) || double.IsInfinity( multiplyX ) )
				throw new ArgumentOutOfRangeException( "multiplyX is not a number." );

			MultiplyX = multiplyX;

			if ( double.IsNaN( multiplyY ) || double.IsInfinity( multiplyY ) )
				throw new ArgumentOutOfRangeException( "multiplyY is not a number." );

			MultiplyY = multiplyY;

			if ( double.IsNaN( translateAfterMultiplyX ) || double.IsInfinity( translateAfterMultiplyX ) )
				throw new ArgumentOutOfRangeException( "translateAfterMultiplyX is not a number." );

			TranslateAfterMultiplyX = translateAfterMultiplyX;

			if ( double.IsNaN( translateAfterMultiplyY ) || double.IsInfinity( translateAfterMultiplyY ) )
				throw new ArgumentOutOfRangeException( "translateAfterMultiplyY is not a number." );

			TranslateAfterMultiplyY = translateAfterMultiplyY;

			// The hash must be set before the Equals call below, because Equals compares hash
			// codes before any factor.
			_HashCode
				= ClassHelpers.GetHashCode
				(
					TranslateBeforeMultiplyX,
					TranslateBeforeMultiplyY,
					MultiplyX,
					MultiplyY,
					TranslateAfterMultiplyX,
					TranslateAfterMultiplyY
				);

			// A public fit built as (0, 0, 1, 1, 0, 0) equals NoFitting and so also skips the
			// arithmetic in Transform and TransformBack.
			_IsNoFitting = Equals( NoFitting );
		}

		private UIChartFittingInfo( )
		{
			TranslateBeforeMultiplyX = TranslateBeforeMultiplyY = 0;
			MultiplyX = MultiplyY = 1;
			TranslateAfterMultiplyX = TranslateAfterMultiplyY = 0;

			_HashCode
				= ClassHelpers.GetHashCode
				(
					TranslateBeforeMultiplyX,
					TranslateBeforeMultiplyY,
					MultiplyX,
					MultiplyY,
					TranslateAfterMultiplyX,
					TranslateAfterMultiplyY
				);

			// The identity instance sets its flag directly, since comparing with NoFitting here
			// would read the very field this instance is being built for.
			_IsNoFitting = true;
		}

		#endregion

		#region Public methods

		public UIChartPoint Transform( UIChartPoint pt )
		{
			if ( _IsNoFitting )
				return pt;
			// Example with translate before 1, multiply 2 and translate after 3: X 4 becomes (4 +
			// 1) * 2 + 3 = 13. A null point stays null.
			return pt != null
				? new UIChartPoint(
					( pt.X + TranslateBeforeMultiplyX ) * MultiplyX + TranslateAfterMultiplyX,
					( pt.Y + TranslateBeforeMultiplyY ) * MultiplyY + TranslateAfterMultiplyY )
				: null;
		}

		public UIChartPoint TransformBack( UIChartPoint pt )
		{
			if ( _IsNoFitting )
				return pt;
			// Undoes Transform step by step in reverse order: with the same factors, X 13 gives
			// (13 - 3) / 2 - 1 = 4.
			return pt != null
				? new UIChartPoint(
					( pt.X - TranslateAfterMultiplyX ) / MultiplyX - TranslateBeforeMultiplyX,
					( pt.Y - TranslateAfterMultiplyY ) / MultiplyY - TranslateBeforeMultiplyY )
				: null;
		}
		public static readonly UIChartFittingInfo NoFitting = new UIChartFittingInfo( );


		#endregion

		#region Public operators

		public static bool operator ==( UIChartFittingInfo a, UIChartFittingInfo b )
		{
			// Returns true when both are null. Otherwise it is true when a non-null side's Equals
			// accepts the other, so null against a non-null fit is false.
			return ( ReferenceEquals( a ?? b, null ) || ( !ReferenceEquals( a, null ) && a.Equals( b ) ) || ( !ReferenceEquals( b, null ) && b.Equals( a ) ) );
		}

		public static bool operator !=( UIChartFittingInfo a, UIChartFittingInfo b )
		{
			return !( a == b );
		}

		#endregion

		#region Public members

		public bool Equals( UIChartFittingInfo other )
		{
			// A differing cached hash returns false before any of the six DoubleFloatHelpers
			// comparisons run.
			return
				other != null && 
				_HashCode == other._HashCode && 
				DoubleFloatHelpers.Equals( TranslateBeforeMultiplyX, other.TranslateBeforeMultiplyX ) && 
				DoubleFloatHelpers.Equals( TranslateBeforeMultiplyY, other.TranslateBeforeMultiplyY ) && 
				DoubleFloatHelpers.Equals( MultiplyX, other.MultiplyX ) && 
				DoubleFloatHelpers.Equals( MultiplyY, other.MultiplyY ) && 
				DoubleFloatHelpers.Equals( TranslateAfterMultiplyX, other.TranslateAfterMultiplyX ) && 
				DoubleFloatHelpers.Equals( TranslateAfterMultiplyY, other.TranslateAfterMultiplyY );
		}

		public override bool Equals( object obj )
		{
			return obj is UIChartFittingInfo other && Equals( other );
		}

		public override int GetHashCode( )
		{
			return _HashCode;
		}

		#endregion

		#region Public properties

		public double TranslateBeforeMultiplyX { get; }

		public double TranslateBeforeMultiplyY { get; }

		public double MultiplyX { get; }

		public double MultiplyY { get; }

		public double TranslateAfterMultiplyX { get; }

		public double TranslateAfterMultiplyY { get; }

		#endregion

		#region Private properties

		private readonly bool _IsNoFitting;
		private readonly int _HashCode;

		#endregion
	}
}
