// Stand-in for AForge.NET's AForge.Math.Geometry.SimpleShapeChecker, which no registry serves: from the points of a
// drawn stroke it finds the corners of a convex polygon, or fits a circle.
using System.Collections.Generic;

namespace AForge.Math.Geometry
{
    public class SimpleShapeChecker
    {
        // How far the stroke may stray from the fitted outline: this many pixels, or this part of the shape's mean
        // side (half of width plus height), whichever is more.
        private const double minAcceptableDistortion = 0.5;
        private const double relativeDistortionLimit = 0.03;
        // A polygon corner turns the outline by at least this many degrees; smaller bends are the steps of a curve
        // or the wobble of a drawn side.
        private const double minCornerTurn = 45;
        // A polygon's stroke runs round at least this part of its outline, so an open "L" is no triangle.
        private const double minCoverage = 0.8;

        /// <summary>
        /// Degrees: the widest gap a circle's stroke may leave open, seen from the centre.
        /// </summary>
        public float AngleError { get; set; } = 7;

        /// <summary>
        /// The convex hull of the points is simplified until no hull point lies farther than the tolerance from the
        /// outline; its sharp bends are the corners. The points must lie along that polygon and go round it.
        /// </summary>
        public bool IsConvexPolygon(List<IntPoint> edgePoints, out List<IntPoint> corners)
        {
            List<IntPoint> hull = ConvexHull(edgePoints);
            corners = new List<IntPoint>();
            if (hull.Count < 3)
                return false;
            double tolerance = Tolerance(hull);
            int far = 0;
            for (int i = 1; i < hull.Count; i++)
            {
                if (Distance(hull[i], hull[0]) > Distance(hull[far], hull[0]))
                    far = i;
            }
            List<IntPoint> outline = new List<IntPoint>();
            Simplify(hull, 0, far, tolerance, outline);
            Simplify(hull, far, hull.Count, tolerance, outline);
            for (int i = 0; i < outline.Count; i++)
            {
                if (Turn(outline, i) >= minCornerTurn)
                    corners.Add(outline[i]);
            }
            if (corners.Count < 3)
                return false;

            double sum = 0;
            double perimeter = 0;
            foreach (IntPoint p in edgePoints)
            {
                double nearest = double.MaxValue;
                for (int i = 0; i < corners.Count; i++)
                {
                    nearest = System.Math.Min(nearest, DistanceToSegment(p, corners[i], corners[(i + 1) % corners.Count]));
                }
                sum += nearest;
            }
            for (int i = 0; i < corners.Count; i++)
            {
                perimeter += Distance(corners[i], corners[(i + 1) % corners.Count]);
            }
            double length = 0;
            for (int i = 1; i < edgePoints.Count; i++)
            {
                length += Distance(edgePoints[i - 1], edgePoints[i]);
            }
            return sum / edgePoints.Count <= tolerance && length >= minCoverage * perimeter;
        }

        /// <summary>
        /// The centre is the centroid of the area the points enclose (their convex hull), the radius the mean
        /// distance of the points from it. The points must keep close to that circle and go round it, leaving no
        /// gap wider than AngleError.
        /// </summary>
        public bool IsCircle(List<IntPoint> edgePoints, out Point center, out float radius)
        {
            List<IntPoint> hull = ConvexHull(edgePoints);
            center = new Point();
            radius = 0;
            if (hull.Count < 3)
                return false;

            double area = 0, cx = 0, cy = 0;
            for (int i = 0; i < hull.Count; i++)
            {
                IntPoint a = hull[i], b = hull[(i + 1) % hull.Count];
                double cross = (double)a.X * b.Y - (double)b.X * a.Y;
                area += cross;
                cx += (a.X + b.X) * cross;
                cy += (a.Y + b.Y) * cross;
            }
            center = new Point((float)(cx / (3 * area)), (float)(cy / (3 * area)));

            double sum = 0;
            List<double> angles = new List<double>();
            foreach (IntPoint p in edgePoints)
            {
                sum += Distance(p, center);
                angles.Add(System.Math.Atan2(p.Y - center.Y, p.X - center.X) * 180 / System.Math.PI);
            }
            radius = (float)(sum / edgePoints.Count);
            double deviation = 0;
            foreach (IntPoint p in edgePoints)
            {
                deviation += System.Math.Abs(Distance(p, center) - radius);
            }
            angles.Sort();
            double gap = angles[0] + 360 - angles[angles.Count - 1];
            for (int i = 1; i < angles.Count; i++)
            {
                gap = System.Math.Max(gap, angles[i] - angles[i - 1]);
            }
            return deviation / edgePoints.Count <= Tolerance(hull) && gap <= AngleError;
        }

