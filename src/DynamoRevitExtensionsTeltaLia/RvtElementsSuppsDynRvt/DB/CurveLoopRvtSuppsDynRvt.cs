/*
 * Turns a wrapped Revit curve loop into a Dynamo surface. Each curve is converted, the curves are
 * joined into one polycurve and the result is patched.
 */
using Autodesk.DesignScript.Geometry;
using DynamoCoreExtensionsTeltaLia;
using RevitExtensionsTeltaLia;
using Revit.GeometryConversion;
using System;
using System.Collections.Generic;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt.DB
{
    public class CurveLoopRvtSuppsDynRvt : BaseSuppsDynCore<Autodesk.Revit.DB.CurveLoop>
    {
        public CurveLoopRvtSuppsDynRvt(global::Autodesk.Revit.DB.CurveLoop curveLoop) : base(curveLoop) { }

        public Surface GetSurface(bool performHostUnitConversion = true)
        {
            List<Curve> protoCurves = new List<Curve>();
            foreach (var curve in this.Item)
            {
                if (curve != null)
                    protoCurves.Add(curve.ToProtoType(performHostUnitConversion));
            }
            try
            {
                // The join tolerance is Revit's internal value. It is converted with the curves
                // when they are converted, so tolerance and geometry stay in the same units. Any
                // failure while joining or patching returns null.
                double res = Converter.RevitJoinTolerance;
                
                res = performHostUnitConversion ? Converter.FromRevit(res) : res;
                return Surface.ByPatch(PolyCurve.ByJoinedCurves(protoCurves, res));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
