using System.Collections.Generic;
using JetBrains.Annotations;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
	/// <summary>
	/// Helper class that interpolate UIChartPoints
	/// </summary>
	public static class UIChartInterpolators
	{
		/// <summary>
		/// Computes a CatmullRomSpline interpolations using UIChartPointsData.
		/// </summary>
		/// <param name="data"> UIChartPointsData containing the data points that will be used for the computation </param>
		/// <param name="smoothness"> value between [0, 1] used for computing the interpolation. 0 = no spline at all, 1 = maxim smoothness </param>
		/// <returns> Interpolated UIChartPointsData that is using CubicBezierCurves points </returns>
		[NotNull]
		public static IUIChartPointsData CatmullRomSplineInterpolation( this IUIChartPointsData data, float smoothness = 0.5f )
		{
			// Null or empty input yields an empty result of the same concrete kind, keeping the id
			// and type where available.
			if ( data?.RawData == null || data.RawData.Count == 0 )
				return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight( data.Id, data.Type ) : new UIChartPointsData( data?.Id, data?.Type ?? EUIChartPointsType.Polyline ) as IUIChartPointsData;

			// Non-polyline data is flattened to a polyline first, because the spline is built from
			// consecutive vertices.
			var points = data.Type != EUIChartPointsType.Polyline ? UIChartHelpers.GetValidData( UIChartHelpers.ToPolylineData( data ) ) : UIChartHelpers.GetValidData( data );

			//There are no valid points.
			if ( points.Count == 0 )
				return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight( data.Id, data.Type ) : new UIChartPointsData( data.Id, data.Type ) as IUIChartPointsData;

			//Spline interpolation cannot be computed if number of points is lower than 3.
			if ( points.Count < 3 )
				return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight( points, data.Id, EUIChartPointsType.Polyline ) : new UIChartPointsData( points, data.Id ) as IUIChartPointsData;

			// Smoothness is clamped to [0, 1]; zero returns the input unchanged, not a copy.
			if ( smoothness < 0 )
				smoothness = 0;

			if ( smoothness > 1 )
				smoothness = 1;

			if ( DoubleFloatHelpers.Compare( smoothness, 0 ) == 0 )
				return data;

			// Halved twice, so full smoothness 1 gives a control-point factor of 0.25 and 0.5
			// gives 0.125.
			smoothness *= 0.5f;
			var max = smoothness * 0.5f;
			var last = points.Count - 1;
			var resultPoints = new List<UIChartPoint> { points[0] };
			var end = points.Count + 1;
			
			// Each pass emits one Bezier segment from p1 to p2: two control points then the end
			// point, so n points yield 1 + 3(n - 1) results, e.g. 4 points give 10.
			for ( var i = 3; i <= end; ++i )
			{
				// Before the first point there is no neighbour, so a phantom point is mirrored
				// back along the first segment, scaled by the halved smoothness.
				var p0 = i == 3 ? points[0].Vector - ( points[1].Vector - points[0].Vector ) * smoothness : points[i - 4].Vector;
				var p1 = points[i - 3].Vector;
				var p2 = points[i - 2].Vector;
				// Likewise, a phantom point past the end extends the last segment.
				var p3 = i == end ? points[last].Vector + ( points[last].Vector - points[last - 1].Vector ) * smoothness : points[i - 1].Vector;

				// Control points move along the tangent through the neighbours: p1 toward p2 by
				// the p0-to-p2 direction, p2 back by the p1-to-p3 direction.
				var pad0 = max * ( p2 - p0 );
				var pad1 = -max * ( p3 - p1 );

				resultPoints.Add( new UIChartPoint( p1 + pad0 ) );
				resultPoints.Add( new UIChartPoint( p2 + pad1 ) );
				resultPoints.Add( points[i - 2] );
			}			
			return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight( resultPoints, data.Id, EUIChartPointsType.CubicBezierCurve ) : new UIChartPointsData( resultPoints, data.Id, EUIChartPointsType.CubicBezierCurve ) as IUIChartPointsData;
		}
	}
}
