/*
 * Linear gradient brush defined either by explicit stops or by a named gradient from EUIColors,
 * with StartPoint and EndPoint defaulting to (0, 0) and (1, 1). The constructors chain, so the
 * overloads that take points run the base setup first and then overwrite both points. Equality and
 * hashing add the named gradient and both points to the base brush data.
 */
using System;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
	public class UILinearGradientBrushData : UIGradientBrushData
	{
		public UIPointData StartPoint { get; } = UIPointData.Zeros;
		public UIPointData EndPoint { get; } = new UIPointData(1, 1);
		/// <summary>
		/// Stays null unless a named-gradient constructor set it.
		/// </summary>
		public EUIColors? Gradient { get; }

		public UILinearGradientBrushData(System.Collections.Generic.IEnumerable<UIGradientStopData> gradientStops, double opacity = 1d)
			: base(gradientStops, opacity)
		{

		}

		public UILinearGradientBrushData(System.Collections.Generic.IEnumerable<UIGradientStopData> gradientStops, UIPointData startPoint, UIPointData endPoint, double opacity = 1d)
			: this(gradientStops, opacity)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		/// <summary>
		/// Leaves GradientStops null and accepts only enum values whose names begin with a
		/// lowercase g; any other value throws ArgumentException.
		/// </summary>
		public UILinearGradientBrushData(EUIColors gradient, double opacity = 1d)
			: this(null, opacity)
		{
			if (!gradient.ToString().StartsWith("g"))
			{
				throw new ArgumentException("Only gradient EUIColors are allowed.");
			}
			Gradient = gradient;
		}

		public UILinearGradientBrushData(EUIColors gradient, UIPointData startPoint, UIPointData endPoint, double opacity = 1d)
			: this(gradient, opacity)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		public override bool Equals(UIBrushData other)
		{
			if (!(other is UILinearGradientBrushData linearGradient))
			{
				return false;
			}

			return base.Equals(linearGradient)
				&& linearGradient.Gradient == Gradient
				&& linearGradient.StartPoint == StartPoint
				&& linearGradient.EndPoint == EndPoint;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UILinearGradientBrushData);
		}

		public override int GetHashCode()
		{
			// Stops are not hashed, so brushes that differ only in their stops share a hash code;
			// Equals still tells them apart.
			return ClassHelpers.GetHashCode(Opacity, Gradient, StartPoint, EndPoint);
		}
	}
}
