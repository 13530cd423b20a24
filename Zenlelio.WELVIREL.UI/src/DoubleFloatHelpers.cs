using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using JetBrains.Annotations;

using Zenlelio.WELVIREL.UI.Charts;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// A helper class that provides function for comparing and testing for equality user for double or float values.
    /// </summary>
    public static class DoubleFloatHelpers
    {
        #region Public Constants

        /// <summary>
        /// The eps for double values.
        /// </summary>
        public const double DoubleEps = 0.00000000000000022204460492503130808472633361816406;

        /// <summary>
        /// The eps for float values.
        /// </summary>
        public const float FloatEps = 0.00000006175494550412411455677109966916872178382220864295959472656250f;

        #endregion Public Constants

        #region Private Static Fields

        [NotNull]
        private static IEqualityComparer _EqualityComparer;

        [NotNull]
        private static IEqualityComparer<decimal> _DecimalEqualityComparer;

        [NotNull]
        private static IEqualityComparer<double> _DoubleEqualityComparer;

        [NotNull]
        private static IEqualityComparer<float> _FloatEqualityComparer;

        #endregion Private Static Fields

        #region Public Static Methods and Operators

        /// <summary>
        /// Compares two decimal values.
        /// </summary>
        /// <param name="x">The <see cref="decimal"/> value to compare.</param>
        /// <param name="y">The <see cref="decimal"/> value to compare.</param>
        /// <returns>
        ///     <c>-1</c> if <paramref name="x"/> less than <paramref name="y"/>.
        ///     <c>+1</c> if <paramref name="x"/> greater than <paramref name="y"/>.
        ///     <c>0</c> if <paramref name="x"/> is equal to <paramref name="y"/>.
        /// </returns>
        public static int Compare(decimal x, decimal y)
        {
            return Decimal.Compare(x, y);
        }

        /// <summary>
        /// Compares two double values.
        /// </summary>
        /// <param name="x">The <see cref="double"/> value to compare.</param>
        /// <param name="y">The <see cref="double"/> value to compare.</param>
        /// <returns>
        ///     <c>-1</c> if <paramref name="x"/> less than <paramref name="y"/>.
        ///     <c>+1</c> if <paramref name="x"/> greater than <paramref name="y"/>.
        ///     <c>0</c> if <paramref name="x"/> is equal to <paramref name="y"/>.
        /// </returns>
        public static int Compare(this double x, double y)
        {
            // Boxes both values and uses Double.Equals, so two NaNs count as equal here and return
            // 0 before the NaN ordering below applies.
            if (object.Equals(x, y))
            {
                return 0;
            }

            // NaN sorts below every other value, matching the ordering used by Double.CompareTo,
            // so sorts stay consistent when NaN is present.
            if (Double.IsNaN(x))
            {
                return -1;
            }

            if (Double.IsNaN(y))
            {
                return 1;
            }

            // The tolerance grows with the magnitudes, and the constant 10 keeps it non-zero near
            // zero. For x = 1 and y = 1 + 1e-16 it is (1 + 1 + 10) * DoubleEps, about 2.7e-15, so
            // the pair compares equal.
            var diff = (Math.Abs(x) + Math.Abs(y) + 10.0) * DoubleEps;
            var delta = x - y;

            // Strict bounds on both sides, so a delta exactly equal to the tolerance is not equal.
            // An infinite input makes the tolerance infinite, but the delta is then infinite or
            // NaN and never lies strictly inside it.
            if ((-diff < delta) && (diff > delta))
            {
                return 0;
            }

            // Only reached when the values differ by more than the tolerance, so plain ordering is
            // enough.
            return x < y ? -1 : 1;
        }

        /// <summary>
        /// Compares two float values.
        /// </summary>
        /// <param name="x">The <see cref="float"/> value to compare.</param>
        /// <param name="y">The <see cref="float"/> value to compare.</param>
        /// <returns>
        ///     <c>-1</c> if <paramref name="x"/> less than <paramref name="y"/>.
        ///     <c>+1</c> if <paramref name="x"/> greater than <paramref name="y"/>.
        ///     <c>0</c> if <paramref name="x"/> is equal to <paramref name="y"/>.
        /// </returns>
        public static int Compare(this float x, float y)
        {
            // Boxes both values and uses Single.Equals, so two NaNs count as equal here and return
            // 0.
            if (object.Equals(x, y))
            {
                return 0;
            }

            // The float widens to double, so this is the same NaN test as for single-precision
            // values.
            if (Double.IsNaN(x))
            {
                return -1;
            }

            if (Double.IsNaN(y))
            {
                return 1;
            }

            // This is the same relative tolerance as the double overload, scaled by FloatEps and
            // computed in float arithmetic.
            var diff = (Math.Abs(x) + Math.Abs(y) + 10f) * FloatEps;
            var delta = x - y;

            if ((-diff < delta) && (diff > delta))
            {
                return 0;
            }

            return x < y ? -1 : 1;
        }

        /// <summary>
        /// Performs a comparison between to arbitrary objects of type <see cref="object"/> containing decimals or doubles or floats.
        /// </summary>
        /// <param name="x">The <see cref="object"/> to compare.</param>
        /// <param name="y">The <see cref="object"/> to compare.</param>
        /// <exception cref="System.ArgumentException">If one of the objects are not comparable.</exception>
        /// <returns>
        ///     <c>-1</c> if <paramref name="x"/> less than <paramref name="y"/>.
        ///     <c>+1</c> if <paramref name="x"/> greater than <paramref name="y"/>.
        ///     <c>0</c> if <paramref name="x"/> is equal to <paramref name="y"/>.
        /// </returns>
        public static int Compare(object x, object y)
        {
            // This resolves to object.Equals, not to the numeric overloads, so it only catches
            // identical boxed values or two nulls.
            if (Equals(x, y))
            {
                return 0;
            }

            // Null sorts before any non-null value.
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Mixed decimal, double and float operands are compared as decimal. A NaN, an infinity
            // or a double outside the decimal range is compared as double instead.
            decimal? xDecimal = !FitsDecimal(x) ? default(decimal?) : x is decimal ? (decimal)x : (x is double ? (decimal)(double)x : x is float ? (decimal)(float)x : default(decimal?));
            decimal? yDecimal = !FitsDecimal(y) ? default(decimal?) : y is decimal ? (decimal)y : (y is double ? (decimal)(double)y : y is float ? (decimal)(float)y : default(decimal?));

            if (xDecimal != null && yDecimal != null)
            {
                // Calls the exact decimal overload, so no tolerance applies on this path.
                return Compare(xDecimal.Value, yDecimal.Value);
            }

            if ((xDecimal != null || x is double || x is float) && (yDecimal != null || y is double || y is float))
            {
                return Compare(Convert.ToDouble(x, CultureInfo.InvariantCulture), Convert.ToDouble(y, CultureInfo.InvariantCulture));
            }

            // Reached when at least one side is not one of the three numeric types. The object's
            // own CompareTo may throw if it does not accept the other type.
            if (x is IComparable xComparable)
            {
                return xComparable.CompareTo(y);
            }

            if (y is IComparable yComparable)
            {
                // The result is not negated, so with the arguments swapped the sign is from y's
                // point of view.
                return yComparable.CompareTo(x);
            }

            throw new ArgumentException(String.Format("Can not compare {0} and {1}.", x, y));
        }

        private static bool FitsDecimal(object value)
        {
            if (!(value is double) && !(value is float))
            {
                return true;
            }

            double d = value is double ? (double)value : (float)value;
            return d > (double)Decimal.MinValue && d < (double)Decimal.MaxValue;
        }

        /// <summary>
        /// Tests two decimals for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The decimal value to test.</param>
        /// <param name="y">The decimal value to test.</param>
        public static bool Equals(decimal x, decimal y)
        {
            return Decimal.Equals(x, y);
        }

        /// <summary>
        /// Tests two doubles for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The double value to test.</param>
        /// <param name="y">The double value to test.</param>
        public static bool Equals(double x, double y)
        {
            // object.Equals makes NaN equal to NaN. Otherwise the tolerance comparison decides.
            return object.Equals(x, y) || Compare(x, y) == 0;
        }

        /// <summary>
        /// Tests two floats for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The double value to test.</param>
        /// <param name="y">The double value to test.</param>
        public static bool Equals(float x, float y)
        {
            return object.Equals(x, y) || Compare(x, y) == 0;
        }

        /// <summary>
        /// Tests two vectors for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The vector value to test.</param>
        /// <param name="y">The vector value to test.</param>
        public static bool Equals(Vector2? x, Vector2? y)
        {
            // Two nulls are equal, and a null never equals a value. Components are compared one by
            // one with the float tolerance.
            return object.Equals(x, y) ||
                   x.HasValue && y.HasValue &&
                   Compare(x.Value.X, y.Value.X) == 0 &&
                   Compare(x.Value.Y, y.Value.Y) == 0;
        }

        /// <summary>
        /// Tests two vectors for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The vector value to test.</param>
        /// <param name="y">The vector value to test.</param>
        public static bool Equals(Vector3? x, Vector3? y)
        {
            return object.Equals(x, y) ||
                   x.HasValue && y.HasValue &&
                   Compare(x.Value.X, y.Value.X) == 0 &&
                   Compare(x.Value.Y, y.Value.Y) == 0 &&
                   Compare(x.Value.Z, y.Value.Z) == 0;
        }

        /// <summary>
        /// Tests two vectors for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The vector value to test.</param>
        /// <param name="y">The vector value to test.</param>
        public static bool Equals(Vector4? x, Vector4? y)
        {
            return object.Equals(x, y) ||
                   x.HasValue && y.HasValue &&
                   Compare(x.Value.X, y.Value.X) == 0 &&
                   Compare(x.Value.Y, y.Value.Y) == 0 &&
                   Compare(x.Value.Z, y.Value.Z) == 0 &&
                   Compare(x.Value.W, y.Value.W) == 0;
        }

        /// <summary>
        /// Tests two quaternions for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The quaternion value to test.</param>
        /// <param name="y">The quaternion value to test.</param>
        public static bool Equals(Quaternion? x, Quaternion? y)
        {
            return object.Equals(x, y) ||
                   x.HasValue && y.HasValue &&
                   Compare(x.Value.X, y.Value.X) == 0 &&
                   Compare(x.Value.Y, y.Value.Y) == 0 &&
                   Compare(x.Value.Z, y.Value.Z) == 0 &&
                   Compare(x.Value.W, y.Value.W) == 0;
        }

        /// <summary>
        /// Tests two UI chart points for equality. Returns <c>true</c> if <paramref name="x"/> and <paramref name="y"/> represent the same value. Returns <c>false</c> otherwise.
        /// </summary>
        /// <param name="x">The UI chart points to test.</param>
        /// <param name="y">The UI chart points to test.</param>
        public static bool Equals(UIChartPoint x, UIChartPoint y)
        {
            // Equality is decided only by the point's Vector member; any other members of the
            // point are ignored.
            return Equals(x.Vector, y.Vector);
        }

        /// <summary>
        /// Creates an <see cref="IComparer"/> instance that compares two arbitrary objects containing decimals or doubles or floats. May throw exceptions at runtime in case of objects are of not a supported type.
        /// </summary>
        /// <param name="isAscending">Value indicating whether the comparer defines and ascending order or a descending one.</param>
        public static IComparer CreateComparer(bool isAscending = true)
        {
            // A new instance is returned on every call because the comparer carries a sort
            // direction. The equality comparers below are cached instead.
            return new Comparer(isAscending);
        }

        /// <summary>
        /// Creates an <see cref="IComparer{Decimal}"/> instance that compares two decimal values in either ascending or descending order.
        /// </summary>
        /// <param name="isAscending">Value indicating whether the comparer defines and ascending order or a descending one.</param>
        public static IComparer<decimal> CreateDecimalComparer(bool isAscending = true)
        {
            return new DecimalComparer(isAscending);
        }

        /// <summary>
        /// Creates an <see cref="IComparer{Double}"/> instance that compares two double values in either ascending or descending order.
        /// </summary>
        /// <param name="isAscending">Value indicating whether the comparer defines and ascending order or a descending one.</param>
        public static IComparer<double> CreateDoubleComparer(bool isAscending = true)
        {
            return new DoubleComparer(isAscending);
        }

        /// <summary>
        /// Creates an <see cref="IComparer{Float}"/> instance that compares two float values in either ascending or descending order.
        /// </summary>
        /// <param name="isAscending">Value indicating whether the comparer defines and ascending order or a descending one.</param>
        public static IComparer<float> CreateFloatComparer(bool isAscending = true)
        {
            return new FloatComparer(isAscending);
        }

        /// <summary>
        /// Creates an <see cref="IEqualityComparer"/> instance that compares two arbitrary values.
        /// </summary>
        public static IEqualityComparer CreateEqualityComparer()
        {
            // This is a lazy singleton with no lock. A race at most creates a spare instance, and
            // all instances behave the same.
            return _EqualityComparer ?? (_EqualityComparer = new EqualityComparer());
        }

        /// <summary>
        /// Creates an <see cref="IEqualityComparer{Decimal}"/> instance that compares two decimal values.
        /// </summary>
        public static IEqualityComparer<decimal> CreateDecimalEqualityComparer()
        {
            return _DecimalEqualityComparer ?? (_DecimalEqualityComparer = new DecimalEqualityComparer());
        }

        /// <summary>
        /// Creates an <see cref="IEqualityComparer{Double}"/> instance that compares two double values.
        /// </summary>
        public static IEqualityComparer<double> CreateDoubleEqualityComparer()
        {
            return _DoubleEqualityComparer ?? (_DoubleEqualityComparer = new DoubleEqualityComparer());
        }

        /// <summary>
        /// Creates an <see cref="IEqualityComparer{Float}"/> instance that compares two float values.
        /// </summary>
        public static IEqualityComparer<float> CreateFloatEqualityComparer()
        {
            return _FloatEqualityComparer ?? (_FloatEqualityComparer = new FloatEqualityComparer());
        }

        /// <summary>
        /// Gets the number of digits after the decimal point of the given value.
        /// </summary>
        /// <param name="value">An decimal value to get the mantissa length for,.</param>
        /// <returns>The number of digits after the decimal point of the given <paramref name="value" />.</returns>
        public static int GetMantissaLength(decimal value)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Only the first character of the culture's separator is used, so a multi-character
            // separator splits at the wrong place.
            char decimalSeparator = culture.NumberFormat.NumberDecimalSeparator.ToCharArray(0, 1)[0];
            // Uses the general format, so a value with trailing zeros such as 1.500m keeps them
            // and gives 3.
            string[] results = value.ToString(CultureInfo.CurrentCulture).Split(decimalSeparator);
            return results.Length <= 1 ? 0 : results[1].Length;
        }

        /// <summary>
        /// Gets the number of digits after the decimal point of the given value.
        /// </summary>
        /// <param name="value">An double value to get the mantissa length for,.</param>
        /// <returns>The number of digits after the decimal point of the given <paramref name="value" />.</returns>
        public static int GetMantissaLength(double value)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            char decimalSeparator = culture.NumberFormat.NumberDecimalSeparator.ToCharArray(0, 1)[0];
            // The default double format may use exponent notation, for example 1E-05, which has no
            // separator and gives 0.
            string[] results = value.ToString(CultureInfo.CurrentCulture).Split(decimalSeparator);
            return results.Length <= 1 ? 0 : results[1].Length;
        }

        /// <summary>
        /// Gets the number of digits after the decimal point of the given value.
        /// </summary>
        /// <param name="value">An float value to get the mantissa length for,.</param>
        /// <returns>The number of digits after the decimal point of the given <paramref name="value" />.</returns>
        public static int GetMantissaLength(float value)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            char[] decimalSeparator = culture.NumberFormat.NumberDecimalSeparator.ToCharArray(0, 1);
            // The float default format has the same exponent notation case as the double overload.
            string[] results = value.ToString(CultureInfo.CurrentCulture).Split(decimalSeparator);
            return results.Length <= 1 ? 0 : results[1].Length;
        }

        #endregion Public Static Methods and Operators

        #region Private Types

        private class Comparer : IComparer
        {
            private readonly bool _IsAscending;

            public Comparer(bool isAscending)
            {
                _IsAscending = isAscending;
            }

            /// <summary>
            /// Dynamic dispatch picks the Compare overload from the runtime types. Descending order
            /// is made by swapping the arguments, not by negating the result.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                return _IsAscending ? Compare((dynamic)x, (dynamic)y) : Compare((dynamic)y, (dynamic)x);
            }
        }

        /// <summary>
        /// DecimalComparer, DoubleComparer and FloatComparer sort descending by swapping the
        /// arguments.
        /// </summary>
        private class DecimalComparer : IComparer<decimal>
        {
            private readonly bool _IsAscending;

            public DecimalComparer(bool isAscending)
            {
                _IsAscending = isAscending;
            }

            int IComparer<decimal>.Compare(decimal x, decimal y)
            {
                return _IsAscending ? Compare(x, y) : Compare(y, x);
            }
        }

        private class DoubleComparer : IComparer<double>
        {
            private readonly bool _IsAscending;

            public DoubleComparer(bool isAscending)
            {
                _IsAscending = isAscending;
            }

            int IComparer<double>.Compare(double x, double y)
            {
                return _IsAscending ? Compare(x, y) : Compare(y, x);
            }
        }

        private class FloatComparer : IComparer<float>
        {
            private readonly bool _IsAscending;

            public FloatComparer(bool isAscending)
            {
                _IsAscending = isAscending;
            }

            int IComparer<float>.Compare(float x, float y)
            {
                return _IsAscending ? Compare(x, y) : Compare(y, x);
            }
        }

        private class EqualityComparer : IEqualityComparer
        {
            bool IEqualityComparer.Equals(object x, object y)
            {
                // Dynamic dispatch selects the matching Equals overload at runtime. Mixed or
                // unsupported types may end up at object.Equals, or fail to bind.
                return DoubleFloatHelpers.Equals((dynamic)x, (dynamic)y);
            }

            int IEqualityComparer.GetHashCode(object obj)
            {
                // Uses the exact hash while Equals uses a tolerance, so values that compare equal
                // can have different hashes and may miss each other in hash-based lookups.
                return obj == null ? 0 : obj.GetHashCode();
            }
        }

        private class DecimalEqualityComparer : IEqualityComparer<decimal>
        {
            bool IEqualityComparer<decimal>.Equals(decimal x, decimal y)
            {
                return DoubleFloatHelpers.Equals(x, y);
            }

            int IEqualityComparer<decimal>.GetHashCode(decimal obj)
            {
                return obj.GetHashCode();
            }
        }

        private class DoubleEqualityComparer : IEqualityComparer<double>
        {
            bool IEqualityComparer<double>.Equals(double x, double y)
            {
                return DoubleFloatHelpers.Equals(x, y);
            }

            int IEqualityComparer<double>.GetHashCode(double obj)
            {
                // Hashes the exact bits, so nearly equal doubles that Equals accepts may still
                // fall into different buckets.
                return obj.GetHashCode();
            }
        }

        private class FloatEqualityComparer : IEqualityComparer<float>
        {
            bool IEqualityComparer<float>.Equals(float x, float y)
            {
                return DoubleFloatHelpers.Equals(x, y);
            }

            int IEqualityComparer<float>.GetHashCode(float obj)
            {
                return obj.GetHashCode();
            }
        }

        #endregion Private Types
    }
}
