/*
 * Outcome codes returned through the out parameter of GetActualLocation. Apart from NoError, the
 * codes name column, floor, framing, panel and wall cases by curve or geometry kind, plus one for
 * an end extension bigger than the member length.
 */
using Autodesk.DesignScript.Geometry;

namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers {
    public enum LocationError {
        /// <summary>
        /// As the first member, value zero, this is also what the wrapper reports when it has no
        /// helper.
        /// </summary>
        NoError,
        ColumnGeometryNotSupported,
        FloorNotStructural,
        FloorGeometryNotSupported,
        FramingArcOfModifiedGeometry,
        FramingEllipseWithNonSingleGeometryFamily,
        FramingEllipseOfModifiedGeometry,
        FramingEllipseNotPlanar,
        FramingEllipseRotated,
        FramingNurbSplineOfModifiedGeometry,
        FramingNurbSplineWithNonSingleGeometryFamily,
        FramingHermiteSplineNotSupported,
        FramingCylindricalHelixNotSupported,
        FramingGeometryNotSupported,
        CurvedPanel,
        WallEllipsePanel,
        WallSlantedWithNonLinearLinesInProfile,
        WallModifiedProfileWithCurvesOtherThanLinesAndArcs,
        WallSlantedArcBased,
        WallGeometryNotSupported,
        StartEndExtensionBiggerThanLength,
    }

}
