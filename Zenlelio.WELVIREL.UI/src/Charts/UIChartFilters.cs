using Zenlelio.WELVIREL.UI.Charts.Enumerations;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;



namespace Zenlelio.WELVIREL.UI.Charts
{
public static class UIChartFilters
{

	private const int _DEFAULT_WIDTH = 960;
	private const int _DEFAULT_HEIGHT = 540;
	private const float _SCALE_EPSILON = 6.1754946e-08f;


	/// <summary>
	/// This function finds the <c>min</c> and <c>max</c> values in the provided <c>data</c> using hardware acceleration.
	/// </summary>
	/// <param name="data">The enumerable data to process.</param>
	/// <param name="min">The resulting minimum of the <c>data</c> array.</param>
	/// <param name="max">The resulting maximum of the <c>data</c> array.</param>
	internal static void MinMax(IReadOnlyList<float> data, out float min, out float max)
	{
		// These seeds make empty input return min = float.MaxValue and max = float.MinValue,
		// unlike the point overloads, which return zero.
		Vector4 minVec = new Vector4(float.MaxValue);
		Vector4 maxVec = new Vector4(float.MinValue);

		if (data == null)
		{
			min = float.MaxValue;
			max = float.MinValue;
			return;
		}

		int i;
		// Reads four values per step into one Vector4. The loop below handles the Count % 4
		// leftovers one by one.
		for (i = 0; i <= data.Count - 4; i += 4)
		{
			Vector4 tmpVec = new Vector4(
				data[i], data[i + 1], data[i + 2], data[i + 3]
			);

			minVec = Vector4.Min(tmpVec, minVec);
			maxVec = Vector4.Max(tmpVec, maxVec);
		}

		min = Math.Min(float.MaxValue, Math.Min(minVec.W, Math.Min(minVec.X, Math.Min(minVec.Y, minVec.Z))));
		max = Math.Max(float.MinValue, Math.Max(maxVec.W, Math.Max(maxVec.X, Math.Max(maxVec.Y, maxVec.Z))));

		for (; i < data.Count; i++)
		{
			min = Math.Min(min, data[i]);
			max = Math.Max(max, data[i]);
		}
	}



	/// <summary>
	/// Calculates curvature in the point <c>pt</c>, given two points <c>ln1</c> and <c>ln2</c> that define a line.
	/// </summary>
	/// <param name="ln1">The start point of the line.</param>
	/// <param name="ln2">The end point of the line.</param>
	/// <param name="pt">A point in the plane.</param>
	/// <returns>The curvature of the point <c>pt</c> relative to the line defined by the points <c>ln1</c> and <c>ln2</c>.</returns>
	internal static float Curvature(Vector2 ln1, Vector2 ln2, Vector2 pt)
	{
		Vector2 lnDiff = ln2 - ln1;
		Vector2 lnDiffSqr = lnDiff * lnDiff;

		Vector2 dt = pt - ln1;

		// Returns |cross(lnDiff, dt)| / |lnDiff|², which is the perpendicular distance of pt from
		// the line divided by the line length. For example, ln1 (0,0), ln2 (2,0) and pt (1,1) give
		// 2 / 4 = 0.5. If ln1 equals ln2 the divisor is 0, so the result is NaN (pt also equal) or
		// infinity.
		return Math.Abs(((lnDiff.X * dt.Y) - (lnDiff.Y * dt.X)) / (lnDiffSqr.X + lnDiffSqr.Y));
	}



