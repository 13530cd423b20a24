/*
 * Point and Vector convert one-to-one, and a Quaternion becomes a rotation Matrix3D; an identity
 * quaternion returns Matrix3D.Identity without a Rotate call.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class MathExtensions
    {
        internal static Matrix3D AsMatrix(this Quaternion q)
        {
            var m = Matrix3D.Identity;
            if (!q.IsIdentity)
            {
                m.Rotate(q);
            }
            return m;
        }

        internal static Vector ToVector(this Point p)
        {
            return new Vector(p.X, p.Y);
        }

        internal static Point ToPoint(this Vector v)
        {
            return new Point(v.X, v.Y);
        }
    }
}
