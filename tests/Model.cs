/*
 * Shared test helpers: short builders for points, lines, closed loops, elements with parameters
 * and boxes, all in feet, and assertions that compare Dynamo results in metres to four decimals.
 * Tests import the class statically and call these members by their bare names. Parallel test runs
 * are turned off for the assembly. DocumentManager.Instance is one shared object whose current
 * document tests set, so parallel tests could read each other's document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;
using DS = Autodesk.DesignScript.Geometry;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // Builds Revit models on the stand-ins in stubs/ (feet), and checks Dynamo results (metres).
    internal static class Model
    {
        internal static XYZ P(double x, double y, double z) => new XYZ(x, y, z);

        internal static Line L(XYZ start, XYZ end) => Line.CreateBound(start, end);

        /// <summary>
        /// The modulo joins the last corner back to the first, so n corners give n lines forming a
        /// closed loop.
        /// </summary>
        internal static CurveLoop Loop(params XYZ[] corners) =>
            CurveLoop.Create(corners.Select((corner, i) => (Curve)L(corner, corners[(i + 1) % corners.Length])).ToList());

        /// <summary>
        /// Each tuple becomes a numeric Parameter on the element before the element is added, and
        /// the same element is returned.
        /// </summary>
        internal static T Add<T>(Document document, T element, params (BuiltInParameter Id, double Value)[] parameters) where T : Element
        {
            foreach (var parameter in parameters)
            {
                element.Parameters[parameter.Id] = new Parameter(parameter.Value);
            }
            return document.Add(element);
        }

        // A box from min to max, each face's loop counter-clockwise about its outward normal; an opening goes into the face whose plane holds it.
        internal static Solid Box(XYZ min, XYZ max, params CurveLoop[] openings)
        {
            double x0 = min.X, y0 = min.Y, z0 = min.Z, x1 = max.X, y1 = max.Y, z1 = max.Z;
            var outlines = new[]
            {
                Loop(P(x0, y0, z0), P(x0, y1, z0), P(x1, y1, z0), P(x1, y0, z0)),
                Loop(P(x0, y0, z1), P(x1, y0, z1), P(x1, y1, z1), P(x0, y1, z1)),
                Loop(P(x0, y0, z0), P(x1, y0, z0), P(x1, y0, z1), P(x0, y0, z1)),
                Loop(P(x0, y1, z0), P(x0, y1, z1), P(x1, y1, z1), P(x1, y1, z0)),
                Loop(P(x0, y0, z0), P(x0, y0, z1), P(x0, y1, z1), P(x0, y1, z0)),
                Loop(P(x1, y0, z0), P(x1, y1, z0), P(x1, y1, z1), P(x1, y0, z1)),
            };
            return new Solid(outlines.Select(outline =>
            {
                // This face is built only to get the face's normal for the plane test below.
                var face = new Face(new List<CurveLoop> { outline });
                XYZ origin = outline.First().GetEndPoint(0);
                // An opening belongs to a face when its first point lies in that face's plane. Its
                // offset from the outline's first point must have no component along the normal,
                // within 1e-9 ft.
                var inPlane = openings.Where(o => Math.Abs(o.First().GetEndPoint(0).Subtract(origin).DotProduct(face.ComputeNormal(null))) < 1e-9);
                // The outline goes first, so it is the face's first loop, followed by any
                // openings.
                return new Face(new[] { outline }.Concat(inPlane).ToList());
            }).ToList());
        }

        internal static void AssertPoint(DS.Point point, double x, double y, double z)
        {
            // Four decimal places is about 0.1 mm in metres.
            Assert.Equal(x, point.X, 4);
            Assert.Equal(y, point.Y, 4);
            Assert.Equal(z, point.Z, 4);
        }

        internal static void AssertLine(DS.Geometry geometry, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            // The geometry must be a DS.Line, and its start and end are checked in order, so a
            // reversed line fails.
            var line = Assert.IsAssignableFrom<DS.Line>(geometry);
            AssertPoint(line.StartPoint, x0, y0, z0);
            AssertPoint(line.EndPoint, x1, y1, z1);
        }

        internal static void AssertPolygon(DS.Geometry geometry, params double[][] corners)
        {
            var points = Assert.IsAssignableFrom<DS.Surface>(geometry).Vertices.Select(v => v.PointGeometry).ToList();
            // The count is checked first, then the corners in order, so the same polygon started
            // from another corner or listed the other way round fails.
            Assert.Equal(corners.Length, points.Count);
            for (int i = 0; i < corners.Length; i++)
            {
                AssertPoint(points[i], corners[i][0], corners[i][1], corners[i][2]);
            }
        }
    }
}