	/// <summary>
	/// This function removes all data points that would be drawn to the same pixel before passing it to the underlying line constructor.<br />
	/// Removing points that are going to be drawn to the same pixel removes a lot of overhead and makes the chart run a lot more efficiently.
	/// <strong>Use this function before using the Curvature function.</strong><br />
	/// The data will be rasterized in the range <c>[ rasterWidth x rasterHeight ]</c>
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="rasterWidth">The width that will be checked against to omit duplicate points. If set to 0 or less a default will be used instead.</param>
	/// <param name="rasterHeight">The height that will be checked against to omit duplicate points. If set to 0 or less a default will be used instead.</param>
	/// <returns>The supplied <c>data</c>, if you do not want to modify it use <c>ToList()</c> first.</returns>
	public static IUIChartPointsData RasterXYFilter(IUIChartPointsData data, int rasterWidth, int rasterHeight, int offset = 0)
	{
		// Null or empty input returns a new empty object of the same kind (lightweight or not)
		// instead of the argument.
		if (data == null || data.RawData == null || data.RawData.Count == 0)
			return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight(data?.Id, data.Type) : new UIChartPointsData(data?.Id, data?.Type ?? EUIChartPointsType.Polyline);

		// Non-polyline data is converted to polyline, filtered, and mapped back onto the original
		// object's indexes.
		if (data.Type != EUIChartPointsType.Polyline)
			return RasterXYFilter(UIChartHelpers.ToPolylineData(data), rasterWidth, rasterHeight, offset).FromPolylineValidIndexes(data);

		// Passes the current selection only when ExpectValidIndexes is set. Otherwise every point
		// is considered.
		IList<int> result = RasterXYFilter(
			data.RawData, data.ExpectValidIndexes ? data.ValidIndexes : null, rasterWidth, rasterHeight, offset
		);

		if (result != null && result.Count > 0)
		{
			data.ValidIndexes.Clear();

			for (int i = 0; i < result.Count; i++)
			{
				data.ValidIndexes.Add(result[i]);
			}

			data.ExpectValidIndexes = true;
		}
		else
		{
			// An empty result clears the selection and the flag rather than keeping a stale index
			// list.
			data.ValidIndexes.Clear();
			data.ExpectValidIndexes = false;
		}

		return data;
	}

	/// <summary>
	/// This function removes all data points that would be drawn to the same X-axis pixel before passing it to the underlying line constructor.<br />
	/// Removing points that are going to be drawn to the same pixel removes a lot of overhead and makes the chart run a lot more efficiently.
	/// <strong>Use this function before using the Curvature function.</strong><br />
	/// The data will be rasterized in the range <c>[ rasterWidth x <strong>*</strong> ]</c>
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="rasterWidth">The width that will be checked against to omit duplicate points. If set to 0 or less a default will be used instead.</param>
	/// <param name="takeLargestY">When true the function will pick the point with the largest Y value when duplicate points are omitted, when false the function will pick the point with the smallest Y value instead.</param>
	/// <returns>The supplied <c>data</c>, if you do not want to modify it use <c>ToList()</c> first.</returns>
	public static IUIChartPointsData RasterXFilter(IUIChartPointsData data, int rasterWidth, bool takeLargestY = true, int offset = 0)
	{
		if (data == null || data.RawData == null || data.RawData.Count == 0)
			return data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight(data?.Id, data.Type) : new UIChartPointsData(data?.Id, data?.Type ?? EUIChartPointsType.Polyline);

		if (data.Type != EUIChartPointsType.Polyline)
			return RasterXFilter(UIChartHelpers.ToPolylineData(data), rasterWidth, takeLargestY, offset).FromPolylineValidIndexes(data);

		IList<int> result = RasterXFilter(
			data.RawData, data.ExpectValidIndexes ? data.ValidIndexes : null, rasterWidth, takeLargestY, offset
		);

		if (result != null && result.Count > 0)
		{
			data.ValidIndexes.Clear();

			for (int i = 0; i < result.Count; i++)
			{
				data.ValidIndexes.Add(result[i]);
			}

			data.ExpectValidIndexes = true;
		}
		else
		{
			data.ValidIndexes.Clear();
			data.ExpectValidIndexes = false;
		}

		return data;
	}



