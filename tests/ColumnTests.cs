/*
 * Checks the line that the column wrapper gives as a structural column's actual location, in
 * metres, for each way the column's height can be found. Each test's document becomes
 * DocumentManager's current document before any level is made. Level adds a level to that
 * document, and Column adds the instance with its parameter tuples and wraps it. The cases cover
 * family levels with offsets, a host level with solid height, a scheduled offset, a definition
 * centre curve, a slanted curve with setback and a swept profile. They also cover the unsupported
 * bare point and a wrong category.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers;
using Revit.Elements;
using RevitServices.Persistence;
using Xunit;
using static DynamoRevitExtensionsTeltaLia.Tests.Model;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;

namespace DynamoRevitExtensionsTeltaLia.Tests
{
    // A column's actual location. Levels are read through DocumentManager's current document.
    public class ColumnTests
    {
        /// <summary>
        /// xUnit builds the class once per test, so this document is never shared between tests.
        /// </summary>
        private readonly Document _document = new Document();

        public ColumnTests()
        {
            DocumentManager.Instance.CurrentDBDocument = _document;
        }

        /// <summary>
        /// The level's id is what the level parameters hold.
        /// </summary>
        private ElementId Level(double elevation) => _document.Add(new Level { ProjectElevation = elevation }).Id;

        private StructuralFraming Column(Location location, params (BuiltInParameter, double)[] parameters)
        {
            var column = new FamilyInstance { Category = new Category { BuiltInCategory = BuiltInCategory.OST_StructuralColumns }, Location = location };
            return (StructuralFraming)Add(_document, column, parameters).ToDSType(true);
        }

        /// <summary>
        /// Most columns stand at (5,5,0) ft, which is 1.524 m on x and y.
        /// </summary>
        private StructuralFraming ColumnAt(params (BuiltInParameter, double)[] parameters) =>
            Column(new LocationPoint { Point = P(5, 5, 0) }, parameters);

        [Fact]
        public void ColumnOnALocationPointRunsBetweenItsFamilyLevelsAndOffsets()
        {
            // Base level 0 plus offset 1 gives z 1 ft (0.3048 m). Top level 12 minus 1 gives 11 ft
            // (3.3528 m).
            var column = ColumnAt((BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 1), (BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, -1));
            column.InternalElement.Parameters[BuiltInParameter.FAMILY_BASE_LEVEL_PARAM] = new Parameter(Level(0));
            column.InternalElement.Parameters[BuiltInParameter.FAMILY_TOP_LEVEL_PARAM] = new Parameter(Level(12));

            Assert.True(column.SuppsDynRvtColumn().HasActualLocation());
            AssertLine(column.SuppsDynRvtColumn().GetActualLocation(out var error, out _), 1.524, 1.524, 0.3048, 1.524, 1.524, 3.3528);
            Assert.Equal(LocationError.NoError, error);

            // On levels above zero the point stands at its base level: the level elevation is not added to it a second time.
            var upper = Column(new LocationPoint { Point = P(5, 5, 10) }, (BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, 1), (BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, -1));
            // Base 10 + 1 = 11 ft (3.3528 m) and top 22 - 1 = 21 ft (6.4008 m).
            upper.InternalElement.Parameters[BuiltInParameter.FAMILY_BASE_LEVEL_PARAM] = new Parameter(Level(10));
            upper.InternalElement.Parameters[BuiltInParameter.FAMILY_TOP_LEVEL_PARAM] = new Parameter(Level(22));
            AssertLine(upper.SuppsDynRvtColumn().GetActualLocation(out _, out _), 1.524, 1.524, 3.3528, 1.524, 1.524, 6.4008);
        }

        [Fact]
        public void WithoutFamilyLevelsTheHostLevelOffsetAndSolidHeightAreUsed()
        {
            // Base level 3 plus host offset 0.5 gives z 3.5 ft (1.0668 m). The box from z 3.5 to
            // 11.5 is 8 ft tall, so the top is at 11.5 ft (3.5052 m).
            var column = ColumnAt((BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM, 0.5));
            column.InternalElement.Parameters[BuiltInParameter.INSTANCE_BASE_LEVEL_PARAM] = new Parameter(Level(3));
            column.InternalElement.Solids.Add(Box(P(4, 4, 3.5), P(6, 6, 11.5)));

            AssertLine(column.SuppsDynRvtColumn().GetActualLocation(out _, out _), 1.524, 1.524, 1.0668, 1.524, 1.524, 3.5052);
        }

        [Fact]
        public void WithoutLevelsTheScheduledBaseOffsetOrTheDefinitionCentreCurveIsUsed()
        {
            var scheduled = ColumnAt((BuiltInParameter.INSTANCE_SCHEDULED_BASE_LEVEL_OFFSET_PARAM, 10));
            var defined = ColumnAt();
            // The centre curve runs from z 10 down to 0, yet the expected line starts at z 0. So
            // does the scheduled case, whose 10 ft offset appears as the 3.048 m end.
            StructuralSectionUtils.SetStructuralElementDefinitionData(_document, defined.InternalElement.Id,
                new StructuralElementDefinitionData { CenterCurve = L(P(5, 5, 10), P(5, 5, 0)) });

            AssertLine(scheduled.SuppsDynRvtColumn().GetActualLocation(out _, out _), 1.524, 1.524, 0, 1.524, 1.524, 3.048);
            AssertLine(defined.SuppsDynRvtColumn().GetActualLocation(out _, out _), 1.524, 1.524, 0, 1.524, 1.524, 3.048);
        }

        [Fact]
        public void ALocationPointAloneIsNotSupported()
        {
            // The variable is set first so the lambda can assign it. The later check shows the
            // error is written before the exception is thrown.
            LocationError error = LocationError.NoError;
            Assert.Throws<NotSupportedException>(() => ColumnAt().SuppsDynRvtColumn().GetActualLocation(out error, out _));
            Assert.Equal(LocationError.ColumnGeometryNotSupported, error);
        }

        [Fact]
        public void ASlantedColumnIsExtendedByItsEndSetbackAtItsStart()
        {
            // The axis (2,0,10) is √104 ft long, so 1 ft of setback moves the start back by
            // (2,0,10)/√104 ft, and run is that step per unit in metres. The end stays at (2,0,10)
            // ft.
            var column = Column(new LocationCurve { Curve = L(P(0, 0, 0), P(2, 0, 10)) }, (BuiltInParameter.STRUCTURAL_SECTION_END_SETBACK, 1));
            double run = 0.3048 / Math.Sqrt(104);

            AssertLine(column.SuppsDynRvtColumn().GetActualLocation(out _, out _), -2 * run, 0, -10 * run, 0.6096, 0, 3.048);
        }

        [Fact]
        public void ASweptProfileGivesItsDrivingCurve()
        {
            var column = ColumnAt();
            ((FamilyInstance)column.InternalElement).SweptProfile = new SweptProfile(L(P(1, 1, 0), P(1, 1, 9)));

            // The driving curve takes the place of the point (5,5,0). Its x and y are 1 ft (0.3048
            // m) and its height is 9 ft (2.7432 m).
            AssertLine(column.SuppsDynRvtColumn().GetActualLocation(out _, out _), 0.3048, 0.3048, 0, 0.3048, 0.3048, 2.7432);
        }

        [Fact]
        public void ABeamIsNotAColumn()
        {
            var beam = ColumnAt();
            // Only the category changes, so SuppsDynRvtColumn is expected to refuse a framing
            // instance.
            beam.InternalElement.Category.BuiltInCategory = BuiltInCategory.OST_StructuralFraming;

            Assert.Throws<ArgumentException>(() => beam.SuppsDynRvtColumn());
        }
    }
}
