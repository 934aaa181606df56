using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Revit.GeometryConversion;
using Plane = Autodesk.DesignScript.Geometry.Plane;
using Solid = Autodesk.Revit.DB.Solid;
using Surface = Autodesk.DesignScript.Geometry.Surface;
using Vector = Autodesk.DesignScript.Geometry.Vector;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public static class GeometrySuppsDynRvt
    {
        #region constants
        private const double ParallelTolerance = 1e-6;
        #endregion

        #region methods
        /// <summary>
        /// The element's outline in the plane, its openings left out: the outer loop of the first face of its solids
        /// that is parallel to the plane, moved onto the plane along the face's normal.
        /// </summary>
        public static Surface GetSurfaceWithoutCutOuts(this HostObject element, Plane plane)
        {
            foreach (Face face in element.GetRvtElementSolids(new Options()).SelectMany(solid => solid.Faces))
            {
                BoundingBoxUV bb = face.GetBoundingBox();
                XYZ normal = face.ComputeNormal(bb.Min + (0.5 * (bb.Max - bb.Min)));
                if (!normal.ToVector().IsAlmostParallel(plane.Normal))
                {
                    continue;
                }
                CurveLoop outerLoop = face.GetEdgesAsCurveLoops().First();
                double distance = plane.Origin.ToXyz().Subtract(outerLoop.First().GetEndPoint(0)).DotProduct(normal);
                return CurveLoop.CreateViaTransform(outerLoop, Transform.CreateTranslation(normal.Multiply(distance))).SuppsDynRvt().GetSurface();
            }
            return null;
        }

        /// <summary>
        /// The solids of the element's geometry.
        /// </summary>
        public static IEnumerable<Solid> GetRvtElementSolids(this Element element, Options options)
        {
            return element.get_Geometry(options).OfType<Solid>();
        }

        /// <summary>
        /// True when the two vectors are parallel, in the same or the opposite sense.
        /// </summary>
        public static bool IsAlmostParallel(this Vector vector, Vector other)
        {
            Vector cross = vector.Normalized().Cross(other.Normalized());
            return cross.Dot(cross) < ParallelTolerance * ParallelTolerance;
        }
        #endregion
    }
}
