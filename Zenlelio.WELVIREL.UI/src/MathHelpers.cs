using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Provides some math helpers
    /// </summary>
    internal static class MathHelpers
    {
        /// <summary>
        /// Adds the value and converts the result into a raster.
        /// <code>baseValue</code> = 4.56789784, <code>valueToAdd</code> = 0.1, <code>precision</code> = <code>digits</code> = 4
        /// <code>(return)</code> = 4.6
        /// or expressed otherwise:
        /// <para><code>baseValue</code> = 4.56789784, <code>valueToAdd</code> = 0.001, <code>precision</code> = <code>digits</code> = 4 </para>
        /// <code>(return)</code> = 4.568
        /// </summary>
        /// <param name="baseValue">The base value.</param>
        /// <param name="valueToAdd">The value to add.</param>
        /// <param name="precision">The precision.</param>
        /// <returns></returns>
        public static double AddValueAsRaster(double baseValue, double valueToAdd, int precision)
        {
            // digits is capped at 6 and scales the nudge below; with precision 4 it is 4 and
            // epsilon is 10^-5 * 4 = 0.00004.
            var digits = Math.Min(precision, 6);
            // The nudge keeps a quotient such as 2.9999999 from flooring to 2 because of binary
            // error; its exponent never goes above -3.
            var epsilon = Math.Pow(10, -Math.Max(precision + 1, 3)) * digits;
            // double.Epsilon is the smallest positive double, so only zero or subnormal steps
            // return the base unchanged and avoid dividing by zero.
            if (Math.Abs(valueToAdd) < Math.Abs(double.Epsilon))
            {
                return baseValue;
            }

            // Snaps down to the step grid, then adds one step: 4.56789784 / 0.1 gives floor 45, so
            // 45 * 0.1 + 0.1 = 4.6.
            var nearestRasterNumber = Math.Floor(baseValue / valueToAdd + epsilon);

            return nearestRasterNumber * valueToAdd + valueToAdd;
        }

        /// <summary>
        /// Check if two circle are intersect
        /// </summary>
        /// <param name="c1">Center of the first circle</param>
        /// <param name="r1">Radius of the first circle</param>
        /// <param name="c2">Center of the second circle</param>
        /// <param name="r2">Radius of the second circle</param>
        /// <returns>If the two circle are intersect</returns>
        internal static bool AreCirclesIntersect(Vector2 c1, float r1, Vector2 c2, float r2) =>
            Vector2.Distance(c1, c2) <= Math.Abs(r1 + r2);

        /// <summary>
        /// Find the intersection between two  circle's center (P1, R1), (P2, R2)
        /// </summary>
        /// <param name="c1">Center of the first circle</param>
        /// <param name="r1">Radius of the first circle</param>
        /// <param name="c2">Center of the second circle</param>
        /// <param name="r2">Radius of the second circle</param>
        /// <returns>
        /// If the two circle are not intersect it's will return null
        /// If the two circle perfectly intersect it's will return NaN numbers
        /// else will return the x0, y0 of the first intersection point, and x1, y1 of the second intersection point.
        /// like: x0, y0, x1, y2
        /// </returns>
        internal static Vector4? GetCirclesIntersection(Vector2 c1, float r1, Vector2 c2, float r2)
        {
            var d = Vector2.Distance(c1, c2);
            // Separate circles give null; touching from outside (d equal to r1 + r2) goes on and
            // yields two equal points.
            if (d > r1 + r2)
            {
                return null;
            }

            var r = Math.Abs(r1 - r2);
            // Coincident circles, or one lying inside the other, give a NaN vector rather than
            // null, so callers must check for NaN as well as null.
            if (d < float.Epsilon && r < float.Epsilon || d < r)
            {
                return new Vector4(float.NaN, float.NaN, float.NaN, float.NaN);
            }

            var pow = r1 * r1;
            // a is the distance from c1 along the centre line to the chord; h is half the chord
            // length.
            var a = (pow - r2 * r2 + d * d) / (d + d);
            var h = (float)Math.Sqrt(pow - a * a);
            var t = c2 - c1;
            var p2 = new Vector2(c1.X + a * t.X / d, c1.Y + a * t.Y / d);
            // Packs both points as (x0, y0, x1, y1); the two differ only in the sign of the offset
            // perpendicular to c2 - c1.
            return new Vector4(p2.X + h * t.Y / d, p2.Y - h * t.X / d, p2.X - h * t.Y / d, p2.Y + h * t.X / d);
        }

        /// <summary>
        /// Returns a unit vector perpendicular to first-last (or to both legs through middle);
        /// calls .Value directly, so it throws if an intersection comes back null.
        /// </summary>
        internal static Vector2 GetClockwiseSegmentConvexPerpendicular(Vector2 first, Vector2 last,
            Vector2? middle = null)
        {
            Vector2 result;
            if (!middle.HasValue)
            {
                var distanceR = Vector2.Distance(last, first);
                // Two equal circles of radius |last - first| around the ends cross on the
                // perpendicular bisector, so their difference is perpendicular to the segment.
                var intersections = GetCirclesIntersection(first, distanceR, last, distanceR);
                result = Vector2.Normalize(new Vector2(intersections.Value.X, intersections.Value.Y) -
                                           new Vector2(intersections.Value.Z, intersections.Value.W));
            }
            else
            {
                var rFirst = Vector2.Distance(middle.Value, first);
                var rSecond = Vector2.Distance(last, middle.Value);
                // A middle point lying on either end has a zero-length leg, so the plain two-point
                // case is used instead.
                if (rFirst < double.Epsilon || rSecond < double.Epsilon)
                {
                    var distanceR = Vector2.Distance(last, first);
                    var intersections = GetCirclesIntersection(first, distanceR, last, distanceR);
                    result = Vector2.Normalize(new Vector2(intersections.Value.X, intersections.Value.Y) -
                                               new Vector2(intersections.Value.Z, intersections.Value.W));
                }
                else
                {
                    var intersections = GetCirclesIntersection(first, rFirst, middle.Value, rFirst);
                    var vec1 = new Vector2(intersections.Value.X, intersections.Value.Y) -
                               new Vector2(intersections.Value.Z, intersections.Value.W);
                    intersections = GetCirclesIntersection(middle.Value, rSecond, last, rSecond);
                    var vec2 = new Vector2(intersections.Value.X, intersections.Value.Y) -
                               new Vector2(intersections.Value.Z, intersections.Value.W);
                    // Summing the two leg perpendiculars before normalising gives a bisecting
                    // direction at middle.
                    result = Vector2.Normalize(vec1 + vec2);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true and a reversed sequence when orientation must flip; result is always the
        /// input unchanged otherwise, and polylines of two or fewer points are never examined.
        /// </summary>
        internal static bool ToClockwise(this IList<Vector2> polyline, out IEnumerable<Vector2> result,
            int partOfPolylineToAnalyse = 10)
        {
            var isReverted = false;
            result = polyline;
            if (polyline.Count > 2)
            {
                var list = polyline.Select((pt, i) => new {pt, i}).ToList();
                var minX = list.Min(pair => pair.pt.X);
                var minXPair = list.Where(pair => Math.Abs(pair.pt.X - minX) < double.Epsilon).ToList();
                var minY = minXPair.Min(pair => -pair.pt.Y);
                // Picks the leftmost point, taking the largest Y among ties because minY is the
                // minimum of -Y; such an extreme vertex is on the hull, so the turn there shows
                // orientation.
                var index = minXPair.FirstOrDefault(pair => Math.Abs(-pair.pt.Y - minY) < double.Epsilon)?.i ?? 0;
                var pt1 = polyline[index];
                var prevIndex = index;
                var nextIndex = index;
                // Below 2 the loop would cover the whole list or divide by zero, so the divisor is
                // clamped to 2.
                if (partOfPolylineToAnalyse < 2)
                {
                    partOfPolylineToAnalyse = 2;
                }

                // Only count / partOfPolylineToAnalyse neighbour steps (at least one) are tried; with
                // 100 points and the default 10 that is 10 steps before giving up without reversing.
                for (var i = 0; i < Math.Max(1, list.Count / partOfPolylineToAnalyse); i++)
                {
                    if (--prevIndex < 0)
                    {
                        prevIndex = polyline.Count - 1;
                    }

                    var pt2 = polyline[prevIndex];
                    var pt3 = polyline[nextIndex];
                    // Cross product of pt1-pt2 and pt3-pt2; zero means collinear, so the neighbour
                    // window widens and retries.
                    var d = (pt1.X - pt2.X) * (pt2.Y - pt3.Y) - (pt3.X - pt2.X) * (pt2.Y - pt1.Y);
                    if (Math.Abs(d) > double.Epsilon)
                    {
                        if (d > 0)
                        {
                            result = polyline.Reverse();
                            isReverted = true;
                        }

                        break;
                    }

                    // The previous neighbour moves first, then the next one, alternating so the
                    // window grows on both sides with wraparound.
                    if (++nextIndex >= polyline.Count)
                    {
                        nextIndex = 0;
                    }

                    pt2 = polyline[prevIndex];
                    pt3 = polyline[nextIndex];
                    d = (pt1.X - pt2.X) * (pt2.Y - pt3.Y) - (pt3.X - pt2.X) * (pt2.Y - pt1.Y);
                    if (Math.Abs(d) > double.Epsilon)
                    {
                        if (d > 0)
                        {
                            result = polyline.Reverse();
                            isReverted = true;
                        }

                        break;
                    }
                }
            }

            return isReverted;
        }

        internal static bool AreLineSegmentsIntersect(Vector2 s1First, Vector2 s1Last, Vector2 s2First, Vector2 s2Last)
            => GetLineSegmentsIntersection(s1First, s1Last, s2First, s2Last).HasValue;

        /// <summary>
        /// Gets intersection between s1 and s2 line segments. If lines don't intersect, null is returned.
        /// </summary>
        /// <param name="s1First">The first point of s1 segment.</param>
        /// <param name="s1Last">The last point of s1 segment.</param>
        /// <param name="s2First">The first point of s2 segment.</param>
        /// <param name="s2Last">The last point of s2 segment.</param>
        /// <returns>The point of intersection or null.</returns>
        internal static Vector2? GetLineSegmentsIntersection(Vector2 s1First, Vector2 s1Last, Vector2 s2First,
            Vector2 s2Last)
        {
            var vecS1 = s1Last - s1First;
            var vecS2 = s2Last - s2First;
            var vecS1s2Origin = s1First - s2First;
            // u and t are parameters along s2 and s1; parallel segments make the denominator zero
            // and give infinities or NaN, which fail the range checks and return null.
            var u = (-vecS1.Y * vecS1s2Origin.X + vecS1.X * vecS1s2Origin.Y) / (-vecS2.X * vecS1.Y + vecS1.X * vecS2.Y);
            var t = (vecS2.X * vecS1s2Origin.Y - vecS2.Y * vecS1s2Origin.X) / (-vecS2.X * vecS1.Y + vecS1.X * vecS2.Y);
            // Endpoints count as intersections because both ends of [0, 1] are inclusive under the
            // tolerant compare.
            if (DoubleFloatHelpers.Compare(u, 0) >= 0 &&
                DoubleFloatHelpers.Compare(u, 1) <= 0 &&
                DoubleFloatHelpers.Compare(t, 0) >= 0 &&
                DoubleFloatHelpers.Compare(t, 1) <= 0)
            {
                return new Vector2(s1First.X + (t * vecS1.X), s1First.Y + t * vecS1.Y);
            }

            return null;
        }

        /// <summary>
        /// Gets intersection of 2 infinite lines, without their limits, it is enough to create just lines (
        /// firstLineEndPoint1- firstLineEndPoint2, secondLine.EndPoint1- secondLine.EndPoint2) as vector to find
        /// intersection Point
        /// </summary>
        /// <param name="s1First">The first point of s1 line.</param>
        /// <param name="s1Last">The last point of s1 line.</param>
        /// <param name="s2First">The first point of s2 line.</param>
        /// <param name="s2Last">The last point of s2 line.</param>
        /// <returns>The point of intersection or null.</returns>
        internal static Vector2? GetLinesIntersection(Vector2 s1First, Vector2 s1Last, Vector2 s2First, Vector2 s2Last)
        {
            //ref: http://stackoverflow.com/a/20679579/1336462
            var a1 = s1Last.Y - s1First.Y;
            var b1 = s1First.X - s1Last.X;
            var c1 = a1 * s1First.X + b1 * s1First.Y;
            var a2 = s2Last.Y - s2First.Y;
            var b2 = s2First.X - s2Last.X;
            var c2 = a2 * s2First.X + b2 * s2First.Y;
            // d is the determinant of the two line equations; zero within tolerance means parallel
            // or coincident, so null.
            var d = a1 * b2 - a2 * b1;
            if (DoubleFloatHelpers.Compare(d, 0) == 0)

            {
                return null;
            }

            return new Vector2((b2 * c1 - b1 * c2) / d, (a1 * c2 - a2 * c1) / d);
        }

        /// <summary>
        /// Determines whether the point projects to the line segment.
        /// </summary>
        /// <param name="ln1">The first point of the line.</param>
        /// <param name="ln2">The last point of the line.</param>
        /// <param name="pt">The point to examine.</param>
        /// <returns>True if point projects to the line segment.</returns>
        internal static bool IsPtProjectsToLineSegment(Vector2 ln1, Vector2 ln2, Vector2 pt)
        {
            var dir = ln2 - ln1;
            var dirDotDir = Vector2.Dot(dir, dir);
            // A zero-length segment has no direction, so no point projects onto it.
            if (DoubleFloatHelpers.Compare(dirDotDir, 0) == 0)
            {
                return false;
            }

            var t = Vector2.Dot(dir, pt - ln1);
            // Comparing the unscaled dot with |dir|² avoids a division; it matches t/|dir|² in [0,
            // 1].
            return DoubleFloatHelpers.Compare(t, 0) >= 0 && !(DoubleFloatHelpers.Compare(t, dirDotDir) > 0);
        }

        /// <summary>
        /// projects the pt to the line. Method doesn't take into account that pt may not projects to the line segment
        /// defined as [ln1, ln2] due to some limits(see <see cref="MathHelpers.ProjectPtToLineSegment"/>).
        /// </summary>
        /// <param name="ln1">The first point of the line segment.</param>
        /// <param name="ln2">The last point of the line segment.</param>
        /// <param name="pt">The source point we need to project on line.</param>
        /// <param name="t">dirToProjectedPoint = dirToLastPoint * t, where t in [0, 1].</param>
        /// <returns>The projected to line point.</returns>
        internal static Vector2? ProjectPtToLine(Vector2 ln1, Vector2 ln2, Vector2 pt, out float t)
        {
            Vector2 dir = ln2 - ln1;
            var dirDotDir = Vector2.Dot(dir, dir);
            if (DoubleFloatHelpers.Compare(dirDotDir, 0) == 0)
            {
                // t is NaN for a degenerate line, so comparisons with it are false.
                t = float.NaN;
                return null;
            }

            // t is not clamped: 0 gives ln1, 1 gives ln2, values outside lie beyond the ends.
            t = Vector2.Dot(dir, pt - ln1) / dirDotDir;
            return ln1 + dir * t;
        }

        /// <summary>
        /// projects the pt to the line segment (in case projected pt is out of [ln1, ln2], null is returned.
        /// </summary>
        /// <param name="ln1">The first point of the line segment.</param>
        /// <param name="ln2">The last point of the line segment.</param>
        /// <param name="pt">The source point we need to project on line.</param>
        /// <returns>The projected to line point.</returns>
        internal static Vector2? ProjectPtToLineSegment(Vector2 ln1, Vector2 ln2, Vector2 pt)
        {
            var res = ProjectPtToLine(ln1, ln2, pt, out var t);
            // A degenerate line gives t NaN, and NaN passes both range tests here; res is null
            // then anyway.
            if (DoubleFloatHelpers.Compare(t, 0) < 0 || DoubleFloatHelpers.Compare(t, 1) > 0)
            {
                return null;
            }

            return res;
        }

        /// <summary>
        /// Ensures that point is inside of rectangle. If point is outside of rectangle, pt is projected to one of 4
        /// edges of the rectangle.
        /// </summary>
        /// <param name="min">The min coordinate of rectangle.</param>
        /// <param name="max">The max coordinate of rectangle.</param>
        /// <param name="pt">The pt which should be ensured.</param>
        /// <returns>Returns new point inside of rectangle.</returns>
        internal static Vector2 EnsurePtInsideRectangle(Vector2 min, Vector2 max, Vector2 pt)
        {
            // Bounds are inclusive and assume min is componentwise below max.
            if (DoubleFloatHelpers.Compare(min.X, pt.X) <= 0 &&
                DoubleFloatHelpers.Compare(min.Y, pt.Y) <= 0 &&
                DoubleFloatHelpers.Compare(max.X, pt.X) >= 0 &&
                DoubleFloatHelpers.Compare(max.Y, pt.Y) >= 0)
            {
                return pt;
            }

            // Candidates are the four corners and the projections onto the four edges; the nearest
            // by squared distance wins, with earlier candidates kept on ties.
            var nearestPt = pt;
            var minSquaredLength = float.MaxValue;
            var p2 = new Vector2(min.X, max.Y);
            var p3 = new Vector2(max.X, min.Y);
            float squaredLength;
            if (DoubleFloatHelpers.Compare(squaredLength = (min - pt).LengthSquared(), minSquaredLength) < 0)
            {
                minSquaredLength = squaredLength;
                nearestPt = min;
            }

            if (DoubleFloatHelpers.Compare(squaredLength = (max - pt).LengthSquared(), minSquaredLength) < 0)
            {
                minSquaredLength = squaredLength;
                nearestPt = max;
            }

            if (DoubleFloatHelpers.Compare(squaredLength = (p2 - pt).LengthSquared(), minSquaredLength) < 0)
            {
                minSquaredLength = squaredLength;
                nearestPt = p2;
            }

            if (DoubleFloatHelpers.Compare(squaredLength = (p3 - pt).LengthSquared(), minSquaredLength) < 0)
            {
                minSquaredLength = squaredLength;
                nearestPt = p3;
            }

            var projectedPt = ProjectPtToLineSegment(min, p2, pt);
            if (projectedPt.HasValue)
            {
                if (DoubleFloatHelpers.Compare(squaredLength =
                    (projectedPt.Value - pt).LengthSquared(), minSquaredLength) < 0)
                {
                    minSquaredLength = squaredLength;
                    nearestPt = projectedPt.Value;
                }
            }

            projectedPt = ProjectPtToLineSegment(p2, max, pt);
            if (projectedPt.HasValue)
            {
                if (DoubleFloatHelpers.Compare(squaredLength =
                    (projectedPt.Value - pt).LengthSquared(), minSquaredLength) < 0)
                {
                    minSquaredLength = squaredLength;
                    nearestPt = projectedPt.Value;
                }
            }

            projectedPt = ProjectPtToLineSegment(max, p3, pt);
            if (projectedPt.HasValue)
            {
                if (DoubleFloatHelpers.Compare(squaredLength =
                    (projectedPt.Value - pt).LengthSquared(), minSquaredLength) < 0)
                {
                    minSquaredLength = squaredLength;
                    nearestPt = projectedPt.Value;
                }
            }

            projectedPt = ProjectPtToLineSegment(p3, min, pt);
            if (projectedPt.HasValue)
            {
                if (DoubleFloatHelpers.Compare((projectedPt.Value - pt).LengthSquared(), minSquaredLength) < 0)
                {
                    nearestPt = projectedPt.Value;
                }
            }

            return nearestPt;
        }

        /// <summary>
        /// Normalizes the angle to the range of 0 - 360 (wholeCircleAngle)
        /// </summary>
        /// <param name="angle">The angle in any range.</param>
        /// <param name="wholeCircleAngle">The angle of the whole circle.</param>
        /// <returns>The normalized angle in the range of 0 - wholeCircleAngle</returns>
        internal static float NormalizeAngle(float angle, float wholeCircleAngle = 360f)
        {
            // The loop lifts negative angles; a negative wholeCircleAngle would never end it.
            while (angle < 0)
            {
                angle += wholeCircleAngle;
            }

            // For angle 725 and 360 this gives 5; the result lies in [0, wholeCircleAngle).
            return angle % wholeCircleAngle;
        }

        /// <summary>
        /// Converts angle to relative angle by applying something like an offset. Relative angle will be
        /// <c>angle - baseAngle</c>, dependent on which side the angle is.
        /// E.g. for wholeCirclerAngle = 360,
        /// <list type="bullet">
        /// <item>
        /// <term><see cref="AngleToRelativeAngle(float, float, float)">(350, 10, 360)</see> = -20</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term><see cref="AngleToRelativeAngle(float, float, float)">(10, 350, 360)</see> = 20</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term><see cref="AngleToRelativeAngle(float, float, float)">(20, 30, 360)</see> = -10</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term><see cref="AngleToRelativeAngle(float, float, float)">(199, -360, 360)</see> = 199</term>
        /// <description></description>
        /// </item>
        /// </list>
        /// </summary>
        /// <param name="angle">The angle value to be converted</param>
        /// <param name="baseAngle">The base angle to be used for calculation</param>
        /// <param name="wholeCircleAngle">The angle of the whole circle</param>
        /// <returns>The relative angle depending on <paramref name="baseAngle"/></returns>
        internal static float AngleToRelativeAngle(float angle, float baseAngle = 0,
            float wholeCircleAngle = 360)
        {
            // Normalize the angle to whole circle angle
            var val = NormalizeAngle(angle, wholeCircleAngle) - NormalizeAngle(baseAngle, wholeCircleAngle);
            // Folds the difference into [-half, half]: 350 vs 10 gives 340, minus 360 is -20.
            var wholeCircleAngleHalf = wholeCircleAngle / 2.0;
            while (val < -wholeCircleAngleHalf)
            {
                val += wholeCircleAngle;
            }

            while (val > wholeCircleAngleHalf)
            {
                val -= wholeCircleAngle;
            }

            return val;
        }

        /// <summary>
        /// Translates the angle to the direction vector starting from 0 point of coordinate system going to the right
        /// for angle = 0
        /// </summary>
        /// <param name="angle">The angle in the range of 0 - wholeCircleAngle.</param>
        /// <param name="wholeCircleAngle">The angle of the whole circle.</param>
        /// <returns>The direction vector.</returns>
        internal static Vector2 AngleToVector(float angle, float wholeCircleAngle = 360f)
        {
            var wholeCircleAngleHalf = wholeCircleAngle / 2.0;
            angle = NormalizeAngle(angle, wholeCircleAngle);
            // Y is negated so positive angles turn counterclockwise on screen, where Y grows
            // downward.
            var vec = Vector2.Normalize(new Vector2((float) Math.Cos(angle * Math.PI / wholeCircleAngleHalf),
                (float) -Math.Sin(angle * Math.PI / wholeCircleAngleHalf)));
            return vec;
        }

        /// <summary>
        /// The method is opposite to <see cref="AngleToVector"/>. It translates the direction vector
        /// starting from 0 point of coordinate system going to the right for angle = 0 to angle.
        /// </summary>
        /// <param name="vec">The vector.</param>
        /// <param name="wholeCircleAngle">The angle of the whole circle.</param>
        /// <returns>The angle in the range of 0 - wholeCircleAngle.</returns>
        internal static float VectorToAngle(Vector2 vec, float wholeCircleAngle = 360f)
        {
            var wholeCircleAngleHalf = wholeCircleAngle / 2f;
            vec = Vector2.Normalize(vec);
            // Atan2 with -Y mirrors AngleToVector; a zero vector normalises to NaN and yields NaN.
            var angle = NormalizeAngle((float)(wholeCircleAngleHalf * Math.Atan2(-vec.Y, vec.X) / Math.PI),
                wholeCircleAngle);
            return angle;
        }

        /// <summary>
        /// Calculates the optimal value for the radius for circle.
        /// </summary>
        /// <param name="delta">The delta length of the edge which circle is applied to.</param>
        /// <param name="precision">The precision for the value.</param>
        /// <returns>The optimal multiplier to create a reasonable radius.</returns>
        internal static double CalculateRoundingMultiplier(double delta, out int precision)
        {
            delta = Math.Abs(delta);
            precision = 0;
            // The limit is the double machine epsilon; smaller deltas keep precision 0 and return
            // 1.
            if (delta > 2.220446049250313e-16)
            {
                // Counts how many times ×10 lifts delta to at least 1: 0.025 needs 2 steps, giving
                // 2.5.
                for (; DoubleFloatHelpers.Compare(delta, 1) < 0; delta *= 10)
                {
                    // ReSharper disable once TooWideLocalVariableScope
                    precision++;
                }

                // A non-integral remainder that rounds up adds one more digit: 2.5 rounds to 3, so
                // precision 3 and multiplier 1000.
                if (DoubleFloatHelpers.Compare(Math.Round(delta, MidpointRounding.AwayFromZero), delta) > 0)
                {
                    precision++;
                }
            }

            return Math.Pow(10, precision);
        }

        /// <summary>
        /// Calculates the optimal value for the radius for circle.
        /// </summary>
        /// <param name="delta">The delta length of the edge which circle is applied to.</param>
        /// <param name="precision">The precision for the value.</param>
        /// <returns>The optimal multiplier to create a reasonable radius.</returns>
        internal static float CalculateRoundingMultiplier(float delta, out int precision)
        {
            delta = Math.Abs(delta);
            precision = 0;
            // The float overload uses a coarser cut-off than the double one, so tiny deltas still
            // return 1.
            if (delta > 6.1754946e-08f)
            {
                for (; DoubleFloatHelpers.Compare(delta, 1) < 0; delta *= 10)
                {
                    // ReSharper disable once TooWideLocalVariableScope
                    precision++;
                }

                if (DoubleFloatHelpers.Compare((float)Math.Round(delta, MidpointRounding.AwayFromZero), delta) > 0)
                {
                    precision++;
                }
            }

            return (float)Math.Pow(10, precision);
        }

        /// <summary>
        /// Calculates the value by adding valueToAdd with using converting
        /// baseValue and valueToAdd to a decimal value.
        /// This way a workarround was implemented to solve rounding error issue during
        /// conversion from double to float. Before adding assures that valueToAdd is not zero.
        /// </summary>
        /// <param name="baseValue">The base value.</param>
        /// <param name="valueToAdd">The valueto add.</param>
        /// <returns></returns>
        internal static double AddValuesAsDecimals(double baseValue, double valueToAdd)
        {
            if (Math.Abs(valueToAdd) < 2.220446049250313e-16)
            {
                return baseValue;
            }

            try
            {
                // Going through decimal makes sums like 0.1 + 0.2 exact in decimal before one
                // final rounding to double.
                decimal decBaseValue = (decimal)baseValue;

                decimal decIncrementValue = (decimal)valueToAdd;

                decimal decResult = decBaseValue + decIncrementValue;

                double result = (double)decResult;

                return result;
            }
            catch (OverflowException)
            {
                // Values outside decimal range make the cast throw; plain double addition is then
                // used.
                return baseValue + valueToAdd;
            }
        }

        /// <summary>
        /// Converts the angle from degree angle to radian angle.
        /// </summary>
        /// <param name="angle">The angle in degree.</param>
        /// <returns>Return the converted angle as radian.</returns>
        internal static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        /// <summary>
        /// Converts the angle from radian angle to degree angle.
        /// </summary>
        /// <param name="angle">The angle in radian.</param>
        /// <returns>Return the converted angle as degree.</returns>
        internal static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        internal static double InterpolateLagrangePolynomial(double x, IList<double> xValues, IList<double> yValues)
        {
            //ref: http://mathworld.wolfram.com/LagrangeInterpolatingPolynomial.html
            double result = 0;
            // Only as many points as the shorter list are used; null or empty lists give 0.
            int count = Math.Min(xValues?.Count ?? 0, yValues?.Count ?? 0);
            for (int i = 0; i < count; i++)
            {
                var a = 1.0;
                for (int j = 0; j < count; j++)
                {
                    if (i != j)
                    {
                        // Duplicate x values make this divide by zero and produce infinities or
                        // NaN.
                        a *= (x - xValues[j]) / (xValues[i] - xValues[j]);
                    }
                }

                result += a * yValues[i];
            }

            return result;
        }
    }
}