        private static double Tolerance(List<IntPoint> hull)
        {
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (IntPoint p in hull)
            {
                minX = System.Math.Min(minX, p.X);
                minY = System.Math.Min(minY, p.Y);
                maxX = System.Math.Max(maxX, p.X);
                maxY = System.Math.Max(maxY, p.Y);
            }
            return System.Math.Max(minAcceptableDistortion, relativeDistortionLimit * (maxX - minX + maxY - minY) / 2);
        }

        /// <summary>
        /// Convex hull (monotone chain), counter-clockwise, without duplicate or collinear points.
        /// </summary>
        private static List<IntPoint> ConvexHull(List<IntPoint> points)
        {
            List<IntPoint> sorted = new List<IntPoint>(points);
            if (sorted.Count < 3)
                return sorted;
            sorted.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            List<IntPoint> hull = new List<IntPoint>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (IntPoint p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                // The last point of each half is the first of the other.
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            return hull;
        }

        /// <summary>
        /// Adds hull[from] and the outline points between it and hull[to] (the index wraps): the hull point
        /// farthest from the chord is kept while it lies beyond the tolerance.
        /// </summary>
        private static void Simplify(List<IntPoint> hull, int from, int to, double tolerance, List<IntPoint> outline)
        {
            IntPoint a = hull[from], b = hull[to % hull.Count];
            int worst = -1;
            double worstDistance = tolerance;
            for (int i = from + 1; i < to; i++)
            {
                double d = DistanceToSegment(hull[i], a, b);
                if (d > worstDistance)
                {
                    worst = i;
                    worstDistance = d;
                }
            }
            if (worst < 0)
            {
                outline.Add(a);
                return;
            }
            Simplify(hull, from, worst, tolerance, outline);
            Simplify(hull, worst, to, tolerance, outline);
        }

        /// <summary>
        /// Degrees the outline turns at point i: 0 on a straight line, 90 at a square's corner.
        /// </summary>
        private static double Turn(List<IntPoint> outline, int i)
        {
            IntPoint a = outline[(i + outline.Count - 1) % outline.Count], b = outline[i], c = outline[(i + 1) % outline.Count];
            double x1 = b.X - a.X, y1 = b.Y - a.Y, x2 = c.X - b.X, y2 = c.Y - b.Y;
            return System.Math.Abs(System.Math.Atan2(x1 * y2 - y1 * x2, x1 * x2 + y1 * y2)) * 180 / System.Math.PI;
        }

        private static double Cross(IntPoint o, IntPoint a, IntPoint b)
        {
            return (double)(a.X - o.X) * (b.Y - o.Y) - (double)(a.Y - o.Y) * (b.X - o.X);
        }

        private static double Distance(IntPoint a, IntPoint b)
        {
            return System.Math.Sqrt((double)(a.X - b.X) * (a.X - b.X) + (double)(a.Y - b.Y) * (a.Y - b.Y));
        }

        private static double Distance(IntPoint a, Point b)
        {
            return System.Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        private static double DistanceToSegment(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared;
            t = System.Math.Max(0, System.Math.Min(1, t));
            double x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return System.Math.Sqrt(x * x + y * y);
        }
    }
}
