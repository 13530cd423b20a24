/*
 * Immutable axis-aligned rectangle stored as one Vector4 holding x, y, width and height. Equality
 * and containment compare components through DoubleFloatHelpers.Compare, and the corner points are
 * built on first use and cached.
 */
using System;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public sealed class UIChartRect : IEquatable<UIChartRect>
    {
        #region Public static data members

        public static readonly UIChartRect Empty=new UIChartRect(Vector4.Zero);
        /// <summary>
        /// Undefined has a NaN origin and zero size, so IsEmpty is true for it.
        /// </summary>
        public static readonly UIChartRect Undefined=new UIChartRect(float.NaN, float.NaN, 0, 0);

        #endregion
        #region Internal data members

        internal readonly Vector4 Vector;

        #endregion
        #region Private data members

        private UIChartPoint _TopLeft;
        private UIChartPoint _BottomRight;

        #endregion
        #region Constructors

        public UIChartRect(float x, float y, float width, float height)
        {
            Vector=new Vector4(x, y, width, height);
        }

        /// <summary>
        /// Normalises any two opposite corners: (5, 1) and (2, 4) give x 2, y 1, width 3 and height
        /// 3.
        /// </summary>
        internal UIChartRect(Vector2 pt1, Vector2 pt2)
        {
            float x=Math.Min(pt1.X, pt2.X);
            float y=Math.Min(pt1.Y, pt2.Y);

            Vector=new Vector4(x, y, Math.Max(pt1.X, pt2.X)-x, Math.Max(pt1.Y, pt2.Y)-y);
        }

        internal UIChartRect(Vector4 xYWidthHeight)
        {
            Vector=xYWidthHeight;
        }

        #endregion
        #region Equality operators

        public static bool operator ==(UIChartRect a, UIChartRect b)
        {
            // Two nulls are equal, and a single null is unequal because Equals returns false for a
            // null argument.
            return ((object)(a ?? b) == null) || (a?.Equals(b)==true) || (b?.Equals(a)==true);
        }

        public static bool operator !=(UIChartRect a, UIChartRect b)
        {
            return !(a == b);
        }

        #endregion
        #region IEquatable<UIChartRect> Members

        public bool Equals([AllowNull] UIChartRect other)
        {
            if ((object)other == null)
                return false;

            if ((object)this == (object)other)
                return true;

            return (DoubleFloatHelpers.Compare(Vector.X, other.Vector.X)==0 &&
              DoubleFloatHelpers.Compare(Vector.Y, other.Vector.Y)==0 &&
              DoubleFloatHelpers.Compare(Vector.Z, other.Vector.Z)==0 &&
              DoubleFloatHelpers.Compare(Vector.W, other.Vector.W)==0);
        }

        #endregion
        #region Base overrides

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            // Requires the exact runtime type, then defers to the typed Equals.
            if (obj?.GetType() != GetType())
                return false;

            return Equals((UIChartRect)obj);
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Points on the edges count as inside, and a null point is never contained.
        /// </summary>
        public bool Contains(UIChartPoint pt)
        {
            return pt != null &&
              DoubleFloatHelpers.Compare(X, pt.X) <= 0 &&
              DoubleFloatHelpers.Compare(Y, pt.Y) <= 0 &&
              DoubleFloatHelpers.Compare(X+Width, pt.X) >= 0 &&
              DoubleFloatHelpers.Compare(Y+Height, pt.Y) >= 0;
        }

        public bool Contains(UIChartRect rect)
        {
            // Checking the two opposite corners is enough for an axis-aligned rectangle.
            return rect != null && Contains(rect.TopLeft) && Contains(rect.BottomRight);
        }

        #endregion
        #region Public properties

        public float X => Vector.X;
        public float Y => Vector.Y;
        public float Width => Vector.Z;
        public float Height => Vector.W;
        /// <summary>
        /// Caching is sound because Vector is readonly, so the corners never change.
        /// </summary>
        public UIChartPoint TopLeft => _TopLeft ?? (_TopLeft=new UIChartPoint(X, Y));
        public UIChartPoint BottomRight => _BottomRight ?? (_BottomRight=new UIChartPoint(X+Width, Y+Height));
        /// <summary>
        /// A width or height at or below this small positive limit, including zero or a negative
        /// value, makes the rectangle empty.
        /// </summary>
        public bool IsEmpty => Width <= 6.1754946e-08f || Height <= 6.1754946e-08f;

        #endregion
    }
}
