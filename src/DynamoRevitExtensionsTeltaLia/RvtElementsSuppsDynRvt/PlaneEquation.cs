/*
 * Stores a plane as origin and normal together with the D term of Ax + By + Cz + D = 0. It can
 * rebuild a Dynamo plane, and it can intersect two stored planes into a line.
 */
using Autodesk.DesignScript.Geometry;
using System;
using System.Linq;
namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public class PlaneEquation
    {
        public PlaneEquation(Plane plane)
        {
            // A null plane leaves every coefficient at zero.
            if (plane == null)
                return;
            using (Autodesk.DesignScript.Geometry.Vector normal = plane.Normal)
            {
                using (Autodesk.DesignScript.Geometry.Point point = plane.Origin)
                {
                    // D makes the origin satisfy the equation. With normal (0,0,1) and origin
                    // (0,0,5), D = -5, which is the plane z = 5.
                    X = point.X;
                    Y = point.Y;
                    Z = point.Z;
                    A = normal.X;
                    B = normal.Y;
                    C = normal.Z;
                    // Calculate d using the plane's point and normal vector
                    D = -A * X - B * Y - C * Z;
                }
            }
        }

        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        // Method to get the intersection line of two planes
        public Line IntersectPlane(PlaneEquation other)
        {
            if (other == null)
                return null;

            // Create vectors from the A, B, C components
            Vector normal1 = Vector.ByCoordinates(A, B, C);
            Vector normal2 = Vector.ByCoordinates(other.A, other.B, other.C);

            // Check if the planes are parallel
            if (normal1.IsAlmostParallel(normal2))
            {
                normal1.Dispose();
                normal2.Dispose();

                return null; // Planes are parallel and do not intersect
            }

            // Calculate the direction vector of the intersection line using the cross product
            Vector directionVector = normal1.Cross(normal2);

            normal1.Dispose();
            normal2.Dispose();

            // The determinant helps us find the matrix that allows us to calculate the intersection line
            double det = A * other.B - other.A * B;
            double detZ = A * other.C - other.A * C;
            double detY = B * other.C - other.B * C;

            // Using the largest determinant found
            int indexOfLargestDetAbs = 1; // det z
            double detAbs = det;
            if (Math.Abs(detZ) > Math.Abs(detAbs))
            {
                indexOfLargestDetAbs = 2;
                detAbs = detZ;
            }
            if (Math.Abs(detY) > Math.Abs(detAbs))
            {
                indexOfLargestDetAbs = 3;
                detAbs = detY;
            }

            // Use Cramer's rule to find the intersection line
            double lineX, lineY, lineZ; // 2 out of 3 variables to find.
            var lineStartPoint = Point.ByCoordinates(0, 0, 0);
            // When every determinant is within 1e-12 of zero, the start point stays at the origin.
            if (Math.Abs(detAbs) > 1e-12)
            {
                switch (indexOfLargestDetAbs)
                {
                    case 1:
                        lineX = (B * other.D - other.B * D) / det;
                        lineY = (other.A * D - A * other.D) / det;
                        lineStartPoint = Point.ByCoordinates(lineX, lineY, 0);
                        break;

                    case 2:
                        lineX = (C * other.D - other.C * D) / detZ;
                        lineZ = (other.A * D - A * other.D) / detZ;
                        lineStartPoint = Point.ByCoordinates(lineX, 0, lineZ);
                        break;

                    case 3:
                        lineY = (C * other.D - other.C * D) / detY;
                        lineZ = (other.B * D - B * other.D) / detY;
                        lineStartPoint = Point.ByCoordinates(0, lineY, lineZ);
                        break;

                    default:
                        break;
                }
            }
            var intersectionLine = Line.ByStartPointDirectionLength(lineStartPoint, directionVector, 1.0);

            directionVector.Dispose();
            lineStartPoint.Dispose();

            return intersectionLine;
        }

        /// <summary>
        /// Rebuilds a Dynamo plane from the stored origin and normal. The temporary point and
        /// vector are disposed once the plane is built.
        /// </summary>
        public Plane AsPlane()
        {
            Plane plane = null;

            using (Autodesk.DesignScript.Geometry.Point point = Point.ByCoordinates(X, Y, Z))
            {
                using (Autodesk.DesignScript.Geometry.Vector normal = Vector.ByCoordinates(A, B, C))
                {
                    plane = Plane.ByOriginNormal(point, normal);
                }
            }
            return plane;
        }

        public Point Point
        {
            // Each read builds a new Point, and Normal likewise builds a new Vector each time.
            get => Point.ByCoordinates(X, Y, Z);
        }

        public Vector Normal
        {
            get => Vector.ByCoordinates(A, B, C);
        }
    }
}
