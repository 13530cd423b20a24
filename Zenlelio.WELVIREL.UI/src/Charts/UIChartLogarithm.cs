/*
 * Converts chart points or plain values to base-10 logarithms in new lists, returning null for
 * null input. Each input is first raised to at least _MIN_LOGARITHMIC_VALUE, so zero and negatives
 * give a finite result.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
	public static class UIChartLogarithm
	{
		public static IList<UIChartPoint> ApplyLogarithmicScale( this IList<UIChartPoint> points, EUIScaleValue scaleValue )
		{
			if ( points == null )
				return null;

			var result = new List<UIChartPoint>();
			foreach ( var point in points )
			{
				// Null points are dropped, so the result can be shorter than the input.
				// EUIScaleValue.X, Y or XAndY selects which coordinates are scaled, and the rest
				// are copied unchanged.
				if ( point == null )
					continue;
				var x = scaleValue == EUIScaleValue.X || scaleValue == EUIScaleValue.XAndY ? LogarithmicScale( point.X ) : point.X;
				var y = scaleValue == EUIScaleValue.Y || scaleValue == EUIScaleValue.XAndY ? LogarithmicScale( point.Y ) : point.Y;
				var p = new UIChartPoint( x, y );
				result.Add( p );
			}

			return result;
		}

		public static IList<float> ApplyLogarithmicScale( this IList<float> values )
		{
			if ( values == null )
				return null;

			var result = new List<float>();
			foreach ( var value in values )
			{
				var r = LogarithmicScale( value );
				result.Add( r );
			}

			return result;
		}

		private static float LogarithmicScale( float value )
		{
			// Example: 1000 gives 3 and 0.01 gives -2; NaN passes through Math.Max as NaN.
			return (float)Math.Log10( Math.Max( _MIN_LOGARITHMIC_VALUE, value ) );
		}

		internal static UIChartMinMax LogarithmicScale( this UIChartMinMax value )
		{
			return new UIChartMinMax( LogarithmicScale( value.Min ), LogarithmicScale( value.Max ) );
		}

		private const float _MIN_LOGARITHMIC_VALUE = 6.1754946E-08F;
	}
}
