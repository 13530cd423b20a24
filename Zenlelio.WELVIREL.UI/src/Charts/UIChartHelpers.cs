/*
 * Prepares chart point series for drawing. It picks out the points marked valid, computes value
 * ranges across series, scales series into a target size, and extends a series so its area can be
 * filled against a baseline. The axis-aware fit works in stages: FitToSizeWithAxisDataInt groups
 * series under the first x and y axis entry that lists their Id, and CalculateMinAndMax gives each
 * series Id a range. Logarithmic axes then rewrite points and ranges, and FitToSizeInt scales
 * either all series with one shared transform or each series with its own. ToPolylineData and
 * FromPolylineValidIndexes carry valid indexes between a curve series and the polyline built from
 * its curve endpoints. The colour properties build their instance on first read and keep it in a
 * static field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
	[SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "VS2019 code analysis bug.")]
	public static class UIChartHelpers
	{
		#region Internals

		/// <summary>
		/// Reduces a curve series to a polyline holding every step-th raw point: every third point
		/// for cubic, every second for quadratic, every point otherwise. For example, a cubic
		/// series of 10 points keeps raw indexes 0, 3, 6 and 9 as polyline points 0 to 3.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IUIChartPointsData ToPolylineData(this IUIChartPointsData data)
		{
			// Null data comes back as null. A series without raw points comes back as the same
			// instance.
			if (data?.RawData is null)
			{
				return data;
			}

			var count = data.RawData.Count;

			// Series under 5 points are returned as the same instance. FromPolylineValidIndexes
			// uses the same threshold, so both directions skip the same short series.
			if (count < 5)
			{
				return data;
			}

			var dataPolyline = new UIChartPointsDataLightweight(data.Id, EUIChartPointsType.Polyline);
			var step = data.Type == EUIChartPointsType.CubicBezierCurve ? 3 : data.Type == EUIChartPointsType.QuadraticBezierCurve ? 2 : 1;

			for (var i = 0; i < count; i += step)
			{
				dataPolyline.RawData.Add(data.RawData[i]);
			}

			// Valid indexes are copied only when the source expects them; otherwise the polyline
			// keeps whatever its constructor set.
			if (data.ExpectValidIndexes && !(data.ValidIndexes is null))
			{
				dataPolyline.ExpectValidIndexes = true;
				count = data.ValidIndexes.Count;

				for (var i = 0; i < count; i++)
				{
					var index = data.ValidIndexes[i];
					// Only indexes that land on a curve endpoint have a polyline counterpart. For
					// cubic data, index 6 becomes 2, while index 4 (4 % 3 = 1) is dropped.
					if (index % step == 0)
					{
						dataPolyline.ValidIndexes.Add(index / step);
					}
				}
			}

			return dataPolyline;
		}

		/// <summary>
		/// Writes into originalData itself and returns it, rebuilding its valid indexes from the
		/// polyline's ones. Each polyline index i becomes i * step plus the step − 1 indexes after
		/// it, so the curve's control points stay valid together with their endpoint.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IUIChartPointsData FromPolylineValidIndexes(this IUIChartPointsData polylineData, IUIChartPointsData originalData)
		{
			// The same under-5 threshold as ToPolylineData, so short series are returned with
			// their valid indexes untouched.
			if (originalData?.RawData is null || originalData.RawData.Count < 5)
			{
				return originalData;
			}

			// Cleared before the polyline checks. When the polyline carries no indexes, the
			// original ends with an empty list and ExpectValidIndexes false, so GetValidData then
			// returns all of its points.
			originalData.ValidIndexes.Clear();

			if (polylineData?.ValidIndexes is null || !polylineData.ExpectValidIndexes)
			{
				originalData.ExpectValidIndexes = false;
				return originalData;
			}

			originalData.ExpectValidIndexes = true;
			var step = originalData.Type == EUIChartPointsType.CubicBezierCurve ? 3 : originalData.Type == EUIChartPointsType.QuadraticBezierCurve ? 2 : 1;
			var maxCount = originalData.RawData.Count - 1;
			var count = polylineData.ValidIndexes.Count;

			for (var i = 0; i < count; i++)
			{
				// Example: for a cubic series, polyline index 2 gives 6, and then 7 and 8 are
				// added when 6 is below the last raw index.
				var index = polylineData.ValidIndexes[i] * step;
				originalData.ValidIndexes.Add(index);

				// The follower indexes are skipped for the last raw point and for polylines (step
				// 1).
				if (index < maxCount && step > 1)
				{
					originalData.ValidIndexes.Add(index + 1);

					if (step > 2)
					{
						originalData.ValidIndexes.Add(index + 2);
					}
				}
			}

			return originalData;
		}

		/// <summary>
		/// Picks elements of data by index. Null or empty data gives an empty array. With null
		/// validIndexes it returns the list itself, or a copy when alwaysCreateCopy is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IList<T> GetValidDataInt<T>(this IList<T> data, [NotNullWhen(true)] IList<int>? validIndexes, bool alwaysCreateCopy = false)
		{
			#region Check Parameters

			if (data is null)
			{
				return Array.Empty<T>();
			}

			var count = data.Count;

			if (count == 0)
			{
				return Array.Empty<T>();
			}

			#endregion

			#region Possibilites

			if (validIndexes is null)
			{
				return alwaysCreateCopy ? data.ToList() : data;
			}

			// Sorting keeps the output in series order whatever order the indexes come in. Indexes
			// at or past the count are dropped, and a repeated index repeats its element. For
			// example, data [a, b, c] with indexes [2, 0, 5] gives [a, c].
			return validIndexes.OrderBy(i => i).Where(i => i < count).Select(i => data[i]).ToList();

			#endregion
		}

		/// <summary>
		/// Read-only counterpart of the overload above, with the same empty, null and copy rules.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IReadOnlyList<T> GetValidDataInt<T>(this IReadOnlyList<T> data, IReadOnlyList<int>? validIndexes, bool alwaysCreateCopy = false)
		{
			#region Check Parameters

			if (data is null)
			{
				return Array.Empty<T>();
			}

			var count = data.Count;

			if (count == 0)
			{
				return Array.Empty<T>();
			}

			#endregion

			#region Possibilites

			if (validIndexes is null)
			{
				return alwaysCreateCopy ? data.ToList() : data;
			}

			return validIndexes.OrderBy(i => i).Where(i => i < count).Select(i => data[i]).ToList();

			#endregion
		}

		/// <summary>
		/// Scales all non-null series into size with one shared transform and reports it through
		/// fittingInfo. Each axis scale is size divided by the bounds range. For example, size
		/// (200, 100) with x 0..50 and y 10..60 gives scaleX 4 and scaleY 2.
		/// preserveProportionsType true uses the smaller scale, 2, for both axes; false uses the
		/// larger; null keeps them separate. The offset is the negated minimum, and translate is
		/// passed through to the fitting info.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IList<IUIChartPointsData> FitToSizeInt(this IList<IUIChartPointsData> dataList, Vector2 size, float minX, float minY, float maxX, float maxY, bool? preserveProportionsType, Vector2? translate, out UIChartFittingInfo fittingInfo)
		{
			// Set first so every early return reports NoFitting.
			fittingInfo = UIChartFittingInfo.NoFitting;

			var result = dataList?.Where(data => !(data is null)).ToList();

			// A null list, or one holding only nulls, gives an empty array.
			if (!((result?.Count ?? 0) > 0))
			{
				return Array.Empty<IUIChartPointsData>();
			}

			#region Possibilites

			// A zero width or height yields one empty series per input, keeping its Id, its Type
			// and whether it is lightweight. fittingInfo stays NoFitting.
			if (size.X.Compare(0) == 0 || size.Y.Compare(0) == 0)
			{
				return result.Select(data =>
				{
					if (data is UIChartPointsDataLightweight)
					{
						return (IUIChartPointsData)new UIChartPointsDataLightweight(data.Id, data.Type);
					}

					return new UIChartPointsData(data.Id, data.Type);
				}).ToList();
			}

			Vector2 minResult, maxResult;

			// Only the NaN bounds are filled, from the unconstrained bounds of all series.
			// CalculateBounds returns (0,0)-(0,0) when the combined box is flat in either axis, so
			// those bounds then become 0.
			if (float.IsNaN(minX) || float.IsNaN(minY) || float.IsNaN(maxX) || float.IsNaN(maxY))
			{
				var pair = CalculateBounds(result, null, null);

				if (float.IsNaN(minX))
				{
					minX = pair.First.X;
				}

				if (float.IsNaN(minY))
				{
					minY = pair.First.Y;
				}

				if (float.IsNaN(maxX))
				{
					maxX = pair.Second.X;
				}

				if (float.IsNaN(maxY))
				{
					maxY = pair.Second.Y;
				}

				minResult = new Vector2(minX, minY);
				maxResult = new Vector2(maxX, maxY);
			}
			else
			{
				minResult = new Vector2(minX, minY);
				maxResult = new Vector2(maxX, maxY);
			}

			// A zero-width range uses scale 1 instead of dividing by zero, so flat data is only
			// shifted.
			double deltaX = maxResult.X - minResult.X;
			var scaleX = DoubleFloatHelpers.Equals(deltaX, 0d) ? 1.0 : size.X / deltaX;
			double deltaY = maxResult.Y - minResult.Y;
			var scaleY = DoubleFloatHelpers.Equals(deltaY, 0d) ? 1.0 : size.Y / deltaY;

			if (preserveProportionsType.HasValue)
			{
				scaleY = scaleX = preserveProportionsType.Value ? Math.Min(scaleX, scaleY) : Math.Max(scaleX, scaleY);
			}

			var translateResult = translate ?? Vector2.Zero;
			// The copy into fi is needed because C# lambdas cannot capture an out parameter, and
			// the Select below must use the transform.
			var fi = fittingInfo = new UIChartFittingInfo(-minResult.X, -minResult.Y, scaleX, scaleY, translateResult.X, translateResult.Y);
			// When the transform equals NoFitting, the filtered list is returned with the original
			// series objects. Otherwise each series is rebuilt from its transformed valid points
			// only. Lightweight series stay lightweight and all others become UIChartPointsData.
			return fi == UIChartFittingInfo.NoFitting ? result : result.Select(data => (IUIChartPointsData)(data is UIChartPointsDataLightweight ? new UIChartPointsDataLightweight(data.GetValidData(false).Select(fi.Transform).ToList(), data.Id, data.Type) : new UIChartPointsData(data.GetValidData(false).Select(fi.Transform).ToList(), data.Id, data.Type))).ToList();

			#endregion
		}

		/// <summary>
		/// Quad fields as used here: First lists series Ids, Second is a fixed range, Third is a
		/// viewport range, and Fourth is the linear or logarithmic data type. The ranges returned
		/// in minMaxXY are the linear ones, taken before logarithmic rescaling. The fit itself uses
		/// the rescaled copies.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static IList<IUIChartPointsData> FitToSizeWithAxisDataInt(this IList<IUIChartPointsData> dataList, Vector2 size, Vector2? translate, IList<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>>? xAxis, IList<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>>? yAxis, Func<IList<IUIChartPointsData>, UIChartMinMax>? onlyNoAxisDataMinMaxX, Func<IList<IUIChartPointsData>, UIChartMinMax>? onlyNoAxisDataMinMaxY, out IList<ReadOnlyPair<UIChartMinMax, UIChartMinMax>> minMaxXY, out IList<UIChartFittingInfo> fittingInfos)
		{
			// A series listed by several axes joins the first of them. A series listed by none is
			// grouped under _NoAxis.
			var groupXAxes = dataList.Select(data =>
			{
				return new
				{
					data,
					axis = xAxis?.FirstOrDefault(axis => axis.First?.Any(id => id == data.Id) ?? false)
				};
			}).GroupBy(pair => pair.axis ?? _NoAxis).ToDictionary(group => group.Key, group => group?.Select(pair => pair.data).ToList() ?? Array.Empty<IUIChartPointsData>() as IList<IUIChartPointsData>);
			var groupYAxes = dataList.Select(data =>
			{
				return new
				{
					data,
					axis = yAxis?.FirstOrDefault(axis => axis.First?.Any(id => id == data.Id) ?? false)
				};
			}).GroupBy(pair => pair.axis ?? _NoAxis).ToDictionary(group => group.Key, group => group?.Select(pair => pair.data).ToList() ?? Array.Empty<IUIChartPointsData>() as IList<IUIChartPointsData>);
			Dictionary<Guid, UIChartMinMax> minMaxX = CalculateMinAndMax(onlyNoAxisDataMinMaxX, groupXAxes, groupYAxes, CalculateMinMaxX, p => p.X);
			Dictionary<Guid, UIChartMinMax> minMaxY = CalculateMinAndMax(onlyNoAxisDataMinMaxY, groupYAxes, groupXAxes, CalculateMinMaxY, p => p.Y);

			// Copies keep minMaxX and minMaxY linear, because ApplyLogarithmicScale overwrites
			// entries in the dictionaries it is given.
			var mutableMinMaxX = new Dictionary<Guid, UIChartMinMax>(minMaxX);
			var mutableMinMaxY = new Dictionary<Guid, UIChartMinMax>(minMaxY);

			var dataListApplied = ApplyLogarithmicScale(dataList, xAxis, yAxis, mutableMinMaxX, mutableMinMaxY);

			// ApplyLogarithmicScale emits exactly one series per input, so positions in both lists
			// refer to the same series.
			Debug.Assert(dataList.Count == dataListApplied.Count);

			IList<IUIChartPointsData> result;
			// The range dictionaries are keyed by series Id, so this branch runs when a single Id
			// holds the ranges on each axis. All series are then fitted with that one range and
			// transform.
			if (minMaxX.Count == 1 && minMaxY.Count == 1)
			{
				result = FitToSizeForSingleAxis(dataListApplied, size, translate, out minMaxXY, out fittingInfos, mutableMinMaxX, mutableMinMaxY);
				var pair = Pair.CreateReadOnly(minMaxX.First().Value, minMaxY.First().Value);
				// Overwrites the helper's minMaxXY so callers receive the linear range rather than
				// the logarithmic one.
				minMaxXY = Enumerable.Repeat(pair, dataList.Count).ToList();
				return result;
			}

			// Each series gets its own transform. The reported ranges follow dataListApplied's
			// order, which is also dataList's order.
			result = FitToSizeForMultipleAxes(dataListApplied, size, translate, out minMaxXY, out fittingInfos, mutableMinMaxX, mutableMinMaxY);
			minMaxXY = dataListApplied.Select(data => Pair.CreateReadOnly(minMaxX[data.Id], minMaxY[data.Id])).ToList();
			return result;
		}

		/// <summary>
		/// Returns dataList itself when no axis is logarithmic. Otherwise it builds a new list in
		/// which each series listed by a logarithmic axis is replaced by a log-scaled copy. That
		/// series' entries in minMaxX and minMaxY are rescaled in place.
		/// </summary>
		private static IList<IUIChartPointsData> ApplyLogarithmicScale(IList<IUIChartPointsData> dataList, IList<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>>? xAxis, IList<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>>? yAxis, Dictionary<Guid, UIChartMinMax> minMaxX, Dictionary<Guid, UIChartMinMax> minMaxY)
		{
			var isThereAnyScale = yAxis?.Any(axis => axis.Fourth == EUIChartAxisDataType.Logarithmic) == true || xAxis?.Any(axis => axis.Fourth == EUIChartAxisDataType.Logarithmic) == true;

			IList<IUIChartPointsData> result = new List<IUIChartPointsData>();

			if (isThereAnyScale)
			{
				for (var i = 0; i < dataList.Count; i++)
				{
					var data = dataList[i];
					// Any logarithmic axis listing the Id counts here, independent of which axis
					// the grouping chose for the series.
					var isThereAnyScaleY = (yAxis?.Any((axis) => axis.Fourth == EUIChartAxisDataType.Logarithmic && axis.First?.Any(id => id == data.Id) == true)) == true;
					var isThereAnyScaleX = (xAxis?.Any((axis) => axis.Fourth == EUIChartAxisDataType.Logarithmic && axis.First?.Any(id => id == data.Id) == true)) == true;

					var scale = (isThereAnyScaleY, isThereAnyScaleX) switch
					{
						(true, true) => (EUIScaleValue?)EUIScaleValue.Both,
						(true, false) => EUIScaleValue.Y,
						(false, true) => EUIScaleValue.X,
						_ => null,
					};

					if (scale.HasValue)
					{
						// Converts all raw points, not just the valid ones. The result is always a
						// full UIChartPointsData of Polyline type, whatever the input's class and
						// Type.
						result.Add(new UIChartPointsData(UIChartLogarithm.ApplyLogarithmicScale(data.RawData, scale.Value), data.Id, EUIChartPointsType.Polyline));

						if (scale.Value is EUIScaleValue.X or EUIScaleValue.Both)
						{
							// Entries are per Id, so a range shared by several series in one group
							// is converted separately in each series' entry.
							var minMaxX1 = minMaxX[data.Id];
							minMaxX[data.Id] = UIChartLogarithm.LogarithmicScale(minMaxX1);
						}

						if (scale.Value is EUIScaleValue.Y or EUIScaleValue.Both)
						{
							var minMaxY1 = minMaxY[data.Id];
							minMaxY[data.Id] = UIChartLogarithm.LogarithmicScale(minMaxY1);
						}
					}
					else
					{
						result.Add(data);
					}
				}
			}
			else
			{
				result = dataList;
			}

			return result;
		}

		/// <summary>
		/// Fits each series alone against its own range, with proportions not preserved. One range
		/// pair and one fitting info are recorded per series, in input order. NaN bounds still fall
		/// back to that series' own bounds inside FitToSizeInt.
		/// </summary>
		private static IList<IUIChartPointsData> FitToSizeForMultipleAxes(IList<IUIChartPointsData> dataList, Vector2 size, Vector2? translate, out IList<ReadOnlyPair<UIChartMinMax, UIChartMinMax>> minMaxXY, out IList<UIChartFittingInfo> fittingInfos, Dictionary<Guid, UIChartMinMax> minMaxX, Dictionary<Guid, UIChartMinMax> minMaxY)
		{
			var result = new List<IUIChartPointsData>();
			minMaxXY = new List<ReadOnlyPair<UIChartMinMax, UIChartMinMax>>();
			fittingInfos = new List<UIChartFittingInfo>();

			foreach (var data in dataList)
			{
				var pair = Pair.CreateReadOnly(minMaxX[data.Id], minMaxY[data.Id]);
				// FitToSizeInt returns one element for a single non-null series, including the
				// empty copy it returns for a zero size, so First() takes that series.
				result.Add(new[] { data }.FitToSizeInt(size, pair.First.Min, pair.Second.Min, pair.First.Max, pair.Second.Max, null, translate, out var transform).First());
				minMaxXY.Add(pair);
				fittingInfos.Add(transform);
			}

			return result;
		}

		/// <summary>
		/// Fits all series together against the single range entry. It repeats that pair and the
		/// shared transform once per series so these lists line up with dataList.
		/// </summary>
		private static IList<IUIChartPointsData> FitToSizeForSingleAxis(IList<IUIChartPointsData> dataList, Vector2 size, Vector2? translate, out IList<ReadOnlyPair<UIChartMinMax, UIChartMinMax>> minMaxXY, out IList<UIChartFittingInfo> fittingInfos, Dictionary<Guid, UIChartMinMax> minMaxX, Dictionary<Guid, UIChartMinMax> minMaxY)
		{
			minMaxXY = new List<ReadOnlyPair<UIChartMinMax, UIChartMinMax>>();
			fittingInfos = new List<UIChartFittingInfo>();
			var pair = Pair.CreateReadOnly(minMaxX.First().Value, minMaxY.First().Value);
			#pragma warning disable CS8619 // Nullability of reference types in value doesn't match target type.
			var result = dataList.FitToSizeInt(size, pair.First.Min, pair.Second.Min, pair.First.Max, pair.Second.Max, null, translate, out var transform);
			#pragma warning restore CS8619 // Nullability of reference types in value doesn't match target type.
			minMaxXY = Enumerable.Repeat(pair, dataList.Count).ToList();
			fittingInfos = Enumerable.Repeat(transform, dataList.Count).ToList();
			return result;
		}

		/// <summary>
		/// Gives every series Id a range for one axis. If the only group is the no-axis group and a
		/// custom calculator is given, that calculator supplies one range for all series. Otherwise
		/// each group's range is computed and then limited by the group's own viewport. For
		/// example, fixed range (NaN, 100) with computed 5..80 gives 5..100, and an own viewport
		/// 10..50 then narrows it to 10..50.
		/// </summary>
		private static Dictionary<Guid, UIChartMinMax> CalculateMinAndMax(Func<IList<IUIChartPointsData>, UIChartMinMax>? onlyNoAxisDataMinMax, Dictionary<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>, IList<IUIChartPointsData>?>? mainAxis, Dictionary<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>, IList<IUIChartPointsData>?>? viewPortAxis, Func<IList<IUIChartPointsData>, UIChartMinMax?, UIChartMinMax> minMaxCalculator, Func<UIChartPoint, float> pointAccessor)
		{
			var returnValue = new Dictionary<Guid, UIChartMinMax>();

			if ((mainAxis?.Count ?? 0) == 1 && onlyNoAxisDataMinMax != null && mainAxis != null && mainAxis.TryGetValue(_NoAxis, out var listPointsData))
			{
				var minMax = onlyNoAxisDataMinMax(listPointsData);
				
				foreach (var pointsData in listPointsData)
				{
					returnValue[pointsData.Id] = minMax;
				}
			}
			else if (mainAxis != null)
			{
				foreach (var pair in mainAxis)
				{
					// The cross-axis viewport is the Third of the first cross-axis group that
					// shares a series with this group. It is null when there is no cross axis or
					// no shared series.
					var viewportRange = viewPortAxis?.Where(keyValuePair => pair.Value.Any(data => keyValuePair.Value.Any(pointsData => data.Id == pointsData.Id))).Select(keyValuePair => keyValuePair.Key.Third).FirstOrDefault();
					var fixedRange = pair.Key.Second ?? UIChartMinMax.Undefined;
					// A fixed range with both ends set skips the calculator entirely.
					var minMax = (!float.IsNaN(fixedRange.Min) && !float.IsNaN(fixedRange.Max)) ? fixedRange : minMaxCalculator(pair.Value, viewportRange);
					
					// A single fixed end overrides the computed one, and the other end keeps the
					// computed value.
					if (!float.IsNaN(fixedRange.Min))
					{
						minMax = new UIChartMinMax(fixedRange.Min, minMax.Max);
					}

					if (!float.IsNaN(fixedRange.Max))
					{
						minMax = new UIChartMinMax(minMax.Min, fixedRange.Max);
					}

					// The point accessor reads the coordinate of the axis being calculated from
					// each series' bounds.
					minMax = ApplyViewPortOnMinMax(minMax, pair, pointAccessor);

					// Every series in the group shares the same range instance.
					foreach (var pointsData in pair.Value)
					{
						returnValue[pointsData.Id] = minMax;
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Narrows a range to the axis viewport (Third), and never widens it, because of the
		/// Math.Max and Math.Min. An end is applied only if the viewport is not inverted and every
		/// series in the group extends past it on the accessed coordinate. For example, range
		/// 0..100 with viewport 20..60 gives 20..60. With viewport 150..200 and series maxima at or
		/// below 150, the minimum is kept, and the maximum stays Min(100, 200) = 100.
		/// </summary>
		private static UIChartMinMax ApplyViewPortOnMinMax(UIChartMinMax currentMinMax, KeyValuePair<Quad<IEnumerable<Guid>?, UIChartMinMax?, UIChartMinMax?, EUIChartAxisDataType>, IList<IUIChartPointsData>> pair, Func<UIChartPoint, float> pointAccessor)
		{
			var min = currentMinMax.Min;
			var max = currentMinMax.Max;

			// A null viewport or a NaN minimum leaves the minimum untouched.
			if (pair.Key.Third != null && !double.IsNaN(pair.Key.Third.Min))
			{
				if ((float.IsNaN(pair.Key.Third.Max) || pair.Key.Third.Min < pair.Key.Third.Max) && pair.Value.All(data => pair.Key.Third.Min < pointAccessor(data.Maximum)))
				{
					min = Math.Max(currentMinMax.Min, pair.Key.Third.Min);
				}
			}

			if (pair.Key.Third != null && !double.IsNaN(pair.Key.Third.Max))
			{
				if ((float.IsNaN(pair.Key.Third.Min) || pair.Key.Third.Min < pair.Key.Third.Max) && pair.Value.All(data => pair.Key.Third.Max > pointAccessor(data.Minimum)))
				{
					max = Math.Min(currentMinMax.Max, pair.Key.Third.Max);
				}
			}

			var value = new UIChartMinMax(min, max);

			return value;
		}

		/// <summary>
		/// Inserts pt one, two or three times at pos, for polyline, quadratic and cubic data. This
		/// keeps the same 1-, 2- and 3-point strides that ToPolylineData steps by. For example, a
		/// cubic insert at 0 adds three copies of pt before the old first point. Any other type
		/// throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private static void InsertPtToLineOrCurve(this IList<UIChartPoint> pts, int pos, EUIChartPointsType dataType, UIChartPoint pt)
		{
			switch (dataType)
			{
				case EUIChartPointsType.Polyline:
					pts.Insert(pos, pt);
					break;

				case EUIChartPointsType.QuadraticBezierCurve:
					pts.Insert(pos, pt);
					pts.Insert(pos, pt);
					break;

				case EUIChartPointsType.CubicBezierCurve:
					pts.Insert(pos, pt);
					pts.Insert(pos, pt);
					pts.Insert(pos, pt);
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
			}
		}

		#endregion

		/// <summary>
		/// Returns a <see cref="IList{T}"/> with valid data.
		/// </summary>
		/// <param name="data">The <see cref="IUIChartPointsData"/> to get the valid values.</param>
		/// <param name="alwaysCreateCopy">Define if a new <see cref="IList{T}"/> will be created even if <see cref="IUIChartPointsData.ValidIndexes"/> is <c>null</c>.</param>
		/// <returns>A <see cref="IList{T}"/> with valid data.</returns>
		public static IList<UIChartPoint> GetValidData(this IUIChartPointsData data, bool alwaysCreateCopy = false)
		{
			#region Possibilities

			// Null or empty input gives an empty array. Curve types return every raw point. Only
			// polylines are filtered, and only when ExpectValidIndexes is set.
			if (data?.RawData is null || data.RawData.Count == 0)
			{
				return Array.Empty<UIChartPoint>();
			}

			if (data.Type != EUIChartPointsType.Polyline)
			{
				return alwaysCreateCopy ? data.RawData.ToList() : data.RawData;
			}

			return data.RawData.GetValidDataInt(data.ExpectValidIndexes ? data.ValidIndexes : null, alwaysCreateCopy);

			#endregion
		}

		/// <summary>
		/// Returns a <see cref="IReadOnlyList{T}"/> with valid data.
		/// </summary>
		/// <param name="data">The <see cref="IUIChartPointsDataReadOnly"/> to get the valid values.</param>
		/// <param name="alwaysCreateCopy">Define if a new <see cref="IReadOnlyList{T}"/> will be created even if <see cref="IUIChartPointsDataReadOnly.ValidIndexes"/> is <c>null</c>.</param>
		/// <returns>A <see cref="IList{T}"/> with valid data.</returns>
		public static IReadOnlyList<UIChartPoint> GetValidData(this IUIChartPointsDataReadOnly data, bool alwaysCreateCopy = false)
		{
			#region Possibilities

			// Read-only counterpart with the same rules as the overload above.
			if (data?.RawData is null || data.RawData.Count == 0)
			{
				return Array.Empty<UIChartPoint>();
			}

			if (data.Type != EUIChartPointsType.Polyline)
			{
				return alwaysCreateCopy ? data.RawData.ToList() : data.RawData;
			}

			return data.RawData.GetValidDataInt(data.ExpectValidIndexes ? data.ValidIndexes : null, alwaysCreateCopy);

			#endregion
		}

		/// <summary>
		/// Converts gray scale values to a <see cref="UIChartPointsData"/>.
		/// </summary>
		/// <param name="data">The gray scale values to be converted.</param>
		/// <param name="minMaxX">The expected size.X of the returned <see cref="UIChartPointsData"/>.</param>
		/// <param name="minMaxY">The expected size.Y of the returned <see cref="UIChartPointsData"/>.</param>
		/// <returns>A <see cref="UIChartPointsData"/> converted from the gray scale.</returns>
		public static UIChartPointsData ConvertGrayScaleValuesToChartSeries(this IList<ulong> data, UIChartMinMax? minMaxX = null, UIChartMinMax? minMaxY = null, bool? isCumulative = null, Guid? id = null)
		{
			// Turns values into points (index, value), or (index, running total) when cumulative.
			// It fits them into the given ranges, with NaN ends defaulting to 0 and to the last
			// index and the largest value or total. For example, 5 values with minMaxX (0, 1) map
			// x 0..4 into a width of 1, so scaleX is 0.25. A single value makes deltaX 0, and
			// FitToSize then returns an empty series.
			if (data != null && data.Count > 0)
			{
				var cumulative = isCumulative ?? false;
				var minMaxX1 = minMaxX ?? UIChartMinMax.Undefined;
				var minMaxY1 = minMaxY ?? UIChartMinMax.Undefined;
				var cumulativeValue = 0ul;
				// ToList runs the Select once, in order, so the captured cumulativeValue
				// accumulates exactly one running sum.
				var points = cumulative ? data.Select((value, index) => new UIChartPoint(index, (int)(cumulativeValue += value))).ToList() : data.Select((value, index) => new UIChartPoint(index, (int)value)).ToList();
				var minX = float.IsNaN(minMaxX1.Min) ? 0 : minMaxX1.Min;
				var maxX = float.IsNaN(minMaxX1.Max) ? data.Count - 1 : minMaxX1.Max;
				var minY = float.IsNaN(minMaxY1.Min) ? 0 : minMaxY1.Min;
				// For cumulative data the last total is the largest, because the values are
				// unsigned and only add up.
				var maxY = float.IsNaN(minMaxY1.Max) ? (cumulative ? points[^1].Y : data.Max()) : minMaxY1.Max;
				var deltaX = maxX - minX;
				var deltaY = maxY - minY;
				IList<IUIChartPointsData> result;

				// The lower bounds are pinned at 0 and the upper bounds come from the data.
				// Translate then moves the fitted points to start at (minX, minY).
				result = new IUIChartPointsData[] { new UIChartPointsData(points, id, EUIChartPointsType.Polyline) }.FitToSize(new Vector2(deltaX, deltaY), 0f, 0f, float.NaN, float.NaN, translate: new Vector2(minX, minY));

				// Falls back to an empty series with the same id if the result is missing or of
				// another class.
				return result.FirstOrDefault() as UIChartPointsData ?? new UIChartPointsData(id);
			}

			return new UIChartPointsData(id);
		}

		/// <summary>
		/// Calculates the bounds based on a list of <see cref="IUIChartPointsDataReadOnly"/>.
		/// </summary>
		/// <param name="dataList">The <see cref="IUIChartPointsDataReadOnly"/> values.</param>
		/// <param name="constraintX">The minimun and maximum values for the x-axis to be considered on bounding box calculation.</param>
		/// <param name="constraintY">The minimun and maximum values for the y-axis to be considered on bounding box calculation.</param>
		/// <returns>A <see cref="Pair{T}"/> of <see cref="UIChartPoint"/> with the minimum and maximum position.</returns>
		public static Pair<UIChartPoint, UIChartPoint> CalculateBounds(this IEnumerable<IUIChartPointsDataReadOnly>? dataList, UIChartMinMax? constraintX = null, UIChartMinMax? constraintY = null)
		{
			// Returns (0,0)-(0,0) for a null list, for a list without usable series, and for a
			// combined box that is flat or inverted in either axis. A constraint end counts only
			// if it is not NaN and the other end is NaN or larger, so an inverted constraint is
			// ignored.
			if (dataList is null)
			{
				return new Pair<UIChartPoint, UIChartPoint>(UIChartPoint.Zero, UIChartPoint.Zero);
			}

			// Extreme start values are replaced by the first series. If nothing updates them,
			// minimum stays above maximum and the check at the end returns the zero pair.
			var minimum = new Vector2(float.MaxValue);
			var maximun = new Vector2(float.MinValue);
			var useXMinConstraint = constraintX != null && !double.IsNaN(constraintX.Min) && (float.IsNaN(constraintX.Max) || constraintX.Min < constraintX.Max);
			var useXMaxConstraint = constraintX != null && !double.IsNaN(constraintX.Max) && (float.IsNaN(constraintX.Min) || constraintX.Min < constraintX.Max);
			var useXConstraints = useXMinConstraint || useXMaxConstraint;
			var useYMinConstraint = constraintY != null && !double.IsNaN(constraintY.Min) && (float.IsNaN(constraintY.Max) || constraintY.Min < constraintY.Max);
			var useYMaxConstraint = constraintY != null && !double.IsNaN(constraintY.Max) && (float.IsNaN(constraintY.Min) || constraintY.Min < constraintY.Max);
			var useYConstraints = useYMinConstraint || useYMaxConstraint;

			foreach (var originalData in dataList)
			{
				var fixedData = originalData;

				if (fixedData != null)
				{
					// Only series whose box overlaps the X or the Y window are filtered. A series
					// wholly outside both windows adds its full extent.
					if ((useXConstraints && (!useXMinConstraint || constraintX!.Min < fixedData.Maximum.X) && (!useXMaxConstraint || constraintX!.Max > fixedData.Minimum.X)) ||
						(useYConstraints && (!useYMinConstraint || constraintY!.Min < fixedData.Maximum.Y) && (!useYMaxConstraint || constraintY!.Max > fixedData.Minimum.Y)))
					{
						// A point is kept if it lies in the X window or in the Y window, so
						// passing either constraint is enough.
						fixedData = new UIChartPointsDataLightweight(fixedData.GetValidData(false).Where(point =>
						{
							if (useXConstraints && (!useXMinConstraint || (constraintX != null && point.X.Compare(constraintX.Min) >= 0)) && (!useXMaxConstraint || (constraintX != null && point.X.Compare(constraintX.Max) <= 0)))
							{
								return true;
							}

							if (useYConstraints && (!useYMinConstraint || (constraintY != null && point.Y.Compare(constraintY.Min) >= 0)) && (!useYMaxConstraint || (constraintY != null && point.Y.Compare(constraintY.Max) <= 0)))
							{
								return true;
							}

							return false;
						}).ToList());
					}

					minimum = Vector2.Min(fixedData.Minimum.Vector, minimum);
					maximun = Vector2.Max(fixedData.Maximum.Vector, maximun);
				}
			}

			return minimum.X.Compare(maximun.X) >= 0 || minimum.Y.Compare(maximun.Y) >= 0 ? new Pair<UIChartPoint, UIChartPoint>(UIChartPoint.Zero, UIChartPoint.Zero) : new Pair<UIChartPoint, UIChartPoint>(new UIChartPoint(minimum), new UIChartPoint(maximun));
		}

		/// <summary>
		/// Calculates the x-axis range based on a list of <see cref="IUIChartPointsData"/>.
		/// </summary>
		/// <param name="dataList">The <see cref="IUIChartPointsData"/> values.</param>
		/// <param name="constraintY">The minimun and maximum values for the y-axis to be considered on bounding box calculation.</param>
		/// <returns>A <see cref="UIChartMinMax"/> with the minimum and maximum x value.</returns>
		public static UIChartMinMax CalculateMinMaxX(this IList<IUIChartPointsData> dataList, UIChartMinMax? constraintY = null)
		{
			// Computes the X range of the series, counting only points whose Y lies inside
			// constraintY when that window applies. For example, points (0,5), (10,50) and (20,5)
			// with constraintY 0..10 give 0..20. The result is Empty when there is no data or the
			// range is flat, such as a single x value.
			float minX = float.MaxValue, maxX = float.MinValue;
			var useMinConstraint = constraintY != null && !double.IsNaN(constraintY.Min) && (float.IsNaN(constraintY.Max) || constraintY.Min < constraintY.Max);
			var useMaxConstraint = constraintY != null && !double.IsNaN(constraintY.Max) && (float.IsNaN(constraintY.Min) || constraintY.Min < constraintY.Max);
			var useConstraints = useMinConstraint || useMaxConstraint;

			foreach (var originalData in dataList)
			{
				var fixedData = originalData;

				if (fixedData != null)
				{
					if (useConstraints)
					{
						// A series not overlapping the Y window is left unfiltered and adds its
						// full X extent.
						if ((!useMinConstraint || constraintY!.Min < fixedData.Maximum.Y) && (!useMaxConstraint || constraintY!.Max > fixedData.Minimum.Y))
						{
							fixedData = new UIChartPointsDataLightweight(fixedData.GetValidData(false).Where(point =>
							{
								if ((useMinConstraint && constraintY?.Min != null && point.Y.Compare(constraintY.Min) < 0) || (useMaxConstraint && constraintY?.Max != null && point.Y.Compare(constraintY.Max) > 0))
								{
									return false;
								}

								return true;
							}).ToList());
						}
					}

					minX = Math.Min(fixedData.Minimum.X, minX);
					maxX = Math.Max(fixedData.Maximum.X, maxX);
				}
			}

			return minX.Compare(maxX) >= 0 ? UIChartMinMax.Empty : new UIChartMinMax(minX, maxX);
		}

		/// <summary>
		/// Calculates the y-axis range based on a list of <see cref="IUIChartPointsData"/>.
		/// </summary>
		/// <param name="dataList">The <see cref="IUIChartPointsData"/> values.</param>
		/// <param name="constraintX">The minimun and maximum values for the x-axis to be considered on bounding box calculation.</param>
		/// <returns>A <see cref="UIChartMinMax"/> with the minimum and maximum y value.</returns>
		public static UIChartMinMax CalculateMinMaxY(this IList<IUIChartPointsData> dataList, UIChartMinMax? constraintX = null)
		{
			// Mirror of CalculateMinMaxX: it computes the Y range, counting only points whose X
			// lies inside constraintX. Series outside that window are left unfiltered, and a flat
			// or missing range gives Empty.
			float minY = float.MaxValue, maxY = float.MinValue;
			var useMinConstraint = constraintX != null && !double.IsNaN(constraintX.Min) && (float.IsNaN(constraintX.Max) || constraintX.Min < constraintX.Max);
			var useMaxConstraint = constraintX != null && !double.IsNaN(constraintX.Max) && (float.IsNaN(constraintX.Min) || constraintX.Min < constraintX.Max);
			var useConstraints = useMinConstraint || useMaxConstraint;

			for (var i = 0; i < dataList.Count; i++)
			{
				var fixedData = dataList[i];

				if (fixedData != null)
				{
					if (useConstraints)
					{
						if ((!useMinConstraint || constraintX!.Min < fixedData.Maximum.X) && (!useMaxConstraint || constraintX!.Max > fixedData.Minimum.X))
						{
							fixedData = new UIChartPointsDataLightweight(fixedData.GetValidData(false).Where(point =>
							{
								if ((useMinConstraint && constraintX?.Min != null && point.X.Compare(constraintX.Min) < 0) || (useMaxConstraint && constraintX?.Max != null && point.X.Compare(constraintX.Max) > 0))
								{
									return false;
								}

								return true;
							}).ToList());
						}
					}

					minY = Math.Min(fixedData.Minimum.Y, minY);
					maxY = Math.Max(fixedData.Maximum.Y, maxY);
				}
			}

			return minY.Compare(maxY) >= 0 ? UIChartMinMax.Empty : new UIChartMinMax(minY, maxY);
		}

		/// <summary>
		/// Fit a list of <see cref="IUIChartPointsData"/> inside a specific size.
		/// </summary>
		/// <param name="dataList">The <see cref="IUIChartPointsData"/> to be fitted.</param>
		/// <param name="size">The expected size.</param>
		/// <param name="minX">The minimum value to be considered on X axis.</param>
		/// <param name="minY">The minimum value to be considered on Y axis.</param>
		/// <param name="maxX">The maximum value to be considered on X axis.</param>
		/// <param name="maxY">The maximum value to be considered on Y axis.</param>
		/// <param name="preserveProportionsType">Define if the proportions will be preserved. If <c>null</c> the proportions are not preserved, if <c>true</c> the smalles proportion is used and if <c>false</c> the larger proportion is used.</param>
		/// <param name="translate">Define a new position to be used as (0, 0) position.</param>
		/// <returns>A new version of the <see cref="IUIChartPointsData"/> fitted inside the expected size.</returns>
		public static IList<IUIChartPointsData> FitToSize(this IList<IUIChartPointsData> dataList, Vector2 size, float minX = float.NaN, float minY = float.NaN, float maxX = float.NaN, float maxY = float.NaN, bool? preserveProportionsType = null, Vector2? translate = null)
		{
			// NaN bounds default to the data's own bounds, and the fitting info is discarded.
			return dataList.FitToSizeInt(size, minX, minY, maxX, maxY, preserveProportionsType, translate, out _);
		}

		/// <summary>
		/// Adds points at the ends of a series that drop onto a baseline at offset. The baseline is
		/// x = offset when isVertical is set, and y = offset otherwise. An end gets a point only
		/// when offset lies on the same side of that end as it does of the series' midline. For
		/// example, with Y between 10 and 30 (midline 20) and offset 0, first y 12 and last y 25
		/// both gain a point at y = 0.
		/// </summary>
		public static IUIChartPointsDataReadOnly? ExtendToFillArea(this IUIChartPointsDataReadOnly? data, float offset, bool isVertical = false)
		{
			if (data is null)
			{
				return null;
			}

			var count = data.RawData.Count;

			// No raw points returns the same instance. No valid points returns an empty series of
			// the same class, Id and Type.
			if (count == 0)
			{
				return data;
			}

			var validPoints = data.GetValidData(false);

			if (validPoints.Count == 0)
			{
				if (data is UIChartPointsDataLightweight)
				{
					return new UIChartPointsDataLightweight(data.Id, data.Type);
				}

				return new UIChartPointsData(data.Id, data.Type);
			}

			// Offset is checked only after the empty cases, so a NaN offset on a series without
			// points does not throw.
			if (float.IsNaN(offset) || float.IsInfinity(offset))
			{
				throw new ArgumentOutOfRangeException($"{nameof(offset)} should be a valid float value.");
			}

			var result = validPoints.ToList();

			if (isVertical)
			{
				var compare = offset.Compare((data.Maximum.X + data.Minimum.X) / 2f);
				// An offset exactly on the midline adds no points.
				if (compare != 0)
				{
					// The end is inserted before the start. Inserting at 0 first would shift the
					// elements, and validPoints.Count would no longer mark the end.
					if (offset.Compare(validPoints[^1].X) == compare)
					{
						result.InsertPtToLineOrCurve(validPoints.Count, data.Type, new UIChartPoint(offset, validPoints[^1].Y));
					}

					if (offset.Compare(validPoints[0].X) == compare)
					{
						result.InsertPtToLineOrCurve(0, data.Type, new UIChartPoint(offset, validPoints[0].Y));
					}
				}
			}
			else
			{
				var compare = offset.Compare((data.Maximum.Y + data.Minimum.Y) / 2f);
				if (compare != 0)
				{
					if (offset.Compare(validPoints[^1].Y) == compare)
					{
						result.InsertPtToLineOrCurve(validPoints.Count, data.Type, new UIChartPoint(validPoints[^1].X, offset));
					}

					if (offset.Compare(validPoints[0].Y) == compare)
					{
						result.InsertPtToLineOrCurve(0, data.Type, new UIChartPoint(validPoints[0].X, offset));
					}
				}
			}

			// The result holds only the valid points plus the added ones, and it keeps the input's
			// lightweight or full class.
			if (data is UIChartPointsDataLightweight)
			{
				return new UIChartPointsDataLightweight(result, data.Id, data.Type);
			}

			return new UIChartPointsData(result, data.Id, data.Type);
		}

        #region Properties

	    /// <summary>
	    /// Group key for series that no axis lists. Its empty Id list and Undefined ranges mean no
	    /// fixed range and no viewport. CalculateMinAndMax looks it up through this same instance.
	    /// </summary>
	    private static readonly Quad<IEnumerable<Guid>?, UIChartMinMax, UIChartMinMax, EUIChartAxisDataType> _NoAxis = new (Array.Empty<Guid>(), UIChartMinMax.Undefined, UIChartMinMax.Undefined, EUIChartAxisDataType.Linear);

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on gray scale series/>.
		/// </summary>
		public static IUIChartSeriesColor GraySeriesColor => _GraySeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.GS_90), new UIColorData(EUIColors.GS_70));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on blue scale series/>.
		/// </summary>
		public static IUIChartSeriesColor BlueSeriesColor => _BlueSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.SC_B_110), new UIColorData(EUIColors.SC_B_90));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on yellow scale series/>.
		/// </summary>
		public static IUIChartSeriesColor YellowSeriesColor => _YellowSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.SC_Y_110), new UIColorData(EUIColors.SC_Y_100));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on orange scale series/>.
		/// </summary>
		public static IUIChartSeriesColor OrangeSeriesColor => _OrangeSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.SC_O_90), new UIColorData(EUIColors.SC_O_90));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on turquoise scale series/>.
		/// </summary>
		public static IUIChartSeriesColor TurquoiseSeriesColor => _TurquoiseSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.AC_T_110), new UIColorData(EUIColors.AC_T_110));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on clear green scale series/>.
		/// </summary>
		public static IUIChartSeriesColor ClearGreenSeriesColor => _ClearGreenSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.AC_CG_110), new UIColorData(EUIColors.AC_CG_110));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on brown scale series/>.
		/// </summary>
		public static IUIChartSeriesColor BrownSeriesColor => _BrownSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.AC_BR_90), new UIColorData(EUIColors.AC_BR_90));

		/// <summary>
		/// Gets the <see cref="IUIChartSeriesColor"/> used on dirty blue scale series/>.
		/// </summary>
		public static IUIChartSeriesColor DirtyBlueSeriesColor => _DirtyBlueSeriesColor ??= new UIChartSeriesColor(new UIColorData(EUIColors.AC_DB_110), new UIColorData(EUIColors.AC_DB_90));

		#endregion

		#region Variables

		/// <summary>
		/// These caches stay null until the matching colour property is first read. After that,
		/// reads return the stored instance.
		/// </summary>
		private static IUIChartSeriesColor? _GraySeriesColor = null;
		private static IUIChartSeriesColor? _BlueSeriesColor = null;
		private static IUIChartSeriesColor? _YellowSeriesColor = null;
		private static IUIChartSeriesColor? _OrangeSeriesColor = null;
		private static IUIChartSeriesColor? _TurquoiseSeriesColor = null;
		private static IUIChartSeriesColor? _ClearGreenSeriesColor = null;
		private static IUIChartSeriesColor? _BrownSeriesColor = null;
		private static IUIChartSeriesColor? _DirtyBlueSeriesColor = null;
		private static IReadOnlyList<IUIChartSeriesColor>? _DefaultSeriesColors = null;

		#endregion
	}
}