	/// <summary>
	/// This function removes all points that have a curvature, relative to its surrounding points, under a certain <c>curvatureTolerance</c>.
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="curvatureTolerance">The maximum acceptable deviation that will cause points to be removed. It is recommended to keep this tolerance very low, a good default is <c>0.00001f</c>.</param>
	/// <returns>The supplied <c>data</c>, if you do not want to modify it use <c>ToList()</c> first.</returns>
	public static IUIChartPointsData CurvatureFilter(IUIChartPointsData data, float curvatureTolerance = 0.00001f)
	{
		// Null input gives a new empty polyline object. Empty RawData falls through and only
		// clears the selection.
		if (data == null)
			return new UIChartPointsData(null, EUIChartPointsType.Polyline);

		if (data.Type != EUIChartPointsType.Polyline)
			return CurvatureFilter(UIChartHelpers.ToPolylineData(data), curvatureTolerance).FromPolylineValidIndexes(data);

		IList<int> result = null;

		if (data.RawData?.Count > 0)
		{
			int dataCount = data.RawData.Count;

			// Stored indexes are clamped to the data range and sorted, because the loop below
			// walks them as a path in order.
			IList<int> validIndexes = data.ExpectValidIndexes ?
				data.ValidIndexes.Where((i) => i >= 0 && i < dataCount).OrderBy((i) => i).ToList() :
				null;

			if (validIndexes == null)
			{
				validIndexes = new int[dataCount];

				for (int i = 0; i < dataCount; i++)
				{
					validIndexes[i] = i;
				}
			}

			// This is the last position in validIndexes, not a count. The first and last valid
			// indexes are always kept.
			int validIndexCount = validIndexes.Count - 1;

			// With fewer than three valid points there is nothing between two ends to test, so the
			// indexes pass through unchanged.
			if (validIndexCount < 2 || dataCount < 3)
			{
				result = validIndexes;
			}
			else
			{
				result = new List<int>() { validIndexes[0] };

				// Each candidate is measured against the last kept point and the next valid point,
				// not its direct neighbours. A run of nearly straight points therefore collapses
				// to its ends.
				for (int i = 1; i < validIndexCount; i++)
				{
					// A NaN curvature fails this comparison, so that point is dropped.
					if (Curvature(
						data.RawData[result[result.Count - 1]].Vector,
						data.RawData[validIndexes[i + 1]].Vector,
						data.RawData[validIndexes[i]].Vector
					) > curvatureTolerance)
					{
						result.Add(validIndexes[i]);
					}
				}

				result.Add(validIndexes[validIndexCount]);
			}
		}

		if (result != null && result.Count > 0)
		{
			data.ValidIndexes.Clear();

			for (int i = 0; i < result.Count; i++)
			{
				data.ValidIndexes.Add(result[i]);
			}

			data.ExpectValidIndexes = true;
		}
		else
		{
			data.ValidIndexes.Clear();
			data.ExpectValidIndexes = false;
		}

		return data;
	}



	/// <summary>
	/// Finds the minimum and maximum <c>Vector2</c> positions in a <c>UIChartPointsData</c> object.
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="min">The minimum <c>Vector2</c> value in <c>data</c>.</param>
	/// <param name="max">The maximum <c>Vector2</c> value in <c>data</c>.</param>
	public static void MinMax(IUIChartPointsData data, out Vector2 min, out Vector2 max)
	{
		if (data == null)
		{
			min = Vector2.Zero;
			max = Vector2.Zero;
			return;
		}

		MinMax(data.GetValidData(false), data.Type, out min, out max);
	}

