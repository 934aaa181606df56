/*
 * Checks what the beam wrapper's GetActualLocation and HasActualLocation report for structural
 * framing built in feet and read back in metres. Every beam comes from Beam, which sets the
 * location curve, puts the instance transform origin at (10,0,-1) ft and wraps the instance as a
 * StructuralFraming in a new document. Location reads the result through SuppsDynRvtBeam. Straight
 * lines, extensions, swept profiles and arcs come back as geometry. A trim longer than the beam
 * gives null with an error, other curve kinds throw, and a column category is refused.
 */
using System;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers;
using Revit.Elements;
using Xunit;
using static DynamoRevitExtensionsTeltaLia.Tests.Model;
using DS = Autodesk.DesignScript.Geometry;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // A beam's actual location.
    public class BeamTests
    {
        /// <summary>
        /// Each parameter tuple is written onto the instance before it is added, so values such as
        /// extensions are given in feet.
        /// </summary>
        private static StructuralFraming Beam(Curve location, params (BuiltInParameter, double)[] parameters)
        {
            var beam = new FamilyInstance
            {
                Category = new Category { BuiltInCategory = BuiltInCategory.OST_StructuralFraming },
                Location = new LocationCurve { Curve = location },
            };
            // Every beam shares this origin. In the expected results its -1 ft shows up as z
            // -0.3048 m, while x keeps the location curve's 0 to 20 ft.
            beam.Transform.Origin = P(10, 0, -1);
            return (StructuralFraming)Add(new Document(), beam, parameters).ToDSType(true);
        }

        private static DS.Geometry Location(StructuralFraming beam, out LocationError error)
        {
            return beam.SuppsDynRvtBeam().GetActualLocation(out error, out _);
        }

        [Fact]
        public void StraightBeamIsItsLocationLineMovedByTheInstanceTransform()
        {
            var beam = Beam(L(P(0, 0, 0), P(20, 0, 0))).SuppsDynRvtBeam();

            Assert.True(beam.HasActualLocation());
            // The 20 ft end becomes 6.096 m.
            AssertLine(beam.GetActualLocation(out _, out _), 0, 0, -0.3048, 6.096, 0, -0.3048);
        }

        /// <summary>
        /// Start 2 and end -3 give x from -2 ft (-0.6096 m) to 17 ft (5.1816 m). Start -5 and end 4
        /// give 5 ft (1.524 m) to 24 ft (7.3152 m). A positive value lengthens that end and a
        /// negative one shortens it.
        /// </summary>
        [Theory]
        [InlineData(2, -3, -0.6096, 5.1816)]
        [InlineData(-5, 4, 1.524, 7.3152)]
        public void StartAndEndExtensionsExtendOrTrimTheLine(double start, double end, double startX, double endX)
        {
            var beam = Beam(L(P(0, 0, 0), P(20, 0, 0)), (BuiltInParameter.START_EXTENSION, start), (BuiltInParameter.END_EXTENSION, end));

            AssertLine(Location(beam, out _), startX, 0, -0.3048, endX, 0, -0.3048);
        }

        [Fact]
        public void ATrimLongerThanTheBeamGivesNothing()
        {
            // A 25 ft trim on a 20 ft beam leaves nothing, so the result is null and the error
            // names the cause.
            var beam = Beam(L(P(0, 0, 0), P(20, 0, 0)), (BuiltInParameter.START_EXTENSION, -25));

            Assert.Null(Location(beam, out LocationError error));
            Assert.Equal(LocationError.StartEndExtensionBiggerThanLength, error);
        }

        [Fact]
        public void ASweptProfileGivesItsDrivingCurve()
        {
            var beam = Beam(L(P(0, 0, 0), P(20, 0, 0)));
            ((FamilyInstance)beam.InternalElement).SweptProfile = new SweptProfile(L(P(0, 0, -1), P(20, 0, -1)));

            // The driving curve already lies at z -1 ft, and the expected line is that curve in
            // metres.
            AssertLine(Location(beam, out _), 0, 0, -0.3048, 6.096, 0, -0.3048);
        }

        /// <summary>
        /// The quarter arc of radius 10 ft has length 10·π/2 ≈ 15.70796 ft. When the cut length
        /// equals the instance length the arc is expected. A cut length of 14 makes
        /// HasActualLocation false and GetActualLocation throw.
        /// </summary>
        [Theory]
        [InlineData(15.70796, true)]
        [InlineData(14, false)]
        public void AnArcBeamIsTransformedUnlessItsCutLengthShowsAModifiedGeometry(double cutLength, bool supported)
        {
            var arc = Arc.Create(P(0, 0, 0), 10, 0, Math.PI / 2, P(1, 0, 0), P(0, 1, 0));
            var beam = Beam(arc, (BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH, cutLength), (BuiltInParameter.INSTANCE_LENGTH_PARAM, 15.70796));
            Transform transform = ((FamilyInstance)beam.InternalElement).Transform;
            // BasisX (0,1,0) and BasisY (-1,0,0) turn the instance a quarter turn about z.
            transform.BasisX = P(0, 1, 0);
            transform.BasisY = P(-1, 0, 0);

            Assert.Equal(supported, beam.SuppsDynRvtBeam().HasActualLocation());
            if (!supported)
            {
                Assert.Throws<NotSupportedException>(() => Location(beam, out _));
                return;
            }
            var location = Assert.IsType<DS.Arc>(Location(beam, out _));
            // The expected centre drops by 1 ft, the radius is 10 ft (3.048 m), and the end points
            // lie 10 ft out on the x and y axes.
            AssertPoint(location.CenterPoint, 0, 0, -0.3048);
            Assert.Equal(3.048, location.Radius, 4);
            AssertPoint(location.StartPoint, 3.048, 0, -0.3048);
            AssertPoint(location.EndPoint, 0, 3.048, -0.3048);
        }

        [Theory]
        [InlineData(typeof(HermiteSpline))]
        [InlineData(typeof(CylindricalHelix))]
        [InlineData(typeof(NurbSpline))]
        public void OtherLocationCurvesAreNotSupported(Type curveType)
        {
            // Each curve type is built with its parameterless constructor, since only its type
            // matters to the check.
            var beam = Beam((Curve)Activator.CreateInstance(curveType)).SuppsDynRvtBeam();

            Assert.False(beam.HasActualLocation());
            Assert.Throws<NotSupportedException>(() => beam.GetActualLocation(out _, out _));
        }

        [Fact]
        public void AColumnIsNotABeam()
        {
            var beam = Beam(L(P(0, 0, 0), P(0, 0, 10)));
            // Only the category differs from a working beam, so SuppsDynRvtBeam is expected to
            // refuse an instance filed as a structural column.
            beam.InternalElement.Category.BuiltInCategory = BuiltInCategory.OST_StructuralColumns;

            Assert.Throws<ArgumentException>(() => beam.SuppsDynRvtBeam());
        }
    }
}
