/*
 * Adds a sequence of gradient stops to a brush and includes them, in order, in equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
	public abstract class UIGradientBrushData : UIBrushData
	{
		public IEnumerable<UIGradientStopData> GradientStops { get; }

		protected UIGradientBrushData(IEnumerable<UIGradientStopData> gradientStops, double opacity = 1d)
			: base(opacity)
		{
			GradientStops = gradientStops;
		}

		public override bool Equals(UIBrushData other)
		{
			// A brush that is not a gradient brush is never equal, even with the same opacity.
			if (!(other is UIGradientBrushData gradientBrushData))
			{
				return false;
			}

			// Stops match when both are the same reference, which includes both null, or when both
			// are non-null and hold equal stops in the same order. A null set never equals a
			// non-null one.
			return base.Equals(gradientBrushData)
				&& (ReferenceEquals(gradientBrushData.GradientStops, GradientStops)
					|| (gradientBrushData.GradientStops != null && GradientStops != null && gradientBrushData.GradientStops.SequenceEqual(GradientStops)));
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UIGradientBrushData);
		}

		public override int GetHashCode()
		{
			// Only Opacity is hashed, which stays consistent with Equals.
			return ClassHelpers.GetHashCode(Opacity);
		}
	}
}
