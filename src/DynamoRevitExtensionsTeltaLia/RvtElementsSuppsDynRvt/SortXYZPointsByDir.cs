/*
 * Orders Revit XYZ points by how far each lies along a given direction, like the Dynamo point
 * comparer.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public class SortXYZPointsByDir : IComparer<XYZ>
    {
        private XYZ _sortDir = XYZ.BasisX;

        /// <summary>
        /// Create a class to Sort a List of XYZ of points by direction
        /// </summary>
        public SortXYZPointsByDir(XYZ sortDirection)
        {
            _sortDir = sortDirection;
        }

        public int Compare(XYZ x, XYZ y)
        {
            // Points whose difference is exactly perpendicular to the direction compare equal,
            // with no tolerance, so their relative order is left to the sort.
            double doubleComparedValue = x.Subtract(y).DotProduct(_sortDir);

            if (doubleComparedValue > 0)
            {
                return 1;
            }
            else if (doubleComparedValue < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
