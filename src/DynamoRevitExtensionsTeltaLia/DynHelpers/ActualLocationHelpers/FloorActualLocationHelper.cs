/*
 * Turns a structural Revit floor into an analytical surface that ignores its openings. It takes
 * the first top face, builds a work plane from the normal at the centre of the face's UV box, and
 * asks the floor for its surface without cut-outs on that plane. Every outer surface of the result
 * must pass the analytical-panel check before the surface is returned.
 */
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using DynamoCoreExtensionsTeltaLia;
using DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt;
using Revit.GeometryConversion;
using System;
using System.Linq;
using Element = Revit.Elements.Element;
using Plane = Autodesk.DesignScript.Geometry.Plane;

namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    internal sealed class FloorActualLocationHelper : PlanarElementLocationHelper<global::Autodesk.Revit.DB.Floor>
    {
        #region methods
        public FloorActualLocationHelper(Element element) : base(element)
        {
        }

        /// <summary>
        /// OBTAIN SURFACE LOCATION. MAIN JOB: FLOOR REVIT API DOES NOT SUPPORT PLANAR LOCATION. HOLES ARE CUTTING THE SURFACE.
        /// </summary>
        public override Geometry GetActualLocation(out LocationError error, out string exceptionMessage)
        {
            exceptionMessage = "";
            // RVTElement is null when the wrapped element is not a Floor, because the base class
            // casts with `as`.
            if (RVTElement == null)
            {
                error = LocationError.FloorGeometryNotSupported;
                throw new ArgumentNullException("RVTElement");
            }
            // Only floors whose structural flag is exactly 1 are accepted. A missing parameter
            // counts as non-structural.
            Parameter param = RVTElement.get_Parameter(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
            if (param == null || param.AsInteger() != 1 )
            {
                error = LocationError.FloorNotStructural;
                throw new NotSupportedException("Element not supported.");
            }
            // Failures are reported two ways. A missing top face, face or plane returns null with
            // the error set, while later failures throw NotSupportedException.
            var surfaceReferences = HostObjectUtils.GetTopFaces(RVTElement);
            if(surfaceReferences.Count == 0)
            {
                error = LocationError.FloorGeometryNotSupported;

                return null;
            }
            // Only the first top face is used, even when the floor has several.
            Autodesk.Revit.DB.Face surface = RVTElement.GetGeometryObjectFromReference(surfaceReferences.FirstOrDefault()) as Autodesk.Revit.DB.Face;
            if (surface == null)
            {
                error = LocationError.FloorGeometryNotSupported;
                return null;
            }
            var bb = surface.GetBoundingBox();
            // The centre of the UV bounding box: Min (0,0) and Max (4,2) give (2,1). The normal
            // and plane origin are both taken at that UV point.
            UV centerUV = bb.Min + (0.5 * (bb.Max - bb.Min));             
            var normal = surface.ComputeNormal(centerUV);              
            var workPlane = Plane.ByOriginNormal(surface.Evaluate(centerUV).ToPoint(), normal.ToVector());
            if (workPlane == null)
            {
                error = LocationError.FloorGeometryNotSupported;
                return null;
            }
            // The work plane is passed to the floor's cut-out removal extension, and that
            // extension does the actual hole removal.
            var surfaceWithNoCutOuts = RVTElement.GetSurfaceWithoutCutOuts(workPlane);
            if (surfaceWithNoCutOuts == null)
            {
                error = LocationError.FloorGeometryNotSupported;
                throw new NotSupportedException("Element not supported.");
            }
            var surfaces = surfaceWithNoCutOuts.SuppsDynCore().GetOuterSurfaces();
            if (surfaces.Count == 0)
            {
                error = LocationError.FloorGeometryNotSupported;
                throw new NotSupportedException("Element not supported.");
            }
            // A single outer surface that fails validation rejects the whole floor. The surface
            // that is returned is the complete one from before the split, not any single outer
            // surface.
            for (int i = 0; i < surfaces.Count; i++)
            {
                Extensions.SurfaceValidForAnalyticalPanelStatusEnum surfaceValidForAnalyticalPanelStatus = Extensions.SurfaceValidForAnalyticalPanelStatusEnum.NotValidForRevit;
                if (!surfaces[i].IsValidForAnalyticalPanel(out surfaceValidForAnalyticalPanelStatus))
                {
                    error = LocationError.FloorGeometryNotSupported;
                    throw new NotSupportedException("Element not supported.");
                }
            }
            error = LocationError.NoError;
            return surfaceWithNoCutOuts;
        }

        /// <summary>
        /// Always true, even though GetActualLocation can still throw or return null for a given
        /// floor.
        /// </summary>
        public override bool HasActualLocation()
        {
            return true;
        }

        #endregion
    }
}
