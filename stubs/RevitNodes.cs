// Plain stand-in for DynamoRevit's RevitNodes (Revit.Elements wrappers and Revit.GeometryConversion), which no registry
// serves. Only what the library, its tests and its example call. Conversions take Revit feet to Dynamo metres and back.
using System;
using System.Collections.Generic;
using System.Linq;
using Revit.GeometryConversion;
using DB = Autodesk.Revit.DB;
using DS = Autodesk.DesignScript.Geometry;

namespace Revit.Elements
{
    public abstract class Element
    {
        internal Element(DB.Element internalElement)
        {
            InternalElement = internalElement;
        }

        public DB.Element InternalElement { get; }

        // Dynamo solids are not modelled by the stand-in.
        public DS.Solid[] Solids => null;

        public DS.Geometry GetLocation()
        {
            switch (InternalElement.Location)
            {
                case DB.LocationCurve locationCurve:
                    return locationCurve.Curve.ToProtoType();
                case DB.LocationPoint locationPoint:
                    return locationPoint.Point.ToPoint();
                default:
                    return null;
            }
        }
    }

    public class FamilyInstance : Element
    {
        internal FamilyInstance(DB.Element internalElement) : base(internalElement)
        {
        }

        public Element GetFamily => ((DB.FamilyInstance)InternalElement).Family.ToDSType(true);
    }

    public class StructuralFraming : Element
    {
        internal StructuralFraming(DB.Element internalElement) : base(internalElement)
        {
        }
    }

    public class Floor : Element
    {
        internal Floor(DB.Element internalElement) : base(internalElement)
        {
        }
    }

    public class Wall : Element
    {
        internal Wall(DB.Element internalElement) : base(internalElement)
        {
        }
    }

    internal sealed class UnknownElement : Element
    {
        internal UnknownElement(DB.Element internalElement) : base(internalElement)
        {
        }
    }

    public static class ElementWrapper
    {
        /// <summary>
        /// isRevitOwned is ignored here, unlike RevitNodes, where it governs who owns the Revit
        /// element.
        /// </summary>
        public static Element ToDSType(this DB.Element ele, bool isRevitOwned)
        {
            switch (ele)
            {
                case DB.Wall _:
                    return new Wall(ele);
                case DB.Floor _:
                    return new Floor(ele);
                case DB.FamilyInstance _ when ele.Category?.BuiltInCategory is DB.BuiltInCategory.OST_StructuralFraming or DB.BuiltInCategory.OST_StructuralColumns:
                    return new StructuralFraming(ele);
                case DB.FamilyInstance _:
                    return new FamilyInstance(ele);
                default:
                    return new UnknownElement(ele);
            }
        }
    }
}

namespace Revit.GeometryConversion
{
    public static class GeometryPrimitiveConverter
    {
        internal const double FeetToMetres = 0.3048;

        internal static double Factor(bool convertUnits)
        {
            return convertUnits ? FeetToMetres : 1;
        }

        public static DS.Point ToPoint(this DB.XYZ xyz, bool convertUnits = true)
        {
            return DS.Point.ByCoordinates(xyz.X * Factor(convertUnits), xyz.Y * Factor(convertUnits), xyz.Z * Factor(convertUnits));
        }

        public static DS.Vector ToVector(this DB.XYZ xyz)
        {
            return DS.Vector.ByCoordinates(xyz.X, xyz.Y, xyz.Z);
        }

        public static DB.XYZ ToXyz(this DS.Point pt, bool convertUnits = true)
        {
            return new DB.XYZ(pt.X / Factor(convertUnits), pt.Y / Factor(convertUnits), pt.Z / Factor(convertUnits));
        }

        internal static DB.XYZ ToXyz(this DS.Vector vector)
        {
            return new DB.XYZ(vector.X, vector.Y, vector.Z);
        }
    }

    public static class RevitToProtoCurve
    {
        public static DS.Curve ToProtoType(this DB.Curve revitCurve, bool performHostUnitConversion = true)
        {
            switch (revitCurve)
            {
                case DB.Line line:
                    return DS.Line.ByStartPointEndPoint(line.GetEndPoint(0).ToPoint(performHostUnitConversion), line.GetEndPoint(1).ToPoint(performHostUnitConversion));
                case DB.Arc arc:
                    return new DS.Arc(arc.Center.ToPoint(performHostUnitConversion), arc.XDirection.ToVector(), arc.YDirection.ToVector(),
                        arc.Radius * GeometryPrimitiveConverter.Factor(performHostUnitConversion), arc.Sweep);
                // An ellipse becomes a default ellipse without its geometry, and curves other than
                // lines and arcs throw, unlike RevitNodes, which converts them.
                case DB.Ellipse _:
                    return new DS.Ellipse();
                default:
                    throw new NotSupportedException("Not modelled by the RevitNodes stand-in.");
            }
        }
    }

    public static class ProtoToRevitCurve
    {
        public static DB.Curve ToRevitType(this DS.Curve crv, bool performHostUnitConversion)
        {
            switch (crv)
            {
                case DS.Line line:
                    return DB.Line.CreateBound(line.StartPoint.ToXyz(performHostUnitConversion), line.EndPoint.ToXyz(performHostUnitConversion));
                case DS.Arc arc:
                    return DB.Arc.Create(arc.CenterPoint.ToXyz(performHostUnitConversion), arc.Radius / GeometryPrimitiveConverter.Factor(performHostUnitConversion),
                        0, arc.Sweep, arc.XDirection.ToXyz(), arc.YDirection.ToXyz());
                // Only lines and arcs convert here; RevitNodes also converts other curve kinds,
                // such as NURBS curves.
                default:
                    throw new NotSupportedException("Not modelled by the RevitNodes stand-in.");
            }
        }
    }

    public static class RevitToProtoFace
    {
        // The face's outer loop as a planar surface.
        public static IEnumerable<DS.Surface> ToProtoType(this DB.Face revitFace)
        {
            // Inner loops are dropped here, so holes in the face vanish, unlike RevitNodes, which
            // keeps them.
            return new[] { DS.Surface.ByPatch(DS.PolyCurve.ByJoinedCurves(revitFace.GetEdgesAsCurveLoops()[0].Select(curve => curve.ToProtoType()), 1e-6)) };
        }
    }
}
