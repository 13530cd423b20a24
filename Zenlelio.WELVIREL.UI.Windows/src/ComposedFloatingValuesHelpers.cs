using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Helper class for all composed floating point values
    /// The most of the data structures used in the BOI only use one float value or several integers
    /// but some of them specified in WPF are using floats and therefore needs to be treated in a special way
    /// </summary>
    public static class ComposedFloatingValuesHelpers
    {
        #region methods

        /// <summary>
        /// Compare two nullable Point objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Point? x, Point? y)
        {
            // Exact equality returns true at once, and this covers both values being null. Only
            // unequal pairs go on to the tolerant compare.
            if (x.Equals(y) == false)
            {
                // Exactly one null is never equal, so a null and a point at the origin are treated
                // as different values.
                if (x.HasValue && y.HasValue)
                {
                    // Each component is compared through DoubleFloatHelpers.Compare, so small
                    // rounding differences can still count as equal when Compare returns 0 for
                    // them.
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            return true;
                        }
                    }
                }
                // This is reached when one side is null or any component differs beyond what
                // Compare accepts.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Vector objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Vector? x, Vector? y)
        {
            // The nullable check runs first, as for Point: equal values or two nulls return true
            // without any per-component compare.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Size objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Size? x, Size? y)
        {
            // Width and Height are compared the same way as X and Y for points. Size.Empty is
            // matched only by the exact-equality check, which compares its infinite fields.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.Width, y.Value.Width) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Height, y.Value.Height) == 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Point3D objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Point3D? x, Point3D? y)
        {
            // The three-dimensional point follows the same pattern as Point, adding Z as the last
            // component that must match.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.Z, y.Value.Z) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Vector3D objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Vector3D? x, Vector3D? y)
        {
            // Vector3D uses the same rule as Point3D; only the component names differ.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.Z, y.Value.Z) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Quaternion objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Quaternion? x, Quaternion? y)
        {
            // All four components, including W, must match. A quaternion and its negation stand
            // for the same rotation yet still compare unequal here.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.Z, y.Value.Z) == 0)
                            {
                                if (DoubleFloatHelpers.Compare(x.Value.W, y.Value.W) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Thickness objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Thickness? x, Thickness? y)
        {
            // Left and Right are checked before Top and Bottom. The order only decides where
            // checking stops early and does not change the result.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.Left, y.Value.Left) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Right, y.Value.Right) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.Top, y.Value.Top) == 0)
                            {
                                if (DoubleFloatHelpers.Compare(x.Value.Bottom, y.Value.Bottom) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable Rect objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(Rect? x, Rect? y)
        {
            // Rect is compared by position and size, not by corner coordinates, so all four stored
            // values must match.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.X, y.Value.X) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.Y, y.Value.Y) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.Width, y.Value.Width) == 0)
                            {
                                if (DoubleFloatHelpers.Compare(x.Value.Height, y.Value.Height) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare two nullable CornerRadius objects by comparing every single value type(composed floating values are compared with Compare(this.LValue, this.RValue) == 0 )
        /// needed because of nullable usage, else Struct object.Equals would have been used.
        /// </summary>
        /// <returns>Returns true if they are the same, otherwise false. False is also returned if one object is null, but the other not.</returns>
        public static bool Equals(CornerRadius? x, CornerRadius? y)
        {
            // Corners are checked clockwise from the top left, and every corner radius must match
            // for the result to be true.
            if (x.Equals(y) == false)
            {
                if (x.HasValue && y.HasValue)
                {
                    if (DoubleFloatHelpers.Compare(x.Value.TopLeft, y.Value.TopLeft) == 0)
                    {
                        if (DoubleFloatHelpers.Compare(x.Value.TopRight, y.Value.TopRight) == 0)
                        {
                            if (DoubleFloatHelpers.Compare(x.Value.BottomRight, y.Value.BottomRight) == 0)
                            {
                                if (DoubleFloatHelpers.Compare(x.Value.BottomLeft, y.Value.BottomLeft) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        #endregion methods
    }
}
