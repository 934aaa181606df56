// Plain stand-in for the geometry of the Revit API (Autodesk.Revit.DB in RevitAPI.dll), a CAD host that no registry
// serves. Lines and arcs are modelled; ellipses, NURBS, Hermite splines and helices only as types. A face is planar,
// with its outer loop first and any opening loops after it, each counter-clockwise about the face's outward normal.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ BasisX => new XYZ(1, 0, 0);

        internal XYZ Add(XYZ source)
        {
            return new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        }

        public XYZ Subtract(XYZ source)
        {
            return new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        }

        public XYZ Multiply(double value)
        {
            return new XYZ(X * value, Y * value, Z * value);
        }

        public double DotProduct(XYZ source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        internal XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        internal XYZ Normalize()
        {
            return Multiply(1 / Math.Sqrt(DotProduct(this)));
        }
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }

        public static UV operator +(UV left, UV right)
        {
            return new UV(left.U + right.U, left.V + right.V);
        }

        public static UV operator -(UV left, UV right)
        {
            return new UV(left.U - right.U, left.V - right.V);
        }

        public static UV operator *(double value, UV right)
        {
            return new UV(value * right.U, value * right.V);
        }
    }

    public class BoundingBoxUV
    {
        public UV Min { get; set; }

        public UV Max { get; set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    public class Transform
    {
        private Transform()
        {
        }

        public static Transform Identity => new Transform { Origin = new XYZ(0, 0, 0), BasisX = XYZ.BasisX, BasisY = new XYZ(0, 1, 0), BasisZ = new XYZ(0, 0, 1) };

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public static Transform CreateTranslation(XYZ vector)
        {
            Transform translation = Identity;
            translation.Origin = vector;
            return translation;
        }

        internal XYZ OfVector(XYZ vector)
        {
            return BasisX.Multiply(vector.X).Add(BasisY.Multiply(vector.Y)).Add(BasisZ.Multiply(vector.Z));
        }

        internal XYZ OfPoint(XYZ point)
        {
            return Origin.Add(OfVector(point));
        }
    }

    public class GeometryObject
    {
    }

    public abstract class Curve : GeometryObject
    {
        public virtual XYZ GetEndPoint(int index)
        {
            // Only Line and Arc override this, so Ellipse, NurbSpline, HermiteSpline and
            // CylindricalHelix throw here, though Revit gives their end points.
            throw new NotSupportedException("Not modelled by the Revit API stand-in.");
        }

        public virtual Curve CreateTransformed(Transform transform)
        {
            throw new NotSupportedException("Not modelled by the Revit API stand-in.");
        }
    }

    public class Line : Curve
    {
        private readonly XYZ _start;

        private readonly XYZ _end;

        private Line(XYZ start, XYZ end)
        {
            _start = start;
            _end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            return new Line(endpoint1, endpoint2);
        }

        public override XYZ GetEndPoint(int index)
        {
            return index == 0 ? _start : _end;
        }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Line(transform.OfPoint(_start), transform.OfPoint(_end));
        }
    }

    // Kept from its start: XDirection points from the centre to the start, YDirection along the arc's sense.
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double sweep)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection;
            YDirection = yDirection;
            Sweep = sweep;
        }

        internal XYZ Center { get; }

        internal double Radius { get; }

        internal XYZ XDirection { get; }

        internal XYZ YDirection { get; }

        internal double Sweep { get; }

        // Angles in radians, counter-clockwise about xAxis x yAxis.
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            XYZ x = xAxis.Normalize();
            XYZ y = yAxis.Normalize();
            XYZ start = x.Multiply(Math.Cos(startAngle)).Add(y.Multiply(Math.Sin(startAngle)));
            XYZ across = x.Multiply(-Math.Sin(startAngle)).Add(y.Multiply(Math.Cos(startAngle)));
            return new Arc(center, radius, start, across, endAngle - startAngle);
        }

        public override XYZ GetEndPoint(int index)
        {
            double angle = index == 0 ? 0 : Sweep;
            return Center.Add(XDirection.Multiply(Radius * Math.Cos(angle))).Add(YDirection.Multiply(Radius * Math.Sin(angle)));
        }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Arc(transform.OfPoint(Center), Radius, transform.OfVector(XDirection), transform.OfVector(YDirection), Sweep);
        }
    }

    public class Ellipse : Curve
    {
    }

    public class NurbSpline : Curve
    {
    }

    public class HermiteSpline : Curve
    {
    }

    public class CylindricalHelix : Curve
    {
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves;

        private CurveLoop(IEnumerable<Curve> curves)
        {
            _curves = curves.ToList();
        }

        public static CurveLoop Create(IList<Curve> curves)
        {
            // No check is made here, whereas Revit's CurveLoop.Create throws when the curves are
            // not contiguous.
            return new CurveLoop(curves);
        }

        public static CurveLoop CreateViaTransform(CurveLoop curveLoop, Transform transform)
        {
            return new CurveLoop(curveLoop.Select(curve => curve.CreateTransformed(transform)));
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return _curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CurveArray : List<Curve>
    {
    }

    public class CurveArrArray : List<CurveArray>
    {
    }

    // A planar face; its UV are coordinates along its first edge and across it.
    public class Face : GeometryObject
    {
        private readonly IList<CurveLoop> _edgeLoops;

        private readonly XYZ _origin;

        private readonly XYZ _uDirection;

        private readonly XYZ _vDirection;

        public Face(IList<CurveLoop> edgeLoops)
        {
            _edgeLoops = edgeLoops;
            List<XYZ> outer = OuterPoints();
            XYZ newell = new XYZ(0, 0, 0);
            for (int i = 0; i < outer.Count; i++)
            {
                newell = newell.Add(outer[i].CrossProduct(outer[(i + 1) % outer.Count]));
            }
            Normal = newell.Normalize();
            _origin = outer[0];
            _uDirection = outer[1].Subtract(outer[0]).Normalize();
            _vDirection = Normal.CrossProduct(_uDirection);
        }

        internal XYZ Normal { get; }

        internal List<XYZ> OuterPoints()
        {
            return _edgeLoops[0].Select(curve => curve.GetEndPoint(0)).ToList();
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            return _edgeLoops;
        }

        public BoundingBoxUV GetBoundingBox()
        {
            List<UV> uvs = OuterPoints().Select(point => new UV(point.Subtract(_origin).DotProduct(_uDirection), point.Subtract(_origin).DotProduct(_vDirection))).ToList();
            return new BoundingBoxUV { Min = new UV(uvs.Min(uv => uv.U), uvs.Min(uv => uv.V)), Max = new UV(uvs.Max(uv => uv.U), uvs.Max(uv => uv.V)) };
        }

        public XYZ ComputeNormal(UV point)
        {
            // The UV point is ignored; the face is planar, so Revit too would give the same normal
            // at any point.
            return Normal;
        }

        public XYZ Evaluate(UV params_)
        {
            return _origin.Add(_uDirection.Multiply(params_.U)).Add(_vDirection.Multiply(params_.V));
        }
    }

    public class Solid : GeometryObject
    {
        public Solid(IList<Face> faces)
        {
            Faces = faces;
        }

        public IList<Face> Faces { get; }

        public BoundingBoxXYZ GetBoundingBox()
        {
            List<XYZ> points = Faces.SelectMany(face => face.OuterPoints()).ToList();
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }
    }
}
