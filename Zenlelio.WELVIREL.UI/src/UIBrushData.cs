/*
 * Base for brush values; equality compares opacity with a small tolerance, and subclasses extend
 * Equals with their own data.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
	public abstract class UIBrushData : IEquatable<UIBrushData>
	{
		/// <summary>
		/// Both null, or the same instance, gives true; a null left side gives false; otherwise the
		/// left side's Equals decides.
		/// </summary>
		public static bool operator ==(UIBrushData c1, UIBrushData c2)
		{
			if (!ReferenceEquals(c1, c2))
			{
				if (ReferenceEquals(c1, null))
				{
					return false;
				}
				return c1.Equals(c2);
			}
			return true;
		}

		public static bool operator !=(UIBrushData c1, UIBrushData c2)
		{
			return !(c1 == c2);
		}

		public double Opacity { get; }

		protected UIBrushData(double opacity)
		{
			Opacity = opacity;
		}

		public virtual bool Equals(UIBrushData other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			// Opacities within 0.00001 count as equal, so 0.5 and 0.500005 match.
			return Math.Abs(Opacity - other.Opacity) < 0.00001;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UIBrushData);
		}

		public override int GetHashCode()
		{
			return ClassHelpers.GetHashCode(Opacity);
		}
	}
}
