using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt;
using Surface = Autodesk.DesignScript.Geometry.Surface;

namespace DynamoRevitExtensionsTeltaLia.Lib.Extensions
{
    public static class SketchSuppsDynRvt
    {
        /// <summary>
        /// The surface of the sketch's profile: its first loop.
        /// </summary>
        public static Surface ToSurface(this Sketch sketch)
        {
            return CurveLoop.Create(sketch.Profile[0]).SuppsDynRvt().GetSurface();
        }
    }
}
