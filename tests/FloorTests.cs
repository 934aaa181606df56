/*
 * Checks the floor wrapper's actual location. A structural floor gives its top outline as a
 * surface without openings, a non-structural floor throws, and a floor with no solid gives null
 * with an error. Slab sets the structural flag as a number and, unless told otherwise, adds a 10 x
 * 8 x 1 ft box whose top face at z 0 carries a 2 x 2 ft opening.
 */
using System;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers;
using Revit.Elements;
using Xunit;
using static DynamoRevitExtensionsTeltaLia.Tests.Model;
using DS = Autodesk.DesignScript.Geometry;
using Floor = Autodesk.Revit.DB.Floor;

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // A floor's actual location.
    public class FloorTests
    {
        private static Revit.Elements.Floor Slab(double isStructural, bool withSolid = true)
        {
            var floor = Add(new Document(), new Floor(), (BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, isStructural));
            if (withSolid)
            {
                // The opening loop lies at z 0, so Box puts it into the top face only.
                floor.Solids.Add(Box(P(0, 0, -1), P(10, 8, 0), Loop(P(4, 3, 0), P(4, 5, 0), P(6, 5, 0), P(6, 3, 0))));
            }
            return (Revit.Elements.Floor)floor.ToDSType(true);
        }

        [Fact]
        public void StructuralFloorIsItsTopOutlineWithoutOpenings()
        {
            var floor = Slab(1).SuppsDynRvt();

            Assert.True(floor.HasActualLocation());
            var surface = Assert.IsAssignableFrom<DS.Surface>(floor.GetActualLocation(out LocationError error, out _));
            Assert.Equal(LocationError.NoError, error);
            // 80 ft² times 0.3048² is 7.432 m², the full rectangle, so the 4 ft² opening is not
            // cut out.
            Assert.Equal(7.432, surface.Area, 3);
            // AssertPolygon compares corners in order, so the listed order is part of the check.
            AssertPolygon(surface, new[] { 0, 0, 0.0 }, new[] { 0, 2.4384, 0 }, new[] { 3.048, 2.4384, 0 }, new[] { 3.048, 0, 0 });
        }

        [Fact]
        public void ANonStructuralFloorIsNotSupported()
        {
            Assert.Throws<NotSupportedException>(() => Slab(0).SuppsDynRvt().GetActualLocation(out _, out _));
        }

        [Fact]
        public void AFloorWithoutTopFaceHasNoLocation()
        {
            // Without a solid there is no top face, so the result is null and the error reports
            // unsupported floor geometry.
            Assert.Null(Slab(1, withSolid: false).SuppsDynRvt().GetActualLocation(out LocationError error, out _));
            Assert.Equal(LocationError.FloorGeometryNotSupported, error);
        }
    }
}
