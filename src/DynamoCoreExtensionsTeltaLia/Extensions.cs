using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;

namespace DynamoCoreExtensionsTeltaLia
{
    public static class Extensions
    {
        #region enums
        public enum SurfaceValidForAnalyticalPanelStatusEnum
        {
            ValidForRevit,
            NotValidForRevit,
            LessThanThreePoints,
            NotPlanar,
            EdgeShorterThanJoinTolerance
        }
        #endregion

        #region constants
        private const double Tolerance = 1e-6;
        #endregion

        #region methods
        /// <summary>
        /// True when the surface can be a Revit analytical panel: planar, a closed boundary of at least three points,
        /// no edge shorter than Revit's join tolerance.
        /// </summary>
        public static bool IsValidForAnalyticalPanel(this Surface surface, out SurfaceValidForAnalyticalPanelStatusEnum status)
        {
            status = SurfaceValidForAnalyticalPanelStatusEnum.NotValidForRevit;
            if (surface == null)
            {
                return false;
            }
            List<Point> points = surface.Vertices.Select(vertex => vertex.PointGeometry).ToList();
            if (points.Count < 3)
            {
                status = SurfaceValidForAnalyticalPanelStatusEnum.LessThanThreePoints;
                return false;
            }
            Vector normal = surface.GetDefaultNormal();
            if (points.Any(point => Math.Abs(Between(points[0], point).Dot(normal)) > Tolerance))
            {
                status = SurfaceValidForAnalyticalPanelStatusEnum.NotPlanar;
                return false;
            }
            double joinTolerance = Converter.RevitJoinTolerance.FromRevit();
            for (int i = 0; i < points.Count; i++)
            {
                if (Length(Between(points[i], points[(i + 1) % points.Count])) < joinTolerance)
                {
                    status = SurfaceValidForAnalyticalPanelStatusEnum.EdgeShorterThanJoinTolerance;
                    return false;
                }
            }
            status = SurfaceValidForAnalyticalPanelStatusEnum.ValidForRevit;
            return true;
        }

        /// <summary>
        /// The vector with its component along the plane's normal removed.
        /// </summary>
        public static Vector ProjectVec(this Vector vector, Plane plane)
        {
            Vector normal = plane.Normal.Normalized();
            double along = vector.Dot(normal);
            return Vector.ByCoordinates(vector.X - along * normal.X, vector.Y - along * normal.Y, vector.Z - along * normal.Z);
        }

        /// <summary>
        /// The point at the normalised parameter of the curve.
        /// </summary>
        public static Point GetDefaultPoint(this Curve curve, double parameter = 0.5)
        {
            return curve.CoordinateSystemAtParameter(parameter).Origin;
        }

        /// <summary>
        /// The normal of the plane perpendicular to the curve at the normalised parameter: the unit tangent.
        /// </summary>
        public static Vector GetDefaultNormal(this Curve curve, double parameter = 0.5)
        {
            return curve.CoordinateSystemAtParameter(parameter).YAxis.Normalized();
        }

        /// <summary>
        /// The unit normal of the surface, right-hand rule over its boundary.
        /// </summary>
        public static Vector GetDefaultNormal(this Surface surface)
        {
            return surface.NormalAtParameter(0.5, 0.5).Normalized();
        }

        /// <summary>
        /// Where the line through the point along the direction meets the plane.
        /// </summary>
        public static Point ProjectOnPlane(this Point point, Plane plane, Vector direction)
        {
            double along = Between(point, plane.Origin).Dot(plane.Normal) / direction.Dot(plane.Normal);
            return Point.ByCoordinates(point.X + along * direction.X, point.Y + along * direction.Y, point.Z + along * direction.Z);
        }

        /// <summary>
        /// The closed polygon's vertices without those that lie on the segment between their neighbours.
        /// </summary>
        public static List<Point> RemoveCollinearPoints(this List<Point> points)
        {
            List<Point> result = new List<Point>(points);
            int index = 0;
            int keptInARow = 0;
            while (result.Count > 3 && keptInARow < result.Count)
            {
                Point previous = result[(index + result.Count - 1) % result.Count];
                Point next = result[(index + 1) % result.Count];
                if (Length(Between(previous, result[index])) + Length(Between(result[index], next)) - Length(Between(previous, next)) < Tolerance)
                {
                    result.RemoveAt(index);
                    keptInARow = 0;
                }
                else
                {
                    index++;
                    keptInARow++;
                }
                index %= result.Count;
            }
            return result;
        }

        private static Vector Between(Point from, Point to)
        {
            return to.Subtract(from.AsVector()).AsVector();
        }

        private static double Length(Vector vector)
        {
            return Math.Sqrt(vector.Dot(vector));
        }
        #endregion
    }
}
