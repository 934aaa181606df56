/*
 * Resolves the actual location of structural framing instances. getActualLocationState sorts each
 * element into one case from its driving curve, location curve type and parameter checks.
 * GetActualLocation turns a supported case into geometry through the base class transforms, or
 * sets a specific error and throws NotSupportedException. HasActualLocation reuses the same
 * classification by reading the case name, and the START_EXTENSION and END_EXTENSION parameters
 * feed both the base class trimming and the modified-geometry checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    internal sealed class StructuralFramingActualLocationHelper : LinearElementActualLocationHelper
    {
        internal StructuralFramingActualLocationHelper(Revit.Elements.Element element) : base(element) { }

        /// <summary>
        /// Successful paths return whatever the base method gives, which can be null, and error
        /// keeps the FramingGeometryNotSupported preset unless the extension step overwrites it.
        /// </summary>
        public override Autodesk.DesignScript.Geometry.Geometry GetActualLocation(out LocationError error, out string exceptionMessage)
        {
            ActualLocationCurveState status = getActualLocationState();

            // Preset so the general unsupported case, which falls through to the final else, still
            // carries an error.
            error = LocationError.FramingGeometryNotSupported;
            exceptionMessage = "";

            if (status == ActualLocationCurveState.HasActualLocation_ByDrivingCurve)
            {
                return byDrivingCurve(ref error, ref exceptionMessage);
            }
            else if (status == ActualLocationCurveState.HasActualLocation_ByLineTransform)
            {
                return byLineTransform(ref error, ref exceptionMessage);
            }
            else if (status == ActualLocationCurveState.HasActualLocation_ByArcTransform)
            {
                return byArcTransform(ref error, ref exceptionMessage);
            }
            else if (status == ActualLocationCurveState.HasActualLocation_ByEllipseTransform)
            {
                return byEllipseTransform(ref error, ref exceptionMessage);
            }
            else if (status == ActualLocationCurveState.NoActualLocation_ArcOfModifiedGeometry)
            {
                // error is an out parameter, so this value reaches the caller's variable before
                // the exception leaves the method; the same holds for the branches below.
                error = LocationError.FramingArcOfModifiedGeometry;
                throw new NotSupportedException("Elements based on Arcs with modified geometry are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_EllipseWithNonSingleGeometryFamily)
            {
                error = LocationError.FramingEllipseWithNonSingleGeometryFamily;
                throw new NotSupportedException("Elements based on Ellipses with not uniform geometry are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_EllipseOfModifiedGeometry)
            {
                error = LocationError.FramingEllipseOfModifiedGeometry;
                throw new NotSupportedException("Elements based on Ellipses with modified geometry are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_EllipseNotPlanar)
            {
                error = LocationError.FramingEllipseNotPlanar;
                throw new NotSupportedException("Elements based on non-planar Ellipses are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_EllipseRotated)
            {
                error = LocationError.FramingEllipseRotated;
                throw new NotSupportedException("Elements based on rotated Ellipses are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_NurbSplineOfModifiedGeometry)
            {
                error = LocationError.FramingNurbSplineOfModifiedGeometry;
                throw new NotSupportedException("Elements based on NurbSplines with modified geometry are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_NurbSplineWithNonSingleGeometryFamily)
            {
                error = LocationError.FramingNurbSplineWithNonSingleGeometryFamily;
                throw new NotSupportedException("Elements based on NurbSplines with not uniform geometry are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_HermiteSplineNotSupported)
            {
                error = LocationError.FramingHermiteSplineNotSupported;
                throw new NotSupportedException("Elements based on HermiteSplines are not supported.");
            }
            else if (status == ActualLocationCurveState.NoActualLocation_CylindricalHelixNotSupported)
            {
                error = LocationError.FramingCylindricalHelixNotSupported;
                throw new NotSupportedException("Elements based on CylindricalHelixes are not supported.");
            }
            else
            {
                // Reached for NoActualLocation_General_ElementTypeNotSupported, with error left at
                // its preset.
                throw new NotSupportedException("Element not supported.");
            }
        }

        public override bool HasActualLocation()
        {
            // Relies on the enum names: a case counts as supported exactly when its name starts
            // with Has, ignoring case, so renaming a member changes this result.
            if (getActualLocationState().ToString().StartsWith("Has", true, CultureInfo.InvariantCulture))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. A driving curve takes precedence
        /// over the location curve type, so any such element resolves to ByDrivingCurve unless it
        /// is a modified ellipse or an extended NurbSpline.
        /// </summary>
        private ActualLocationCurveState getActualLocationState()
        {
            // Stays null when there is no Location or it is not a LocationCurve, which ends in the
            // general unsupported case unless a driving curve exists.
            Autodesk.Revit.DB.Curve curve = null;
            if (this.RVTElement.Location != null)
            {
                Autodesk.Revit.DB.LocationCurve locationCurve = this.RVTElement.Location as Autodesk.Revit.DB.LocationCurve;
                if (locationCurve != null)
                {
                    curve = locationCurve.Curve;
                }
            }

            if (this.DrivingCurve != null)
            {
                // The non-short-circuit & evaluates both sides, so the parameter check runs even
                // when the curve is not an Ellipse.
                if (curve is Autodesk.Revit.DB.Ellipse & !ifElementHasNotModifiedGeometry())
                {
                    return ActualLocationCurveState.NoActualLocation_EllipseOfModifiedGeometry;
                }
                else if (curve is Autodesk.Revit.DB.NurbSpline & ifElementHasStartOrEndExtensions())
                {
                    return ActualLocationCurveState.NoActualLocation_NurbSplineOfModifiedGeometry;
                }
                else
                {
                    return ActualLocationCurveState.HasActualLocation_ByDrivingCurve;
                }
            }
            else if (curve is Autodesk.Revit.DB.Line)
            {
                // Straight members without a driving curve need no further checks.
                return ActualLocationCurveState.HasActualLocation_ByLineTransform;
            }
            else if (curve is Autodesk.Revit.DB.Arc)
            {
                // Arcs are supported only while the cut length still equals instance length plus
                // extensions.
                if (ifElementHasNotModifiedGeometry())
                {
                    return ActualLocationCurveState.HasActualLocation_ByArcTransform;
                }
                else
                {
                    return ActualLocationCurveState.NoActualLocation_ArcOfModifiedGeometry;
                }
            }
            else if (curve is Autodesk.Revit.DB.Ellipse)
            {
                // Ellipse checks run in this order and the first failing one names the error:
                // single geometry family, unmodified geometry, planarity, rotation.
                if (!ifElementIsASingleGeometryFamily())
                {
                    return ActualLocationCurveState.NoActualLocation_EllipseWithNonSingleGeometryFamily;
                }
                else if (!ifElementHasNotModifiedGeometry())
                {
                    return ActualLocationCurveState.NoActualLocation_EllipseOfModifiedGeometry;
                }
                else if (!ifElementIsPlanar())
                {
                    return ActualLocationCurveState.NoActualLocation_EllipseNotPlanar;
                }
                else if (!ifElementIsNotRotated())
                {
                    return ActualLocationCurveState.NoActualLocation_EllipseRotated;
                }
                else
                {
                    return ActualLocationCurveState.HasActualLocation_ByEllipseTransform;
                }
            }
            else if (curve is Autodesk.Revit.DB.NurbSpline)
            {
                // Reached only without a driving curve, since NurbSplines with one are handled
                // above.
                return ActualLocationCurveState.NoActualLocation_NurbSplineWithNonSingleGeometryFamily;
            }
            else if (curve is Autodesk.Revit.DB.HermiteSpline)
            {
                return ActualLocationCurveState.NoActualLocation_HermiteSplineNotSupported;
            }
            else if (curve is Autodesk.Revit.DB.CylindricalHelix)
            {
                return ActualLocationCurveState.NoActualLocation_CylindricalHelixNotSupported;
            }
            else
            {
                // Covers a null curve and any curve type not listed above.
                return ActualLocationCurveState.NoActualLocation_General_ElementTypeNotSupported;
            }
        }

        /// <summary>
        /// Compares cut length with instance length plus start and end extension, in the raw
        /// AsDouble values, after rounding both sides to 5 decimals; a missing extension counts as
        /// 0 and a missing length parameter gives false. Example: instance 10.0, start 0.5, end
        /// 0.25 and cut 10.75 give true, while a cut of 10.6 gives false.
        /// </summary>
        private bool ifElementHasNotModifiedGeometry()
        {
            var cutLength = RVTElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH);
            var instanceLength = RVTElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_LENGTH_PARAM);
            if (cutLength != null && instanceLength != null)
            {
                var startExtension = RVTElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.START_EXTENSION);
                var endExtension = RVTElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.END_EXTENSION);
                var startExtensionValue = startExtension != null ? startExtension.AsDouble() : 0;
                var endExtensionValue = endExtension != null ? endExtension.AsDouble() : 0;
                if (
                    Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(Math.Round(cutLength.AsDouble(), 5), Math.Round((instanceLength.AsDouble() + startExtensionValue + endExtensionValue), 5)))
                {
                    return true;
                }
            }
            return false;
        }

        private bool ifElementIsPlanar()
        {
            // Passes when the local X and Y axes at parameter 0 both have almost zero Z, that is,
            // both lie horizontally.
            var csOnLocationCurve = this.csOnElementLocationCurve(0.0);
            if (
                Autodesk.Revit.DB.MathComparisonUtils.IsAlmostZero(csOnLocationCurve.XAxis.Z)
                & Autodesk.Revit.DB.MathComparisonUtils.IsAlmostZero(csOnLocationCurve.YAxis.Z)
                )
            {
                return true;
            }
            return false;
        }

        private bool ifElementIsNotRotated()
        {
            // Only the X and Y components of the X axis are read. Example: (1,0,0) or (0,-1,0)
            // give |sum| = 1 and pass, while (0.707,0.707,0) gives 1.414 and fails.
            var csOnLocationCurve = this.csOnElementLocationCurve(0.0);
            if (
                Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(Math.Abs(csOnLocationCurve.XAxis.X + csOnLocationCurve.XAxis.Y), 1)
                )
            {
                return true;
            }
            return false;
        }

        private bool ifElementIsASingleGeometryFamily()
        {
            // True whenever a driving curve exists.
            return this.DrivingCurve != null;
        }

        /// <summary>
        /// Same summing as extendStartEndIfApplied, but it only reports whether either sum is away
        /// from zero; a start of 0.3 with an end of 0 returns true.
        /// </summary>
        private bool ifElementHasStartOrEndExtensions()
        {
            double startExtension = 0.0;
            Autodesk.Revit.DB.Parameter parameterExtension = null;

            foreach (var builtInParameter in getParametersToExtendStartIds())
            {
                parameterExtension = RVTElement.get_Parameter(builtInParameter);
                if (parameterExtension != null)
                {
                    if (parameterExtension.HasValue)
                    {
                        startExtension += DynamoCoreExtensionsTeltaLia.Converter.FromRevit(parameterExtension.AsDouble());
                    }
                }
            }

            double endExtension = 0.0;

            foreach (var builtInParameter in getParametersToExtendEndIds())
            {
                parameterExtension = RVTElement.get_Parameter(builtInParameter);
                if (parameterExtension != null)
                {
                    if (parameterExtension.HasValue)
                    {
                        endExtension += DynamoCoreExtensionsTeltaLia.Converter.FromRevit(parameterExtension.AsDouble());
                    }
                }
            }

            if (!Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(startExtension, 0.0) || !Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(endExtension, 0.0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A new list on each call; the base class reads it again every time it extends a curve.
        /// </summary>
        protected override List<Autodesk.Revit.DB.BuiltInParameter> getParametersToExtendStartIds()
        {
            return new List<Autodesk.Revit.DB.BuiltInParameter>() {
                                        Autodesk.Revit.DB.BuiltInParameter.START_EXTENSION
                                        };
        }
        protected override List<Autodesk.Revit.DB.BuiltInParameter> getParametersToExtendEndIds()
        {
            return new List<Autodesk.Revit.DB.BuiltInParameter>() {
                                        Autodesk.Revit.DB.BuiltInParameter.END_EXTENSION
                                        };
        }

        /// <summary>
        /// Only the names matter to HasActualLocation: every supported case must begin with Has,
        /// and no other may.
        /// </summary>
        private enum ActualLocationCurveState
        {
            // has actual location
            HasActualLocation_ByDrivingCurve = 0,
            HasActualLocation_ByLineTransform = 1,
            HasActualLocation_ByArcTransform = 2,
            HasActualLocation_ByEllipseTransform = 3,

            // no actual location
            NoActualLocation_General_ElementTypeNotSupported = 4,
            NoActualLocation_ArcOfModifiedGeometry = 5,
            NoActualLocation_EllipseWithNonSingleGeometryFamily = 6,
            NoActualLocation_EllipseOfModifiedGeometry = 7,
            NoActualLocation_EllipseNotPlanar = 8,
            NoActualLocation_EllipseRotated = 9,
            NoActualLocation_CylindricalHelixNotSupported = 10,
            NoActualLocation_HermiteSplineNotSupported = 11,
            NoActualLocation_NurbSplineWithNonSingleGeometryFamily = 12,
            NoActualLocation_NurbSplineOfModifiedGeometry = 13,
        }
    }
}