	/// <summary>
	/// Finds the minimum and maximum <c>Vector2</c> positions in an <c>IEnumerable</c> of <c>UIChartPoint</c> objects.
	/// </summary>
	/// <param name="pts">The data that will be processed.</param>
	/// <param name="type">The <c>EUIChartPointsType</c> of the <c>pts</c> enumerable.</param>
	/// <param name="min">The minimum <c>Vector2</c> value in <c>data</c>.</param>
	/// <param name="max">The maximum <c>Vector2</c> value in <c>data</c>.</param>
	public static void MinMax(IEnumerable<UIChartPoint> pts, EUIChartPointsType type, out Vector2 min, out Vector2 max)
	{
		IList<UIChartPoint> pointsList = pts as IList<UIChartPoint> ?? pts?.ToList();

		// Empty or null input yields zero bounds, not the MaxValue/MinValue seeds.
		if (pointsList == null || pointsList.Count <= 0)
		{
			min = Vector2.Zero;
			max = Vector2.Zero;
			return;
		}

		// For Bezier types only every second (quadratic) or third (cubic) point is read, starting
		// at index 0. The others do not affect the bounds.
		int stride = type == EUIChartPointsType.QuadraticBezierCurve ? 2 : (type == EUIChartPointsType.CubicBezierCurve ? 3 : 1);
		int stride2 = stride + stride, stride3 = stride2 + stride, stride4 = stride3 + stride;

		Vector4 minXVec = new Vector4(float.MaxValue);
		Vector4 maxXVec = new Vector4(float.MinValue);
		Vector4 minYVec = new Vector4(float.MaxValue);
		Vector4 maxYVec = new Vector4(float.MinValue);

		int i;
		// Each step covers four sampled points, stride4 entries apart in total. The tail loop
		// continues from i with the same stride, so no sampled point is missed or counted twice.
		for (i = 0; i <= pointsList.Count - stride4; i += stride4)
		{
			Vector4 tmpVec = new Vector4(
				pointsList[i].X, pointsList[i + stride].X, pointsList[i + stride2].X, pointsList[i + stride3].X
			);

			minXVec = Vector4.Min(tmpVec, minXVec);
			maxXVec = Vector4.Max(tmpVec, maxXVec);

			tmpVec = new Vector4(
				pointsList[i].Y, pointsList[i + stride].Y, pointsList[i + stride2].Y, pointsList[i + stride3].Y
			);

			minYVec = Vector4.Min(tmpVec, minYVec);
			maxYVec = Vector4.Max(tmpVec, maxYVec);
		}

		min = new Vector2(Math.Min(float.MaxValue, Math.Min(minXVec.W,
			Math.Min(minXVec.X, Math.Min(minXVec.Y, minXVec.Z)))
		), Math.Min(float.MaxValue, Math.Min(minYVec.W,
			Math.Min(minYVec.X, Math.Min(minYVec.Y, minYVec.Z)))
		));

		max = new Vector2(Math.Max(float.MinValue, Math.Max(maxXVec.W,
			Math.Max(maxXVec.X, Math.Max(maxXVec.Y, maxXVec.Z)))
		), Math.Max(float.MinValue, Math.Max(maxYVec.W,
			Math.Max(maxYVec.X, Math.Max(maxYVec.Y, maxYVec.Z)))
		));

		for (; i < pointsList.Count; i += stride)
		{
			min.X = Math.Min(min.X, pointsList[i].X);
			min.Y = Math.Min(min.Y, pointsList[i].Y);
			max.X = Math.Max(max.X, pointsList[i].X);
			max.Y = Math.Max(max.Y, pointsList[i].Y);
		}
	}



	/// <summary>
	/// Finds the minimum and maximum X values in a <c>UIChartPointsData</c> object.
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="min">The minimum X value in <c>data</c>.</param>
	/// <param name="max">The maximum X value in <c>data</c>.</param>
	public static void MinMaxX(IUIChartPointsData data, out float min, out float max)
	{
		if (data == null)
		{
			min = 0;
			max = 0;
			return;
		}

		MinMaxX(data.GetValidData(false), data.Type, out min, out max);
	}

	/// <summary>
	/// Finds the minimum and maximum X values in an <c>IEnumerable</c> of <c>UIChartPoint</c> objects.
	/// </summary>
	/// <param name="pts">The data that will be processed.</param>
	/// <param name="type">The <c>EUIChartPointsType</c> of the <c>pts</c> enumerable.</param>
	/// <param name="min">The minimum X value in <c>pts</c>.</param>
	/// <param name="max">The maximum X value in <c>pts</c>.</param>
	public static void MinMaxX(IEnumerable<UIChartPoint> pts, EUIChartPointsType type, out float min, out float max)
	{
		IList<UIChartPoint> pointsList = pts as IList<UIChartPoint> ?? pts?.ToList();

		if (pointsList == null || pointsList.Count <= 0)
		{
			min = 0;
			max = 0;
			return;
		}

		int stride = type == EUIChartPointsType.QuadraticBezierCurve ? 2 : (type == EUIChartPointsType.CubicBezierCurve ? 3 : 1);
		int stride2 = stride + stride, stride3 = stride2 + stride, stride4 = stride3 + stride;

		Vector4 minVec = new Vector4(float.MaxValue);
		Vector4 maxVec = new Vector4(float.MinValue);

		int i;
		for (i = 0; i <= pointsList.Count - stride4; i += stride4)
		{
			Vector4 tmpVec = new Vector4(
				pointsList[i].X, pointsList[i + stride].X, pointsList[i + stride2].X, pointsList[i + stride3].X
			);

			minVec = Vector4.Min(tmpVec, minVec);
			maxVec = Vector4.Max(tmpVec, maxVec);
		}

		min = Math.Min(float.MaxValue, Math.Min(minVec.W, Math.Min(minVec.X, Math.Min(minVec.Y, minVec.Z))));
		max = Math.Max(float.MinValue, Math.Max(maxVec.W, Math.Max(maxVec.X, Math.Max(maxVec.Y, maxVec.Z))));

		for (; i < pointsList.Count; i += stride)
		{
			min = Math.Min(min, pointsList[i].X);
			max = Math.Max(max, pointsList[i].X);
		}
	}



