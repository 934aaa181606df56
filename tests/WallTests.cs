/*
 * Tests that a wall helper turns in-memory walls, built from a location line, height parameters,
 * solids, an optional profile sketch or an attachment, into a surface through the wall's location
 * line. Each test builds a wall, wraps it as a Dynamo element, and checks the vertices and area of
 * the returned surface. Revit lengths in feet come back in metres, so 20 ft becomes 6.096 and 10
 * ft becomes 3.048.
 */
using System;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using Revit.Elements;
using Xunit;
using static DynamoRevitExtensionsTeltaLia.Tests.Model;
using DS = Autodesk.DesignScript.Geometry;
using Floor = Autodesk.Revit.DB.Floor;
using Wall = Autodesk.Revit.DB.Wall;

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // A wall's actual location.
    public class WallTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with an empty
        /// document.
        /// </summary>
        private readonly Document _document = new Document();

        /// <summary>
        /// Gives the wall a 20 × 1 × 10 ft box solid centred on the y = 0 line, whatever location
        /// curve is passed.
        /// </summary>
        private Wall NewWall(Curve location, params (BuiltInParameter, double)[] parameters)
        {
            var wall = Add(_document, new Wall { Location = new LocationCurve { Curve = location } }, parameters);
            wall.Solids.Add(Box(P(0, -0.5, 0), P(20, 0.5, 10)));
            return wall;
        }

        /// <summary>
        /// Discards both out values because these tests check only the returned geometry.
        /// </summary>
        private static DS.Geometry Location(Wall wall) => ((Revit.Elements.Wall)wall.ToDSType(true)).SuppsDynRvt().GetActualLocation(out _, out _);

        [Fact]
        public void StraightWallIsTheLoftBetweenItsBaseAndTop()
        {
            var wall = ((Revit.Elements.Wall)NewWall(L(P(0, 0, 0), P(20, 0, 0)), (BuiltInParameter.WALL_HEIGHT_TYPE_OFFSET, 10)).ToDSType(true)).SuppsDynRvt();

            Assert.True(wall.HasActualLocation());
            var surface = wall.GetActualLocation(out _, out _);
            AssertPolygon(surface, new[] { 0, 0, 0.0 }, new[] { 6.096, 0, 0 }, new[] { 6.096, 0, 3.048 }, new[] { 0, 0, 3.048 });
            // 6.096 × 3.048 = 18.58 m², a plain rectangle.
            Assert.Equal(18.58, ((DS.Surface)surface).Area, 2);
        }

        [Fact]
        public void ABaseOffsetRaisesTheBaseOnly()
        {
            var wall = NewWall(L(P(0, 0, 0), P(20, 0, 0)), (BuiltInParameter.WALL_HEIGHT_TYPE_OFFSET, 10), (BuiltInParameter.WALL_BASE_OFFSET, 2));

            // A 2 ft base offset lifts the bottom edge to 0.6096 m, while the top stays at 3.048.
            AssertPolygon(Location(wall), new[] { 0, 0, 0.6096 }, new[] { 6.096, 0, 0.6096 }, new[] { 6.096, 0, 3.048 }, new[] { 0, 0, 3.048 });
        }

        [Fact]
        public void AnEditedProfileGivesItsSketch()
        {
            var profile = new CurveArray();
            profile.AddRange(Loop(P(0, 0, 0), P(20, 0, 0), P(20, 0, 10), P(10, 0, 14), P(0, 0, 10)));
            var wall = NewWall(L(P(0, 0, 0), P(20, 0, 0)));
            wall.SketchId = _document.Add(new Sketch { Profile = new CurveArrArray { profile } }).Id;

            var surface = Location(wall);
            AssertPolygon(surface, new[] { 0, 0, 0.0 }, new[] { 6.096, 0, 0 }, new[] { 6.096, 0, 3.048 }, new[] { 3.048, 0, 4.2672 }, new[] { 0, 0, 3.048 });
            // The rectangle's 18.58 plus a gable triangle of base 6.096 and height 4.2672 − 3.048
            // = 1.2192, which is 3.716, gives 22.30.
            Assert.Equal(22.30, ((DS.Surface)surface).Area, 2);
        }

        [Fact]
        public void AnAttachedWallIsTrimmedToTheEndsOfItsLocationLine()
        {
            var wall = Add(_document, new Wall { Location = new LocationCurve { Curve = L(P(0, 0, 0), P(20, 0, 0)) } });
            wall.Solids.Add(Box(P(-0.5, -0.5, 0), P(20.5, 0.5, 10), Loop(P(5, -0.5, 3), P(8, -0.5, 3), P(8, -0.5, 7), P(5, -0.5, 7))));
            var slab = _document.Add(new Floor());
            slab.Solids.Add(Box(P(-5, -5, 10), P(25, 5, 11)));
            wall.AddAttachment(slab.Id, AttachmentLocation.Top);

            // The solid overhangs the line by 0.5 ft at each end and has an opening, yet the
            // expected outline is the plain four-corner rectangle from 0 to 6.096, listed in the
            // opposite vertex order.
            AssertPolygon(Location(wall), new[] { 0, 0, 0.0 }, new[] { 0, 0, 3.048 }, new[] { 6.096, 0, 3.048 }, new[] { 6.096, 0, 0 });
        }

        [Theory]
        [InlineData(WallCrossSection.Vertical, false)]
        [InlineData(WallCrossSection.SingleSlanted, false)]
        [InlineData(WallCrossSection.Vertical, true)]
        public void ArcAndEllipseWallsAreNotSupported(WallCrossSection crossSection, bool ellipse)
        {
            Curve location = ellipse ? new Ellipse() : Arc.Create(P(0, 0, 0), 10, 0, Math.PI / 2, P(1, 0, 0), P(0, 1, 0));
            var wall = NewWall(location);
            wall.CrossSection = crossSection;
            var helper = ((Revit.Elements.Wall)wall.ToDSType(true)).SuppsDynRvt();

            // Both checks must agree: the helper reports no location and the getter throws.
            Assert.False(helper.HasActualLocation());
            Assert.Throws<NotSupportedException>(() => helper.GetActualLocation(out _, out _));
        }
    }
}
