using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;

namespace DynamoCoreExtensionsTeltaLia
{
    public class SurfaceSuppsDynCore : BaseSuppsDynCore<Surface>
    {
        public SurfaceSuppsDynCore(Surface surface) : base(surface) { }

        /// <summary>
        /// The surfaces of the faces: one per face of a PolySurface, the surface itself for a plain one.
        /// </summary>
        public List<Surface> GetOuterSurfaces()
        {
            return Item.Faces.Select(face => face.SurfaceGeometry()).ToList();
        }
    }

    public static class DynCoreSuppsDynCoreApplier
    {
        public static SurfaceSuppsDynCore SuppsDynCore(this Surface surface)
        {
            return new SurfaceSuppsDynCore(surface);
        }
    }
}