	/// <summary>
	/// Finds the minimum and maximum Y values in a <c>UIChartPointsData</c> object.
	/// </summary>
	/// <param name="data">The data that will be processed.</param>
	/// <param name="min">The minimum Y value in <c>data</c>.</param>
	/// <param name="max">The maximum Y value in <c>data</c>.</param>
	public static void MinMaxY(IUIChartPointsData data, out float min, out float max)
	{
		if (data == null)
		{
			min = 0;
			max = 0;
			return;
		}

		MinMaxY(data.GetValidData(false), data.Type, out min, out max);
	}

	/// <summary>
	/// Finds the minimum and maximum Y values in an <c>IEnumerable</c> of <c>UIChartPoint</c> objects.
	/// </summary>
	/// <param name="pts">The data that will be processed.</param>
	/// <param name="type">The <c>EUIChartPointsType</c> of the <c>pts</c> enumerable.</param>
	/// <param name="min">The minimum Y value in <c>pts</c>.</param>
	/// <param name="max">The maximum Y value in <c>pts</c>.</param>
	public static void MinMaxY(IEnumerable<UIChartPoint> pts, EUIChartPointsType type, out float min, out float max)
	{
		IList<UIChartPoint> pointsList = pts as IList<UIChartPoint> ?? pts?.ToList();

		if (pointsList == null || pointsList.Count <= 0)
		{
			min = 0;
			max = 0;
			return;
		}

		int stride = type == EUIChartPointsType.QuadraticBezierCurve ? 2 : (type == EUIChartPointsType.CubicBezierCurve ? 3 : 1);
		int stride2 = stride + stride, stride3 = stride2 + stride, stride4 = stride3 + stride;

		Vector4 minVec = new Vector4(float.MaxValue);
		Vector4 maxVec = new Vector4(float.MinValue);

		int i;
		for (i = 0; i <= pointsList.Count - stride4; i += stride4)
		{
			Vector4 tmpVec = new Vector4(
				pointsList[i].Y, pointsList[i + stride].Y, pointsList[i + stride2].Y, pointsList[i + stride3].Y
			);

			minVec = Vector4.Min(tmpVec, minVec);
			maxVec = Vector4.Max(tmpVec, maxVec);
		}

		min = Math.Min(float.MaxValue, Math.Min(minVec.W, Math.Min(minVec.X, Math.Min(minVec.Y, minVec.Z))));
		max = Math.Max(float.MinValue, Math.Max(maxVec.W, Math.Max(maxVec.X, Math.Max(maxVec.Y, maxVec.Z))));

		for (; i < pointsList.Count; i += stride)
		{
			min = Math.Min(min, pointsList[i].Y);
			max = Math.Max(max, pointsList[i].Y);
		}
	}



