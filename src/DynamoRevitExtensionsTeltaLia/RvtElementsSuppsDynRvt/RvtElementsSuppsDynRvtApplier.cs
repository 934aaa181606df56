/*
 * Adds a `SuppsDynRvt()` extension method to Revit curve loops that wraps the loop in its Dynamo
 * helper.
 */
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt.DB;

namespace DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt
{
    public static class RvtElementsSuppsDynRvtApplier
    {
        public static CurveLoopRvtSuppsDynRvt SuppsDynRvt(this CurveLoop curveLoop)
        {
            return new CurveLoopRvtSuppsDynRvt(curveLoop);
        }
    }
}
