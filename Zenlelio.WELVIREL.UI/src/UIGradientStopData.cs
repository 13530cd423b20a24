/*
 * Immutable pairing of a colour and an offset that forms one stop of a gradient brush, with value
 * equality.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
	public struct UIGradientStopData : IEquatable<UIGradientStopData>
	{
		public UIColorData Color { get; }
		public double Offset { get; }

		public UIGradientStopData(UIColorData color, double offset)
		{
			Color = color;
			Offset = offset;
		}

		public static bool operator ==(UIGradientStopData c1, UIGradientStopData c2)
		{
			return c1.Equals(c2);
		}

		public static bool operator !=(UIGradientStopData c1, UIGradientStopData c2)
		{
			return !(c1 == c2);
		}

		public bool Equals(UIGradientStopData other)
		{
			// Colours are compared with their == operator, and offsets within 0.000001 count as
			// equal.
			return other.Color == Color && Math.Abs(other.Offset - Offset) < 0.000001;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// Any object that is not a UIGradientStopData returns false.
			return obj is UIGradientStopData && Equals((UIGradientStopData)obj);
		}

		public override int GetHashCode()
		{
			return ClassHelpers.GetHashCode(Color, Offset);
		}
	}
}
