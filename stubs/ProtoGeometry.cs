// Plain stand-in for Dynamo's ProtoGeometry (Autodesk.DesignScript.Geometry), which runs over a solid-modelling kernel
// that no registry serves. Only what the library, its tests and its example call. Lines and arcs are modelled, with
// normalised parameters 0..1; ellipses only as types; a surface is a planar polygon whose boundary points run
// counter-clockwise about its normal, and a PolySurface is a list of them; solids are not modelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.DesignScript.Geometry
{
    public abstract class DesignScriptEntity : IDisposable
    {
        /// <summary>
        /// Does nothing in this stub, whereas in Dynamo disposing releases the geometry held by its
        /// modelling kernel.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Geometry : DesignScriptEntity
    {
        internal const double Tolerance = 1e-6;

        internal static NotSupportedException NotModelled()
        {
            return new NotSupportedException("Not modelled by the ProtoGeometry stand-in.");
        }

        // Every rigid move (translation, change of coordinate system, mirror) maps the geometry's points.
        internal virtual Geometry Map(Func<Point, Point> move)
        {
            // Only Point, Line and Arc override this, so Translate, Transform and Mirror throw
            // NotSupportedException here for surfaces and other geometry, which Dynamo moves.
            throw NotModelled();
        }

        public Geometry Translate(Vector direction)
        {
            return Map(point => point.Add(direction));
        }

        public Geometry Translate(double xTranslation, double yTranslation, double zTranslation)
        {
            return Translate(Vector.ByCoordinates(xTranslation, yTranslation, zTranslation));
        }

        // Takes coordinates in fromCoordinateSystem into contextCoordinateSystem.
        public Geometry Transform(CoordinateSystem fromCoordinateSystem, CoordinateSystem contextCoordinateSystem)
        {
            return Map(point =>
            {
                Vector local = fromCoordinateSystem.Origin.VectorTo(point);
                return contextCoordinateSystem.Origin
                    .Add(contextCoordinateSystem.XAxis.Scale(local.Dot(fromCoordinateSystem.XAxis)))
                    .Add(contextCoordinateSystem.YAxis.Scale(local.Dot(fromCoordinateSystem.YAxis)))
                    .Add(contextCoordinateSystem.ZAxis.Scale(local.Dot(fromCoordinateSystem.ZAxis)));
            });
        }

        public Geometry Mirror(Plane mirrorPlane)
        {
            return Map(mirrorPlane.Reflect);
        }

        public Geometry[] Intersect(Geometry other)
        {
            // Always throws in this stub; Dynamo returns the intersection geometry.
            throw NotModelled();
        }

        public virtual bool DoesIntersect(Geometry other)
        {
            throw NotModelled();
        }

        public virtual bool IsAlmostEqualTo(Geometry other)
        {
            throw NotModelled();
        }
    }

    public class Point : Geometry
    {
        private Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Point ByCoordinates(double x, double y, double z)
        {
            return new Point(x, y, z);
        }

        public Point Subtract(Vector vectorToSubtract)
        {
            return ByCoordinates(X - vectorToSubtract.X, Y - vectorToSubtract.Y, Z - vectorToSubtract.Z);
        }

        public Vector AsVector()
        {
            return Vector.ByCoordinates(X, Y, Z);
        }

        internal Point Add(Vector vector)
        {
            return ByCoordinates(X + vector.X, Y + vector.Y, Z + vector.Z);
        }

        internal Vector VectorTo(Point other)
        {
            return Vector.ByCoordinates(other.X - X, other.Y - Y, other.Z - Z);
        }

        internal double DistanceTo(Point other)
        {
            return VectorTo(other).Length;
        }

        internal override Geometry Map(Func<Point, Point> move)
        {
            return move(this);
        }

        public override bool IsAlmostEqualTo(Geometry other)
        {
            return other is Point point && DistanceTo(point) < Tolerance;
        }

        public override bool DoesIntersect(Geometry other)
        {
            // Only a point tested against a surface is answered here, by a containment test; any
            // other pair throws, unlike Dynamo.
            return other is Surface surface ? surface.Contains(this) : throw NotModelled();
        }
    }

    public class Vector : DesignScriptEntity
    {
        private Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        internal double Length => Math.Sqrt(Dot(this));

        public static Vector ByCoordinates(double x, double y, double z)
        {
            return new Vector(x, y, z);
        }

        public static Vector XAxis()
        {
            return new Vector(1, 0, 0);
        }

        public static Vector ZAxis()
        {
            return new Vector(0, 0, 1);
        }

        public double Dot(Vector vector)
        {
            return X * vector.X + Y * vector.Y + Z * vector.Z;
        }

        public Vector Cross(Vector vector)
        {
            return new Vector(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);
        }

        public Vector Scale(double scaleFactor)
        {
            return new Vector(X * scaleFactor, Y * scaleFactor, Z * scaleFactor);
        }

        public Vector Normalized()
        {
            return Scale(1 / Length);
        }

        internal Vector Add(Vector vector)
        {
            return new Vector(X + vector.X, Y + vector.Y, Z + vector.Z);
        }
    }

    public class CoordinateSystem : DesignScriptEntity
    {
        internal CoordinateSystem(Point origin, Vector xAxis, Vector yAxis, Vector zAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            ZAxis = zAxis;
        }

        public Point Origin { get; }

        public Vector XAxis { get; }

        public Vector YAxis { get; }

        public Vector ZAxis { get; }

        public static CoordinateSystem Identity()
        {
            return new CoordinateSystem(Point.ByCoordinates(0, 0, 0), Vector.XAxis(), Vector.ByCoordinates(0, 1, 0), Vector.ZAxis());
        }

        // Degrees, right-hand rule about axis (Rodrigues' rotation).
        public CoordinateSystem Rotate(Point origin, Vector axis, double degrees)
        {
            Vector k = axis.Normalized();
            double angle = degrees * Math.PI / 180;
            Vector Turn(Vector v) => v.Scale(Math.Cos(angle)).Add(k.Cross(v).Scale(Math.Sin(angle))).Add(k.Scale(k.Dot(v) * (1 - Math.Cos(angle))));
            return new CoordinateSystem(origin.Add(Turn(origin.VectorTo(Origin))), Turn(XAxis), Turn(YAxis), Turn(ZAxis));
        }

        public CoordinateSystem Mirror(Plane mirrorPlane)
        {
            return new CoordinateSystem(mirrorPlane.Reflect(Origin), mirrorPlane.Reflect(XAxis), mirrorPlane.Reflect(YAxis), mirrorPlane.Reflect(ZAxis));
        }
    }

    public class Plane : Geometry
    {
        private Plane(Point origin, Vector normal)
        {
            Origin = origin;
            Normal = normal.Normalized();
        }

        public Point Origin { get; }

        public Vector Normal { get; }

        public static Plane ByOriginNormal(Point origin, Vector normal)
        {
            return new Plane(origin, normal);
        }

        internal Vector Reflect(Vector vector)
        {
            return vector.Add(Normal.Scale(-2 * vector.Dot(Normal)));
        }

        internal Point Reflect(Point point)
        {
            return point.Add(Normal.Scale(-2 * Origin.VectorTo(point).Dot(Normal)));
        }
    }

    public class Curve : Geometry
    {
        /// <summary>
        /// Throws for curves the stub does not model, such as Ellipse and EllipseArc, whose length
        /// Dynamo computes.
        /// </summary>
        public virtual double Length => throw NotModelled();

        public Point StartPoint => PointAt(0);

        public Point EndPoint => PointAt(1);

        internal virtual Point PointAt(double parameter)
        {
            throw NotModelled();
        }

        // Unit tangent.
        internal virtual Vector TangentAt(double parameter)
        {
            throw NotModelled();
        }

        // The normal of the curve's plane (null for a line).
        internal virtual Vector PlaneNormal => null;

        // The same curve, run from parameter start to parameter end (outside 0..1 it is extended).
        internal virtual Curve Between(double start, double end)
        {
            throw NotModelled();
        }

        // Points along the curve from its start, its end left out.
        internal virtual IEnumerable<Point> Tessellate()
        {
            throw NotModelled();
        }

        // YAxis the unit tangent; ZAxis an arc's normal, or world Z (world X for a vertical line) made perpendicular to it.
        public CoordinateSystem CoordinateSystemAtParameter(double param)
        {
            Vector yAxis = TangentAt(param);
            Vector zAxis = PlaneNormal;
            if (zAxis == null)
            {
                Vector worldAxis = Math.Abs(yAxis.Z) > 1 - Tolerance ? Vector.XAxis() : Vector.ZAxis();
                zAxis = worldAxis.Add(yAxis.Scale(-worldAxis.Dot(yAxis))).Normalized();
            }
            return new CoordinateSystem(PointAt(param), yAxis.Cross(zAxis), yAxis, zAxis);
        }

        public double ParameterAtSegmentLength(double segmentLength)
        {
            return segmentLength / Length;
        }

        public Curve ExtendStart(double distance)
        {
            return Between(-distance / Length, 1);
        }

        public Curve ExtendEnd(double distance)
        {
            return Between(0, 1 + distance / Length);
        }

        public Curve TrimByStartParameter(double startParameter)
        {
            return Between(startParameter, 1);
        }

        public Curve TrimByEndParameter(double endParameter)
        {
            return Between(0, endParameter);
        }
    }

    public class Line : Curve
    {
        private readonly Point _start;

        private readonly Point _end;

        private Line(Point start, Point end)
        {
            _start = start;
            _end = end;
        }

        public static Line ByStartPointEndPoint(Point startPoint, Point endPoint)
        {
            return new Line(startPoint, endPoint);
        }

        public static Line ByStartPointDirectionLength(Point startPoint, Vector direction, double length)
        {
            return new Line(startPoint, startPoint.Add(direction.Normalized().Scale(length)));
        }

        public override double Length => _start.DistanceTo(_end);

        internal override Point PointAt(double parameter)
        {
            return _start.Add(_start.VectorTo(_end).Scale(parameter));
        }

        internal override Vector TangentAt(double parameter)
        {
            return _start.VectorTo(_end).Normalized();
        }

        internal override Curve Between(double start, double end)
        {
            return new Line(PointAt(start), PointAt(end));
        }

        internal override IEnumerable<Point> Tessellate()
        {
            return new[] { _start };
        }

        internal override Geometry Map(Func<Point, Point> move)
        {
            return new Line(move(_start), move(_end));
        }
    }

    public class Arc : Curve
    {
        // xDirection points from the centre to the start, yDirection along the arc's sense; sweep in radians.
        internal Arc(Point center, Vector xDirection, Vector yDirection, double radius, double sweep)
        {
            CenterPoint = center;
            XDirection = xDirection.Normalized();
            YDirection = sweep < 0 ? yDirection.Normalized().Scale(-1) : yDirection.Normalized();
            Radius = radius;
            Sweep = Math.Abs(sweep);
        }

        public Point CenterPoint { get; }

        public double Radius { get; }

        internal Vector XDirection { get; }

        internal Vector YDirection { get; }

        internal double Sweep { get; }

        public override double Length => Radius * Sweep;

        internal override Vector PlaneNormal => XDirection.Cross(YDirection);

        private Vector Direction(double angle)
        {
            return XDirection.Scale(Math.Cos(angle)).Add(YDirection.Scale(Math.Sin(angle)));
        }

        internal override Point PointAt(double parameter)
        {
            return CenterPoint.Add(Direction(parameter * Sweep).Scale(Radius));
        }

        internal override Vector TangentAt(double parameter)
        {
            return Direction(parameter * Sweep + Math.PI / 2);
        }

        internal override Curve Between(double start, double end)
        {
            return new Arc(CenterPoint, Direction(start * Sweep), Direction(start * Sweep + Math.PI / 2), Radius, (end - start) * Sweep);
        }

        internal override IEnumerable<Point> Tessellate()
        {
            int count = Math.Max(2, (int)Math.Ceiling(Sweep / (Math.PI / 16)));
            return Enumerable.Range(0, count).Select(i => PointAt((double)i / count));
        }

        internal override Geometry Map(Func<Point, Point> move)
        {
            Point center = move(CenterPoint);
            return new Arc(center, center.VectorTo(move(CenterPoint.Add(XDirection))), center.VectorTo(move(CenterPoint.Add(YDirection))), Radius, Sweep);
        }
    }

    public class Ellipse : Curve
    {
        internal Ellipse()
        {
        }
    }

    public class EllipseArc : Curve
    {
        private EllipseArc()
        {
        }
    }

    public class PolyCurve : Curve
    {
        private PolyCurve(List<Curve> curves)
        {
            Curves = curves;
        }

        internal List<Curve> Curves { get; }

        // Chains the curves from the first one's end, turning a curve round where its end meets the chain.
        public static PolyCurve ByJoinedCurves(IEnumerable<Curve> curves, double joinTolerance)
        {
            List<Curve> rest = curves.ToList();
            List<Curve> joined = new List<Curve> { rest[0] };
            rest.RemoveAt(0);
            while (rest.Count > 0)
            {
                Point end = joined[joined.Count - 1].EndPoint;
                int index = rest.FindIndex(c => c.StartPoint.DistanceTo(end) <= joinTolerance || c.EndPoint.DistanceTo(end) <= joinTolerance);
                if (index < 0)
                {
                    throw new ArgumentException("The curves do not join.");
                }
                Curve next = rest[index];
                rest.RemoveAt(index);
                joined.Add(next.StartPoint.DistanceTo(end) <= joinTolerance ? next : next.Between(1, 0));
            }
            return new PolyCurve(joined);
        }
    }

    public class Topology : Geometry
    {
        public virtual Face[] Faces => throw NotModelled();

        public virtual Vertex[] Vertices => throw NotModelled();
    }

    public class Vertex
    {
        internal Vertex(Point point)
        {
            PointGeometry = point;
        }

        public Point PointGeometry { get; }
    }

    public class Face
    {
        private readonly Surface _surface;

        internal Face(Surface surface)
        {
            _surface = surface;
        }

        public Surface SurfaceGeometry()
        {
            return _surface;
        }
    }

    public class Surface : Topology
    {
        private readonly List<Point> _boundary;

        internal Surface(List<Point> boundary)
        {
            _boundary = boundary;
        }

        public static Surface ByPerimeterPoints(IEnumerable<Point> points)
        {
            List<Point> boundary = points.ToList();
            return boundary.Count >= 3 ? new Surface(boundary) : throw new ArgumentException("A surface needs three points.");
        }

        public static Surface ByPatch(Curve closedCurve)
        {
            List<Curve> curves = closedCurve is PolyCurve polyCurve ? polyCurve.Curves : new List<Curve> { closedCurve };
            if (!curves[curves.Count - 1].EndPoint.IsAlmostEqualTo(curves[0].StartPoint))
            {
                throw new ArgumentException("The curve is not closed.");
            }
            // Each arc becomes chords spanning at most π/16 of its sweep, so the patch is a
            // polygon approximating the curve, whereas Dynamo's patch keeps the curved boundary.
            return ByPerimeterPoints(curves.SelectMany(c => c.Tessellate()));
        }

        // Between two cross sections: along the first, then back along the second.
        public static Surface ByLoft(IEnumerable<Curve> crossSections)
        {
            List<Curve> sections = crossSections.ToList();
            if (sections.Count != 2)
            {
                // Dynamo lofts through any number of cross sections; this stub takes exactly two
                // and throws otherwise.
                throw NotModelled();
            }
            return ByPerimeterPoints(sections[0].Tessellate().Append(sections[0].EndPoint)
                .Concat(sections[1].Tessellate().Append(sections[1].EndPoint).Reverse()));
        }

        public static Surface ByUnion(IEnumerable<Surface> surfaces)
        {
            List<Surface> list = surfaces.ToList();
            // The surfaces are only grouped into a PolySurface here, with none of the union Dynamo
            // performs.
            return list.Count == 1 ? list[0] : PolySurface.ByJoinedSurfaces(list);
        }

        // Newell's vector: normal to the polygon, counter-clockwise sense, twice its area long.
        private Vector NewellVector()
        {
            Vector sum = Vector.ByCoordinates(0, 0, 0);
            for (int i = 0; i < _boundary.Count; i++)
            {
                sum = sum.Add(_boundary[i].AsVector().Cross(_boundary[(i + 1) % _boundary.Count].AsVector()));
            }
            return sum;
        }

        public virtual double Area => NewellVector().Length / 2;

        /// <summary>
        /// u and v are ignored: the stub's surface is one planar polygon, so the same normal comes
        /// back everywhere, whereas Dynamo evaluates the surface at that parameter.
        /// </summary>
        public virtual Vector NormalAtParameter(double u, double v)
        {
            return NewellVector().Normalized();
        }

        public override Face[] Faces => new[] { new Face(this) };

        public override Vertex[] Vertices => _boundary.Select(point => new Vertex(point)).ToArray();

        // On the polygon's plane and inside it or on its boundary.
        internal virtual bool Contains(Point point)
        {
            Vector normal = NormalAtParameter(0.5, 0.5);
            if (Math.Abs(_boundary[0].VectorTo(point).Dot(normal)) > Tolerance)
            {
                return false;
            }
            Func<Point, (double, double)> flat = Math.Abs(normal.X) >= Math.Max(Math.Abs(normal.Y), Math.Abs(normal.Z)) ? p => (p.Y, p.Z)
                : Math.Abs(normal.Y) >= Math.Abs(normal.Z) ? p => (p.Z, p.X) : p => (p.X, p.Y);
            (double px, double py) = flat(point);
            bool inside = false;
            for (int i = 0, j = _boundary.Count - 1; i < _boundary.Count; j = i++)
            {
                if (point.DistanceTo(_boundary[i]) + point.DistanceTo(_boundary[j]) - _boundary[i].DistanceTo(_boundary[j]) < Tolerance)
                {
                    return true;
                }
                (double ax, double ay) = flat(_boundary[i]);
                (double bx, double by) = flat(_boundary[j]);
                if ((ay > py) != (by > py) && px < (bx - ax) * (py - ay) / (by - ay) + ax)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class PolySurface : Surface
    {
        private readonly List<Surface> _surfaces;

        /// <summary>
        /// The boundary is null here, so Area, NormalAtParameter and Contains throw on a
        /// PolySurface, whereas Dynamo computes them.
        /// </summary>
        private PolySurface(List<Surface> surfaces) : base(null)
        {
            _surfaces = surfaces;
        }

        public static PolySurface ByJoinedSurfaces(IEnumerable<Surface> surfaces)
        {
            List<Surface> list = surfaces.ToList();
            return list.Count > 0 ? new PolySurface(list) : throw new ArgumentException("No surface to join.");
        }

        public override Face[] Faces => _surfaces.SelectMany(surface => surface.Faces).ToArray();

        public override Vertex[] Vertices => _surfaces.SelectMany(surface => surface.Vertices).ToArray();
    }

    public class Solid : Topology
    {
        private Solid()
        {
        }

        public static Solid ByUnion(IEnumerable<Solid> solids)
        {
            // Always throws; Dynamo unions the solids.
            throw NotModelled();
        }
    }
}
