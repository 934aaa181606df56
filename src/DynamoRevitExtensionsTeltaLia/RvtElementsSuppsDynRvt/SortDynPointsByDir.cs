/*
 * Orders Dynamo points by how far each lies along a given direction, so an ascending sort runs
 * from furthest back to furthest forward along it.
 */
using Autodesk.DesignScript.Geometry;
using System.Collections.Generic;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public class SortDynPointsByDir : IComparer<Point>
    {
        private Vector _sortDir = Vector.XAxis();

        /// <summary>
        /// Create a class to Sort a List of Dynamo points by direction
        /// </summary>
        public SortDynPointsByDir(Vector sortDirection)
        {
            _sortDir = sortDirection;
        }

        public int Compare(Point x, Point y)
        {
            // With direction (1,0,0), x=(3,0,0) and y=(1,5,0) give (2,5,0)·(1,0,0)=2, so x sorts
            // after y.
            double doubleComparedValue = x.Subtract(y.AsVector()).AsVector().Dot(_sortDir);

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
