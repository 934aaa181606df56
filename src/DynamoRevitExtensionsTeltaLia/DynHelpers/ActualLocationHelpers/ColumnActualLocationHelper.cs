/*
 * Builds a line for a Revit column. First it sorts the column into one of four states: driving
 * curve, straight location curve, location point, or unsupported. A driving curve, or a straight
 * location line with any setback extension applied, is handed to the base class. A point-located
 * column is rebuilt as a line through a chain of fallbacks: family base and top levels, then
 * instance level plus the solid's height, then the scheduled base offset, and last the structural
 * section centre curve. A fallback only returns when its two points differ; otherwise the next one
 * is tried. When no route works, the method throws NotSupportedException.
 */
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using DynamoCoreExtensionsTeltaLia;
using DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt;
using Revit.GeometryConversion;
using System;
using System.Collections.Generic;
using System.Linq;
using Element = Revit.Elements.Element;
using Curve = Autodesk.DesignScript.Geometry.Curve;
using Line = Autodesk.DesignScript.Geometry.Line;
using Point = Autodesk.DesignScript.Geometry.Point;

namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    /// <summary>
    /// Wraps the final location of a column.
    /// </summary>
    internal sealed class ColumnActualLocationHelper: LinearElementActualLocationHelper
    {
        #region methods
        internal ColumnActualLocationHelper(Element element) : base(element) { }
        /// <summary>
        /// The state is worked out first. Each state is then handled by one branch or fallback
        /// chain, and any path that produces no line ends at the shared throw at the bottom.
        /// </summary>
        public override Geometry GetActualLocation(out LocationError error, out string exceptionMessage)
        {
            ActualLocationCurveState actualLocationCurveState = getActualLocationState();
            // Both out values are assigned before the branches because the base-class helpers take
            // them by ref, which needs them definitely assigned. They stay NoError and "" unless a
            // helper or the final throw changes them.
            error = LocationError.NoError;
            exceptionMessage = "";
            if (actualLocationCurveState == ActualLocationCurveState.HasActualLocation_ByDrivingCurve)
            {
                return byDrivingCurve(ref error, ref exceptionMessage);
            }
            if(actualLocationCurveState == ActualLocationCurveState.HasActualLocation_ByLineLocationCurveWithOptionalExtension)
            {
                // This branch is only reached when the location curve is a Revit Line. The base
                // class may lengthen each end using the setback parameters listed at the bottom of
                // this class.
                return extendStartEndIfApplied(Element.GetLocation() as Curve, ref error, ref exceptionMessage);
            }
            // SCENARIOS WHERE THE LOCATION CURVE CANNOT BE OBTAINED. ASSUMPTIONS MUST BE MADE. COMMON USE CASE: STRUCTURAL INFRA COLUMN.
            if (actualLocationCurveState == ActualLocationCurveState.HasActualLocation_ByLocationPoint)
            {
                Point start = Point.ByCoordinates(0,0,0);
                Point end = Point.ByCoordinates(0,0,0);
                Point location = Element.GetLocation() as Point;
                Level startLevel = null;
                Level endLevel = null;
                Level level = null;
                // The two family level parameters are read separately. The first fallback below
                // runs only when both resolve to Level elements.
                Parameter param = RVTElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                if (param != null && param.HasValue)
                {
                    startLevel = Document.GetElement(param.AsElementId()) as Level;
                }
                param = RVTElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
                if (param != null && param.HasValue)
                {
                    endLevel = Document.GetElement(param.AsElementId()) as Level;
                }
                // FREESTANDING, SCENARIOS WHERE LEVELS CAN BE OBTAINED. SHOULD BE A VERTICAL LINE. ASSUMPTIONS OF STRAIGHTNESS.
                if(startLevel != null && endLevel != null)
                {
                    double baseOffset = 0;
                    double topOffset = 0;
                    param = RVTElement.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
                    if (param != null && param.HasValue)
                    {
                        baseOffset = param.AsDouble();
                    }
                    param = RVTElement.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
                    if (param != null && param.HasValue)
                    {
                        topOffset = param.AsDouble();
                    }
                    // Elevations and offsets are added in Revit internal units before conversion.
                    // For example, base level 0 with offset 0 and top level 12 with offset -2 give
                    // internal Z values of 0 and 10, which are then converted to Dynamo units.
                    double startZ = Converter.FromRevit(startLevel.ProjectElevation + baseOffset);
                    double endZ = Converter.FromRevit(endLevel.ProjectElevation + topOffset);
                    start = Point.ByCoordinates(location.X, location.Y, startZ);
                    end = Point.ByCoordinates(location.X, location.Y, endZ);
                    // Matching base and top heights give a zero-length line, so control falls
                    // through to the next fallback instead of returning.
                    if (!start.IsAlmostEqualTo(end))
                    {
                        return Line.ByStartPointEndPoint(start, end);
                    }
                }

                // Second fallback: the column has an instance base level but not both family
                // levels. The height is not read from a parameter; it comes from the element's
                // solid.
                param = RVTElement.get_Parameter(BuiltInParameter.INSTANCE_BASE_LEVEL_PARAM);
                if (param != null && param.HasValue)
                {
                    level = Document.GetElement(param.AsElementId()) as Level;
                }

                // FREESTANDING, SCENARIOS WHERE LEVELS CAN NOT BE OBTAINED, BUT SOLID BOUNDING BOX CAN BE OBTAINED. SHOULD BE A VERTICAL LINE. ASSUMPTIONS OF STRAIGHTNESS.
                if (level != null)
                {
                    double baseOffset = 0;
                    param = RVTElement.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM);
                    if (param != null && param.HasValue)
                    {
                        Options solidOptions = new Options();
                        solidOptions.DetailLevel = ViewDetailLevel.Fine;
                        // Only the first solid returned at Fine detail is used. If there is no
                        // solid or no bounding box, this fallback is skipped without using the
                        // offset parameter.
                        Autodesk.Revit.DB.Solid solid = RVTElement.GetRvtElementSolids(solidOptions).FirstOrDefault();
                        if (solid != null)
                        {
                            BoundingBoxXYZ bb = solid.GetBoundingBox();
                            if(bb != null)
                            {
                                baseOffset = param.AsDouble();
                                double startZ = Converter.FromRevit(level.ProjectElevation + baseOffset);
                                // The top is the base Z plus the vertical extent of the solid's
                                // bounding box. With base at 3 and a box from Z 1 to 5, the top is
                                // 3 + 4 = 7 in converted units.
                                double endZ = startZ + Converter.FromRevit(bb.Max.Z - bb.Min.Z);
                                start = Point.ByCoordinates(location.X, location.Y, startZ);
                                end = Point.ByCoordinates(location.X, location.Y, endZ);
                                if (!start.IsAlmostEqualTo(end))
                                {
                                    return Line.ByStartPointEndPoint(start, end);
                                }
                            }
                        }
                    }
                }
                // FREESTANDING, SCENARIOS WHERE LEVELS CAN  ALL NOT BE OBTAINED, LAST RESORT ASSUMPTION.
                param = RVTElement.get_Parameter(BuiltInParameter.INSTANCE_SCHEDULED_BASE_LEVEL_OFFSET_PARAM);
                // Third fallback: the line starts at the location point and rises by the scheduled
                // base offset value. A zero offset makes start equal end, so this fallback is
                // skipped.
                if (param != null && param.HasValue)
                {
                    start = location;
                    end = location.Translate(0, 0, Converter.FromRevit(param.AsDouble())) as Point;
                    if (!start.IsAlmostEqualTo(end))
                    {
                        return Line.ByStartPointEndPoint(start, end);
                    }
                }
                // generic structural analysis definition, BIM elements drawn within this scope are governed with other rules.
                // STRUCTURAL: non revit metric units, US imperial units can not be trusted here. REVIT CONVERTS IT IN FOOTS.
                StructuralElementDefinitionData data = null;
                // Last fallback: use the centre curve from the structural section definition data.
                // Only a Success return with non-null data and a non-null centre curve is used.
                if (StructuralSectionUtils.GetStructuralElementDefinitionData(Document, RVTElement.Id, ref data) == StructuralSectionErrorCode.Success)
                {
                    if (data != null)
                    {
                        if (data.CenterCurve != null)
                        {
                            start = data.CenterCurve.GetEndPoint(0).ToPoint();
                            end = data.CenterCurve.GetEndPoint(1).ToPoint();
                            if (!start.IsAlmostEqualTo(end))
                            {
                                // The line is oriented bottom to top. Endpoints at Z 5 and Z 2
                                // give a line from Z 2 to Z 5.
                                if (MathComparisonUtils.IsLessThan(end.Z, start.Z))
                                {
                                    return Line.ByStartPointEndPoint(end, start);
                                }
                                else
                                {
                                    return Line.ByStartPointEndPoint(start, end);
                                }
                            }
                        }
                    }
                }
            }
            // All unsupported states, and point-located columns where every fallback failed, end
            // here. The error code is set before the exception is thrown.
            error = LocationError.ColumnGeometryNotSupported;
            throw new NotSupportedException("Element not supported.");
        }

        /// <summary>
        /// True for every state except unsupported. A point-located column still reports true even
        /// when all of GetActualLocation's fallbacks fail and it throws.
        /// </summary>
        public override bool HasActualLocation()
        {
            ActualLocationCurveState state = getActualLocationState();
            return state == ActualLocationCurveState.HasActualLocation_ByDrivingCurve || state == ActualLocationCurveState.HasActualLocation_ByLineLocationCurveWithOptionalExtension || state == ActualLocationCurveState.HasActualLocation_ByLocationPoint;
        }

        #endregion

        #region utils
        /// <summary>
        /// The first three values are the states GetActualLocation can handle. The fourth leads
        /// straight to the NotSupportedException.
        /// </summary>
        private enum ActualLocationCurveState
        {
            HasActualLocation_ByDrivingCurve, 
            HasActualLocation_ByLineLocationCurveWithOptionalExtension, 
            HasActualLocation_ByLocationPoint,
            NoActualLocation_General_ElementTypeNotSupported
        }

        /// <summary>
        /// GENERIC 2D LINE LOCATION PARSING, PARSING PARAMETERS CAN VARY PER FAMILY CATEGORY
        /// </summary>
        private ActualLocationCurveState getActualLocationState()
        {
            // The order of checks matters. A driving curve from the base class wins over the
            // element's own Location, and a point location is tested before a curve location.
            // Curve locations that are not straight lines, such as arcs, fall through to
            // unsupported.
            if (DrivingCurve != null)
                return ActualLocationCurveState.HasActualLocation_ByDrivingCurve;
            
            if (RVTElement.Location is LocationPoint)
            {
                return ActualLocationCurveState.HasActualLocation_ByLocationPoint;
            }

            if ((RVTElement.Location as LocationCurve)?.Curve is Autodesk.Revit.DB.Line)
                return ActualLocationCurveState.HasActualLocation_ByLineLocationCurveWithOptionalExtension;

            return ActualLocationCurveState.NoActualLocation_General_ElementTypeNotSupported;
        }

        /// <summary>
        /// Gives the base class the parameter it reads to extend the start of the location line.
        /// Here that is the section end setback.
        /// </summary>
        protected override List<BuiltInParameter> getParametersToExtendStartIds()
        {
            return new List<BuiltInParameter>
            {
                BuiltInParameter.STRUCTURAL_SECTION_END_SETBACK
            };
        }

        /// <summary>
        /// Gives the base class the parameter for extending the end of the line. Here that is the
        /// section start setback.
        /// </summary>
        protected override List<BuiltInParameter> getParametersToExtendEndIds()
        {
            return new List<BuiltInParameter>
            {
                BuiltInParameter.STRUCTURAL_SECTION_START_SETBACK
            };
        }

        #endregion
    }
}