	/// <summary>
	/// Keeps the first point that lands in each cell of a rasterWidth x rasterHeight grid. Stored
	/// values are data positions plus offset, so they match the numbering used by validIndexes. The
	/// list comes back in raster order (row by row, each row left to right), not in the original
	/// point order.
	/// </summary>
	private static IList<int> RasterXYFilter(IList<UIChartPoint> data, IList<int> validIndexes, int rasterWidth, int rasterHeight, int offset)
	{
		// Prepare data.
		if (rasterWidth <= 0) rasterWidth = _DEFAULT_WIDTH;
		if (rasterHeight <= 0) rasterHeight = _DEFAULT_HEIGHT;

		// The bounds cover only the points in validIndexes, when it is given, so the grid spans
		// the visible subset. Indexes outside the data are skipped below.
		var dataIndexes = validIndexes?.Select((v) => v - offset).Where((i) => i >= 0 && i < data.Count).ToList();
		MinMax(data.GetValidDataInt(dataIndexes, false), EUIChartPointsType.Polyline, out var min, out var max);
		var diff = max - min;

		// A span below _SCALE_EPSILON would make the scale huge or infinite. Using 1 instead puts
		// every point of a flat axis into cell 0 of that axis.
		if (Math.Abs(diff.X) < _SCALE_EPSILON) diff.X = 1;
		if (Math.Abs(diff.Y) < _SCALE_EPSILON) diff.Y = 1;



		// Prepare raster.
		var scale = new Vector2(rasterWidth - 1, rasterHeight - 1) / diff;
		var raster = new int[rasterWidth * rasterHeight];

		// -1 marks an empty cell. The final Where drops these.
		for (int i = 0; i < raster.Length; i++) raster[i] = -1;



		// Calculate raster.
		var validCount = data.Count;

		if (validIndexes == null)
		{
			for (int i = 0; i < validCount; i++)
			{
				var idx = (int)(((data[i].Vector - min) * scale).Y) * rasterWidth + (int)(((data[i].Vector - min) * scale).X);

				if (raster[idx] < 0)
				{
					raster[idx] = offset + i;
				}
			}
		}
		else
		{
			foreach (var validIndex in validIndexes)
			{
				// validIndexes are numbered with offset added, so it is removed to reach the
				// position in data. Entries that fall outside the data are ignored.
				var i = validIndex - offset;

				if (i < 0 || i >= validCount) continue;

				var idx = (int)(((data[i].Vector - min) * scale).Y) * rasterWidth + (int)(((data[i].Vector - min) * scale).X);

				if (raster[idx] < 0)
				{
					raster[idx] = validIndex;
				}
			}
		}



		// Reveal points.
		return raster.Where((i) => i >= 0).ToList();
	}



	/// <summary>
	/// Keeps one point per pixel column. The list comes back ordered by column, which is ascending
	/// X, not the original order. Stored values are data positions plus offset.
	/// </summary>
	private static IList<int> RasterXFilter(IList<UIChartPoint> data, IList<int> validIndexes, int rasterWidth, bool takeLargestY, int offset)
	{
		// Prepare raster.
		if (rasterWidth <= 0) rasterWidth = _DEFAULT_WIDTH;

		var raster = new int[rasterWidth];

		for (int i = 0; i < raster.Length; i++) raster[i] = -1;



		// Prepare data.
		var validCount = data.Count;

		var dataIndexes = validIndexes?.Select((v) => v - offset).Where((i) => i >= 0 && i < validCount).ToList();
		MinMaxX(data.GetValidDataInt(dataIndexes, false), EUIChartPointsType.Polyline, out var min, out var max);
		var diff = max - min;

		if (Math.Abs(diff) < _SCALE_EPSILON) diff = 1;

		// (rasterWidth - 1) / diff maps min to column 0 and max exactly to the last column. For
		// example, width 960 and X from 0 to 10 give a scale of 95.9, so X = 10 lands in column
		// 959 and never past the array.
		var scale = (rasterWidth - 1) / diff;



		// Calculate raster.
		if (validIndexes == null)
		{
			for (int i = 0; i < validCount; i++)
			{
				var idx = (int)((data[i].X - min) * scale);

				// raster[idx] holds a position plus offset, so subtracting offset reads the point
				// already stored. When takeLargestY is true, a strictly larger Y replaces it. When
				// false, any Y not larger replaces it, so on equal Y the later point wins.
				if (raster[idx] < 0 || takeLargestY == data[raster[idx] - offset].Y < data[i].Y)
				{
					raster[idx] = offset + i;
				}
			}
		}
		else
		{
			foreach (var validIndex in validIndexes)
			{
				var i = validIndex - offset;

				if (i < 0 || i >= validCount) continue;

				var idx = (int)((data[i].X - min) * scale);

				// Same rule as the unfiltered loop. The stored value is the validIndex itself,
				// which already includes offset.
				if (raster[idx] < 0 || takeLargestY == data[raster[idx] - offset].Y < data[i].Y)
				{
					raster[idx] = validIndex;
				}
			}
		}



		// Reveal points.
		return raster.Where((i) => i >= 0).ToList();
	}
}

}
