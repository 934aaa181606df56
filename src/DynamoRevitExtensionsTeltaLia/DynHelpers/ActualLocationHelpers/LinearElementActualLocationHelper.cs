/*
 * Builds the actual location curve of a linear family instance as Dynamo geometry, either from the
 * instance's driving curve or from its location curve placed in a local coordinate system and then
 * moved by the Revit instance transform. Every path ends in extendStartEndIfApplied, which
 * lengthens or trims each end by the parameters that derived classes list through the two abstract
 * methods. The curve comes back as the return value. Problems come back through the ref error and
 * exceptionMessage arguments, and a null return means there is no curve or an extension is too
 * large for the curve.
 */
using System;
using System.Collections.Generic;

using Revit.GeometryConversion;

namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    /// <summary>
    /// Base for FamilyInstance helpers whose location is a curve; subclasses only supply the
    /// extension parameter lists.
    /// </summary>
    internal abstract class LinearElementActualLocationHelper : ActualLocationHelper<Autodesk.Revit.DB.FamilyInstance>
    {
        private Autodesk.Revit.DB.Curve _drivingCurve;

        internal LinearElementActualLocationHelper(Revit.Elements.Element element) : base(element) { }

        public Autodesk.Revit.DB.Curve DrivingCurve
        {
            get
            {
                // A null result is not remembered, so every access on an element without a driving
                // curve calls the extension again and catches InapplicableDataException again.
                if (_drivingCurve == null)
                {
                    try
                    {
                        _drivingCurve = RevitExtensionsTeltaLia.Extensions.GetDrivingCurveFromFamilyInst(this.RVTElement);
                    }
                    catch (Autodesk.Revit.Exceptions.InapplicableDataException)
                    {
                        //Revit elements, which do not have any driving curve.
                        this._drivingCurve = null;
                    }
                }
                return _drivingCurve;
            }
        }

        /// <summary>
        /// Bit flags so both mirrors can be combined, as byEllipseTransform does; HasFlag on None
        /// returns false for the other members.
        /// </summary>
        [Flags]
        protected enum byCurveTransformCsTransformation
        {
            None = 0,
            MirrorGeometry_Plane_NormalIsXAxis = 1,
            MirrorCs_Plane_NormalIsYAxis = 2,
        }

        /// <summary>
        /// Returns null without touching error when the element has no driving curve; otherwise the
        /// converted curve goes through the end extensions.
        /// </summary>
        protected Autodesk.DesignScript.Geometry.Curve byDrivingCurve(ref LocationError error, ref string exceptionMessage)
        {
            if (DrivingCurve == null)
            {
                return null;
            }

            return extendStartEndIfApplied(DrivingCurve.ToProtoType(), ref error, ref exceptionMessage);
        }

        protected Autodesk.DesignScript.Geometry.Line byLineTransform(ref LocationError error, ref string exceptionMessage)
        {
            // Lines use the coordinate system at mid-parameter 0.5, turned by 90 about its own Z
            // axis, before the element transform is applied.
            return byCurveTransform(0.5, ref error, ref exceptionMessage, 90) as Autodesk.DesignScript.Geometry.Line;
        }

        protected Autodesk.DesignScript.Geometry.Arc byArcTransform(ref LocationError error, ref string exceptionMessage)
        {
            // The sign of the Z axis at the start of the location curve picks the mirror: above
            // zero the rotated system is used as is, otherwise (Z exactly 0 included) it is
            // mirrored in the plane through its origin with normal Y.
            if (csOnElementLocationCurve(0.0).ZAxis.Z > 0)
            {
                return byCurveTransform(0, ref error, ref exceptionMessage, 90) as Autodesk.DesignScript.Geometry.Arc;
            }
            else
            {
                return byCurveTransform(0, ref error, ref exceptionMessage, 90, byCurveTransformCsTransformation.MirrorCs_Plane_NormalIsYAxis) as Autodesk.DesignScript.Geometry.Arc;
            }
        }

        protected Autodesk.DesignScript.Geometry.EllipseArc byEllipseTransform(ref LocationError error, ref string exceptionMessage)
        {
            // Both flags can be set together: a downward Z axis mirrors the coordinate system, and
            // a Y axis with negative X mirrors the finished curve, so Z.z = -1 and Y.x = -0.5 give
            // both.
            var cs = csOnElementLocationCurve(0.0);
            var transformFlag = byCurveTransformCsTransformation.None;
            if (cs.ZAxis.Z < 0)
            {
                transformFlag = transformFlag | byCurveTransformCsTransformation.MirrorCs_Plane_NormalIsYAxis;
            }
            if (cs.YAxis.X < 0)
            {
                transformFlag = transformFlag | byCurveTransformCsTransformation.MirrorGeometry_Plane_NormalIsXAxis;
            }
            return byCurveTransform(0, ref error, ref exceptionMessage, 90d, transformFlag) as Autodesk.DesignScript.Geometry.EllipseArc;
        }

        /// <summary>
        /// Steps run in a fixed order: rotate the frame, mirror the frame, map the curve into it,
        /// apply the instance transform, mirror the result, then extend the ends. Reordering them
        /// changes the curve.
        /// </summary>
        protected Autodesk.DesignScript.Geometry.Curve byCurveTransform(double onCurveCsParameter, ref LocationError error, ref string exceptionMessage, double onCurveCsRotation = 0.0, byCurveTransformCsTransformation csTransformation = byCurveTransformCsTransformation.None)
        {
            var curve = Element.GetLocation() as Autodesk.DesignScript.Geometry.Curve;
            var csDriven = curve.CoordinateSystemAtParameter(onCurveCsParameter);

            if (onCurveCsRotation != 0.0)
            {
                csDriven = csDriven.Rotate(csDriven.Origin, csDriven.ZAxis, onCurveCsRotation);
            }
            if (csTransformation.HasFlag(byCurveTransformCsTransformation.MirrorCs_Plane_NormalIsYAxis))
            {
                csDriven = csDriven.Mirror(Autodesk.DesignScript.Geometry.Plane.ByOriginNormal(csDriven.Origin, csDriven.YAxis));
            }


            // Transform(from, to) maps the curve out of csDriven into the identity frame, so the
            // point at onCurveCsParameter lands on the origin.
            var c = curve.Transform(csDriven, Autodesk.DesignScript.Geometry.CoordinateSystem.Identity()) as Autodesk.DesignScript.Geometry.Curve;
            Autodesk.Revit.DB.Transform rvtElementTransformation = this.RVTElement.GetTransform();
            // Round trip through the Revit type so the instance Transform can be applied with
            // CreateTransformed.
            var locationCurveTransformed = c.ToRevitType(true).CreateTransformed(rvtElementTransformation).ToProtoType();

            if (csTransformation.HasFlag(byCurveTransformCsTransformation.MirrorGeometry_Plane_NormalIsXAxis))
            {
                // mirroring the created geometry according to a plane created by normal of csDriven.XAxis vector.
                locationCurveTransformed = locationCurveTransformed.Mirror(Autodesk.DesignScript.Geometry.Plane.ByOriginNormal(csDriven.Origin, csDriven.XAxis)) as Autodesk.DesignScript.Geometry.Curve;
            }

            locationCurveTransformed = this.extendStartEndIfApplied(locationCurveTransformed, ref error, ref exceptionMessage);
            return locationCurveTransformed;
        }

        private List<Autodesk.Revit.DB.BuiltInParameter> parametersToExtendStartIds => getParametersToExtendStartIds();

        private List<Autodesk.Revit.DB.BuiltInParameter> parametersToExtendEndIds => getParametersToExtendEndIds();

        /// <summary>
        /// Sums all start parameters, then all end parameters, each converted with
        /// Converter.FromRevit; missing or empty parameters add nothing. A positive sum extends
        /// that end, a negative one trims it, and a near-zero sum is skipped. Example: length 10,
        /// start -2 trims at segment length 2 leaving 8; end -3 then trims at 8 - 3 = 5, leaving 5.
        /// </summary>
        protected Autodesk.DesignScript.Geometry.Curve extendStartEndIfApplied(Autodesk.DesignScript.Geometry.Curve curve, ref LocationError error, ref string exceptionMessage)
        {
            if (curve == null)
            {
                return null;
            }
            Autodesk.DesignScript.Geometry.Curve c = curve;
            try
            {
                double startExtension = 0.0;
                Autodesk.Revit.DB.Parameter parameterExtension = null;

                foreach (var builtInParameter in parametersToExtendStartIds)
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

                if (!Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(startExtension, 0.0))
                {
                    if (Autodesk.Revit.DB.MathComparisonUtils.IsGreaterThan(startExtension, 0.0))
                    {
                        c = c.ExtendStart(startExtension);
                    }
                    else if (Math.Abs(startExtension) < c.Length) //assuming startExtension is lower than 0.0
                    {
                        // TrimByStartParameter takes a parameter, so the trim distance is first
                        // turned into one with ParameterAtSegmentLength.
                        c = c.TrimByStartParameter(c.ParameterAtSegmentLength(Math.Abs(startExtension)));
                        if (c != null)
                        {
                            c = c.ToRevitType(true).ToProtoType();
                        }
                    }
                    else
                    {
                        // A trim equal to or longer than the curve sets the error and returns
                        // null; in every other case error keeps the caller's value.
                        error = LocationError.StartEndExtensionBiggerThanLength;
                        return null;
                    }
                }

                double endExtension = 0.0;

                foreach (var builtInParameter in parametersToExtendEndIds)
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

                if (!Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(endExtension, 0.0))
                {
                    if (Autodesk.Revit.DB.MathComparisonUtils.IsGreaterThan(endExtension, 0.0))
                    {
                        c = c.ExtendEnd(endExtension);
                    }
                    else if (Math.Abs(endExtension) < c.Length) //assuming endExtension is lower than 0.0
                    {
                        // Measured on the curve already changed at the start, so its current
                        // Length is used.
                        c = c.TrimByEndParameter(c.ParameterAtSegmentLength(c.Length - Math.Abs(endExtension)));
                        if (c != null)
                        {
                            c = c.ToRevitType(true).ToProtoType();
                        }
                    }
                    else
                    {
                        error = LocationError.StartEndExtensionBiggerThanLength;
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is kept; the curve as it stood when the exception occurred,
                // possibly changed at the start only, is still returned.
                exceptionMessage = e.Message;
            }
            return c;
        }

        /// <summary>
        /// Used for the arc and ellipse mirror choices here and for the orientation checks in
        /// derived classes.
        /// </summary>
        protected Autodesk.DesignScript.Geometry.CoordinateSystem csOnElementLocationCurve(double parameter)
        {
            var locationCurve = Element.GetLocation() as Autodesk.DesignScript.Geometry.Curve;
            return locationCurve.CoordinateSystemAtParameter(parameter);
        }

        protected abstract List<Autodesk.Revit.DB.BuiltInParameter> getParametersToExtendStartIds();

        protected abstract List<Autodesk.Revit.DB.BuiltInParameter> getParametersToExtendEndIds();

    }
}
