/*
 * Checks the small pieces used for actual locations: the wrapper for any element, the surface of a
 * Revit curve loop, plane equations and the two point sorters. Each test builds its own inputs, in
 * feet for Revit values and in Dynamo units for DesignScript ones.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers;
using DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt;
using Revit.Elements;
using Xunit;
using static DynamoRevitExtensionsTeltaLia.Tests.Model;
using DS = Autodesk.DesignScript.Geometry;

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // Any element, curve-loop surfaces, plane equations, sorting points.
    public class HelperTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnyElementTellsWhetherItIsAnInPlaceModelAndHasNoActualLocation(bool inPlace)
        {
            var document = new Document();
            // The family is added to the document so the instance can refer to it.
            var instance = document.Add(new Autodesk.Revit.DB.FamilyInstance { Family = document.Add(new Family { IsInPlace = inPlace }) });
            var element = instance.ToDSType(true).SuppsDynRvt();

            Assert.Equal(inPlace, element.IsInPlaceModel());
            Assert.False(element.HasActualLocation());
            // Unlike a floor without geometry, an element with no actual location gives null with
            // no error.
            Assert.Null(element.GetActualLocation(out LocationError error, out _));
            Assert.Equal(LocationError.NoError, error);
        }

        /// <summary>
        /// The 10 x 5 ft rectangle is 50 ft². With unit conversion that is 50 × 0.3048² ≈ 4.645 m².
        /// </summary>
        [Theory]
        [InlineData(true, 4.645)]
        [InlineData(false, 50)]
        public void ACurveLoopGivesItsSurface(bool performHostUnitConversion, double area)
        {
            var loop = Loop(P(0, 0, 0), P(10, 0, 0), P(10, 5, 0), P(0, 5, 0));

            Assert.Equal(area, loop.SuppsDynRvt().GetSurface(performHostUnitConversion).Area, 3);
        }

        [Fact]
        public void AnOpenCurveLoopGivesNoSurface()
        {
            // Two segments that do not return to the start make an open loop, which gives null
            // rather than a surface.
            var open = CurveLoop.Create(new List<Curve> { L(P(0, 0, 0), P(10, 0, 0)), L(P(10, 0, 0), P(10, 5, 0)) });

            Assert.Null(open.SuppsDynRvt().GetSurface());
        }

        private static DS.Plane Plane(double x, double y, double z, double nx, double ny, double nz) =>
            DS.Plane.ByOriginNormal(DS.Point.ByCoordinates(x, y, z), DS.Vector.ByCoordinates(nx, ny, nz));

        [Fact]
        public void PlaneEquationsIntersectUnlessParallel()
        {
            var horizontal = new PlaneEquation(Plane(0, 0, 5, 0, 0, 1));

            // The plane z = 5 with an upward normal has A, B, C, D of 0, 0, 1, -5, so that Ax + By
            // + Cz + D = 0.
            Assert.Equal(new[] { 0, 0, 1, -5.0 }, new[] { horizontal.A, horizontal.B, horizontal.C, horizontal.D });
            // Where it meets the plane x = 2, the line runs along y at x 2 and z 5, from y 0 to y
            // 1.
            AssertLine(horizontal.IntersectPlane(new PlaneEquation(Plane(2, 0, 0, 1, 0, 0))), 2, 0, 5, 2, 1, 5);
            // The plane z = 9 with the opposite normal is parallel, so there is no line.
            Assert.Null(horizontal.IntersectPlane(new PlaneEquation(Plane(0, 0, 9, 0, 0, -1))));
            AssertPoint(horizontal.AsPlane().Origin, 0, 0, 5);
            // The null plane is skipped, but the others keep their list indices 0 and 2 as keys.
            Assert.Equal(new[] { 0, 2 }, PlaneEquationHelper.AsPlanesEquation(new List<DS.Plane> { Plane(0, 0, 5, 0, 0, 1), null, Plane(2, 0, 0, 1, 0, 0) }).Keys);
        }

        [Fact]
        public void PointsAreSortedByTheirProjectionOnTheDirection()
        {
            var points = new List<DS.Point> { DS.Point.ByCoordinates(3, 0, 0), DS.Point.ByCoordinates(0, 5, 1), DS.Point.ByCoordinates(1, -2, 0) };
            // The projections on (1,1,0) are 3, 5 and -1, so ascending order gives x 1, 3, 0. The
            // XYZ list sorts on z to -1, 2, 4.
            points.Sort(new SortDynPointsByDir(DS.Vector.ByCoordinates(1, 1, 0)));
            var xyzs = new List<XYZ> { P(0, 0, 4), P(0, 0, -1), P(9, 9, 2) };
            xyzs.Sort(new SortXYZPointsByDir(P(0, 0, 1)));

            Assert.Equal(new[] { 1.0, 3, 0 }, points.Select(p => p.X));
            Assert.Equal(new[] { -1.0, 2, 4 }, xyzs.Select(p => p.Z));
        }
    }
}
