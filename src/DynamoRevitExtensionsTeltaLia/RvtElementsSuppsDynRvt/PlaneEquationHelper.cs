/*
 * Converts a list of Dynamo planes into plane equations, keyed by each plane's position in the
 * input list.
 */
using Autodesk.DesignScript.Geometry;
using System.Collections.Generic;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public static class PlaneEquationHelper
    {
        public static Dictionary<int, PlaneEquation> AsPlanesEquation(List<Plane> planes)
        {
            Dictionary<int, PlaneEquation> planesEquation = new Dictionary<int, PlaneEquation>();
            for (int i = 0; i < planes.Count; i++)
            {
                // Null entries are skipped without renumbering, so [p0, null, p2] gives keys 0 and
                // 2.
                if (planes[i] == null)
                    continue;

                planesEquation.Add(i, new PlaneEquation(planes[i]));
            }
            return planesEquation;
        }
    }
}
