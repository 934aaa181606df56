/*
 * Builds the analytical surface of a Revit wall wrapped as a Dynamo element. GetActualLocation
 * classifies the wall by its location curve and cross section, and only walls whose location is a
 * Line go on to GetFullSurface; the other shapes set a matching error and throw. GetFullSurface
 * sets up a center plane from the exterior side face and location curve. Unattached walls are then
 * rebuilt from their sketch or from base and top offsets, while attached walls take the surface
 * without cutouts and have their ends reshaped by ProcessSurface. ProcessSurface combines
 * GetExtremePoints (corner finding), GetSortedPoints (vertex ordering) and RemovePoints (end
 * trimming), and the result is rejected if any outer piece fails the analytical panel check.
 */
namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.DesignScript.Geometry;
    using Autodesk.Revit.DB;
    using global::DynamoRevitExtensionsTeltaLia.RvtElementsSuppsDynRvt;
    using RevitServices.Transactions;
    using Revit.GeometryConversion;

    using static DynamoCoreExtensionsTeltaLia.Converter;
    using static Revit.Elements.ElementWrapper;

    using DynamoCoreExtensionsTeltaLia;
    using global::DynamoRevitExtensionsTeltaLia.Lib.Extensions;
    using static RevitExtensionsTeltaLia.Extensions;

    using Arc = Autodesk.DesignScript.Geometry.Arc;
    using Curve = Autodesk.DesignScript.Geometry.Curve;
    using Ellipse = Autodesk.DesignScript.Geometry.Ellipse;
    using Face = Autodesk.Revit.DB.Face;
    using Line = Autodesk.DesignScript.Geometry.Line;
    using Plane = Autodesk.DesignScript.Geometry.Plane;
    using Point = Autodesk.DesignScript.Geometry.Point;
    using Solid = Autodesk.DesignScript.Geometry.Solid;
    using Surface = Autodesk.DesignScript.Geometry.Surface;

    internal sealed class WallActualLocationHelper : PlanarElementLocationHelper<Wall>
    {
        /// <summary>
        /// Result of getActualLocationState; GetActualLocation maps every value except
        /// HasActualLocation to a thrown NotSupportedException.
        /// </summary>
        private enum ActualLocationSurfaceState
        {
            HasActualLocation,
            NoActualLocation_CurvedWall,
            NoActualLocation_Ellipse,
            NoActualLocation_SlantedArc,
            NoActualLocation_General_ElementTypeNotSupported
        }
        
        public WallActualLocationHelper(Revit.Elements.Element element) : base(element)
        {
        }

        /// <summary>
        /// Error is assigned before each throw, so a caller that keeps its variables outside a try
        /// can read which shape was refused. A null from GetFullSurface is returned as is, with
        /// error still WallGeometryNotSupported.
        /// </summary>
        public override Geometry GetActualLocation(out LocationError error, out string exceptionMessage)
        {
            var actualLocationSurfaceState = getActualLocationState();

            exceptionMessage = string.Empty;
            // Preset so the general unsupported state and any exception escaping GetFullSurface
            // report WallGeometryNotSupported.
            error = LocationError.WallGeometryNotSupported;

            switch (actualLocationSurfaceState)
            {
                case ActualLocationSurfaceState.HasActualLocation:
                    return GetFullSurface();
                case ActualLocationSurfaceState.NoActualLocation_CurvedWall:
                    error = LocationError.CurvedPanel;
                    throw new NotSupportedException("Curved walls are not supported.");
                case ActualLocationSurfaceState.NoActualLocation_Ellipse:
                    error = LocationError.WallEllipsePanel;
                    throw new NotSupportedException("Walls based on Ellipses are not supported.");
                case ActualLocationSurfaceState.NoActualLocation_SlantedArc:
                    error = LocationError.WallSlantedArcBased;
                    throw new NotSupportedException("Slanted Walls based on Arcs are not supported.");
                default:
                    break;
            }             
            
            throw new NotSupportedException("Element not supported.");
        }

        /// <summary>
        /// Only classifies the location curve and builds no geometry, so true here does not
        /// guarantee that GetActualLocation returns a surface.
        /// </summary>
        public override bool HasActualLocation()
        {
            return getActualLocationState() == ActualLocationSurfaceState.HasActualLocation;
        }

        /// <summary>
        /// Surface for walls without top or bottom attachments. A wall with a sketch is converted
        /// from that sketch and its offsets are ignored. Otherwise the base location curve is
        /// lofted to a second copy, with each curve shifted along the in-plane up direction by its
        /// offset parameter. Any exception is swallowed and yields null, which GetFullSurface turns
        /// into NotSupportedException.
        /// </summary>
        private Surface GetSimpleSurface(Plane centerPlane)
        {
            Surface generatedSurface = null;

            try
            {
                var elementSketch = RVTElement.Document.GetElement(RVTElement.SketchId) as Sketch;

                if (elementSketch != null)
                {
                    generatedSurface = elementSketch.ToSurface();
                }
                else
                {
                    // Z axis projected into the center plane, so on a slanted wall the offsets are
                    // applied along the slant rather than straight up.
                    var direction = Vector.ZAxis().ProjectVec(centerPlane);
                    var baselineCurve = Element.GetLocation() as Curve;
                    // Fetched a second time to serve as the curve that is moved by the top offset;
                    // if that offset is near zero it stays where the base curve is.
                    var topBaselineCurve = Element.GetLocation() as Curve;

                    double topProfileMovement = 0;
                    double baseProfileMovement = 0;
                    // Offsets are divided by the cosine of WALL_BASE_ADJUSTMENT, e.g. an angle of
                    // 30 degrees gives about 0.866, so an offset of 1.0 becomes about 1.155 along
                    // the slanted direction.
                    double angleCorrection = 1;

                    var parameter = RVTElement.get_Parameter(BuiltInParameter.WALL_BASE_ADJUSTMENT);
                    if (parameter != null && parameter.HasValue)
                    {
                        angleCorrection = System.Math.Cos(parameter.AsDouble().FromRevit());

                        // An angle near 90 degrees would make the cosine near zero and the offsets
                        // blow up, so the correction falls back to 1.
                        if (MathComparisonUtils.IsAlmostZero(angleCorrection) || !double.IsFinite(angleCorrection))
                        {
                            angleCorrection = 1;
                        }
                    }

                    parameter = RVTElement.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE_OFFSET);
                    if (parameter != null && parameter.HasValue)
                    {
                        topProfileMovement = (parameter.AsDouble().FromRevit() / angleCorrection);
                    }

                    parameter = RVTElement.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (parameter != null && parameter.HasValue)
                    {
                        baseProfileMovement = (parameter.AsDouble().FromRevit() / angleCorrection);
                    }

                    // Near-zero or non-finite offsets leave the curve in place instead of
                    // translating by a meaningless amount.
                    if (!MathComparisonUtils.IsAlmostZero(topProfileMovement) && double.IsFinite(topProfileMovement))
                    {
                        topBaselineCurve = topBaselineCurve.Translate(direction.Normalized().Scale(topProfileMovement)) as
                                           Curve;
                    }

                    if (!MathComparisonUtils.IsAlmostZero(baseProfileMovement) && double.IsFinite(baseProfileMovement))
                    {
                        baselineCurve = baselineCurve.Translate(direction.Normalized().Scale(baseProfileMovement)) as
                                        Curve;
                    }

                    generatedSurface = Surface.ByLoft(new[] { baselineCurve, topBaselineCurve });
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Null whenever the sketch conversion or any step of the loft threw.
            return generatedSurface;
        }

        /// <summary>
        /// Returns null early when there is no exterior side face, the face reference does not
        /// resolve, the union or location curve is missing, or no plane can be made. It throws when
        /// no wall surface can be built or when any outer piece fails IsValidForAnalyticalPanel.
        /// </summary>
        private Surface GetFullSurface()
        {
            var wallSideFaceList = HostObjectUtils.GetSideFaces(RVTElement, ShellLayerType.Exterior);
            if (wallSideFaceList.Count == 0)
            {
                return null;
            }

            var wallSideRevitFace = RVTElement.GetGeometryObjectFromReference(
                wallSideFaceList.FirstOrDefault()) as Face;

            if (wallSideRevitFace == null)
            {
                return null;
            }

            // The merged exterior face is used only to supply the normal of the center plane.
            var wallSurfaceNoOpenings = Surface.ByUnion(wallSideRevitFace.ToProtoType());

            if (wallSurfaceNoOpenings == null)
            {
                return null;
            }

            var locationCurve = Element.GetLocation() as Curve;

            if (locationCurve == null)
            {
                return null;
            }

            // Plane through a point of the location curve, with the exterior face normal, so it
            // contains the wall's location line.
            var centerPlane = Plane.ByOriginNormal(locationCurve.GetDefaultPoint(), wallSurfaceNoOpenings.GetDefaultNormal());

            if (centerPlane == null)
            {
                return null;
            }

            Surface actualWallSurface = null;

            // An attachment at either end selects the attached path; without any, the sketch or
            // offset path is used.
            if (RVTElement.GetAttachmentIds(AttachmentLocation.Top).Count > 0 || RVTElement.GetAttachmentIds(AttachmentLocation.Bottom).Count > 0)
            {
                actualWallSurface = RVTElement.GetSurfaceWithoutCutOuts(centerPlane);

                if (actualWallSurface != null)
                {
                    actualWallSurface = ProcessSurface(actualWallSurface, centerPlane, locationCurve);
                }
            }
            else
            {
                actualWallSurface = GetSimpleSurface(centerPlane);
            }

            if (actualWallSurface == null)
            {
                throw new NotSupportedException("Element not supported.");
            }

            // Every outer piece is validated and a single failure rejects the whole wall, but the
            // surface returned is actualWallSurface itself, not the pieces.
            var pieces = actualWallSurface.SuppsDynCore().GetOuterSurfaces();

            if (pieces.Count == 0)
            {
                throw new NotSupportedException("Element not supported.");
            }


            for (int i = 0; i < pieces.Count; i++)
            {
                // The initial status is overwritten by the out argument and is not read
                // afterwards.
                Extensions.SurfaceValidForAnalyticalPanelStatusEnum statusEnum = Extensions.SurfaceValidForAnalyticalPanelStatusEnum.NotValidForRevit;
                if (!pieces[i].IsValidForAnalyticalPanel(out statusEnum))
                {
                    throw new NotSupportedException("Element not supported.");
                }
            }

            return actualWallSurface;
        }

        /// <summary>
        /// Order of tests matters: a Line passes with any cross section, ellipses are refused
        /// before cross section is looked at, an Arc gives SlantedArc when SingleSlanted and
        /// CurvedWall when Vertical or Tapered, and every other combination falls to the general
        /// state.
        /// </summary>
        private ActualLocationSurfaceState getActualLocationState()
        {
            var wallLocationCrv = Element.GetLocation();

            if (wallLocationCrv is Line)
            {
                return ActualLocationSurfaceState.HasActualLocation;
            }

            if (wallLocationCrv is Ellipse || wallLocationCrv is EllipseArc)
            {
                return ActualLocationSurfaceState.NoActualLocation_Ellipse;
            }

            if (RVTElement.CrossSection == WallCrossSection.SingleSlanted && wallLocationCrv is Arc)
            {
                return ActualLocationSurfaceState.NoActualLocation_SlantedArc;
            }

            if (RVTElement.CrossSection == WallCrossSection.Vertical || RVTElement.CrossSection == WallCrossSection.Tapered)
            {
                if (wallLocationCrv is Arc)
                {
                    return ActualLocationSurfaceState.NoActualLocation_CurvedWall;
                }
            }

            return ActualLocationSurfaceState.NoActualLocation_General_ElementTypeNotSupported;
        }

        /// <summary>
        /// Finds the two wall vertices bounding the contact with attached elements at one end. Host
        /// objects are tested with their bottom faces (for Bottom) or top faces; other elements use
        /// their solids cut by the center plane. With at least two hits, they are sorted along
        /// direction and the first and last are returned. Otherwise it falls back to the vertices
        /// at one Z extreme, the maximum for Bottom and the minimum for Top.
        /// </summary>
        private Tuple<Point, Point> GetExtremePoints(AttachmentLocation attachmentLocation, Plane centerPlane, List<Point> vertices, Vector direction)
        {
            Point attPoint1 = null;
            Point attPoint2 = null;

            var attachmentElements = RVTElement.GetAttachmentIds(attachmentLocation);
            Surface attSurface;

            if (attachmentElements.Count > 0)
            {
                List<Point> attPoints = new List<Point>();

                foreach (var attachmentId in attachmentElements)
                {
                    try
                    {
                        var attachmentRevitElement = RVTElement.Document.GetElement(attachmentId);

                        if (attachmentRevitElement != null)
                        {
                            if (attachmentRevitElement is HostObject attachmentHostObj)
                            {
                                IList<Reference> faceList = null;

                                if (attachmentLocation == AttachmentLocation.Bottom)
                                {
                                    faceList = HostObjectUtils.GetBottomFaces(attachmentHostObj);
                                }
                                else
                                {
                                    faceList = HostObjectUtils.GetTopFaces(attachmentHostObj);
                                }

                                foreach (var faceReference in faceList)
                                {
                                    var attachmentFace = attachmentHostObj.GetGeometryObjectFromReference(faceReference) as Face;

                                    if (attachmentFace != null)
                                    {
                                        attSurface = Surface.ByUnion(attachmentFace.ToProtoType());
                                        if (attSurface != null)
                                        {
                                            // Hits from several faces or attachments are not
                                            // deduplicated; only the first and last after sorting
                                            // are used.
                                            var attachmentCutOutPoints = vertices.Where(x => x.DoesIntersect(attSurface)).ToList();
                                            if (attachmentCutOutPoints.Count > 0)
                                            {
                                                attPoints.AddRange(attachmentCutOutPoints);
                                            }
                                        }
                                    }
                                }

                                // Host objects are handled by their faces alone and skip the solid
                                // path below.
                                continue;
                            }

                            var solids = attachmentRevitElement.ToDSType(true).Solids;

                            if (solids == null)
                            {
                                continue;
                            }

                            // Cast throws InvalidCastException if the plane intersection returns
                            // non-surface geometry; the catch absorbs it and this attachment is
                            // skipped.
                            var elementSurfaces = ((Solid.ByUnion(solids)).Intersect(centerPlane)).Cast<Surface>().ToList();

                            if (elementSurfaces.Count == 0)
                            {
                                continue;
                            }

                            attSurface = Surface.ByUnion(elementSurfaces);

                            var solidCutOutPoints = vertices.Where(x => x.DoesIntersect(attSurface)).ToList();
                            if (solidCutOutPoints.Count > 0)
                            {
                                attPoints.AddRange(solidCutOutPoints);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // A single hit is not enough for two extremes, so it falls through to the Z-based
                // fallback.
                if (attPoints.Count > 1)
                {
                    attPoints.Sort(new SortDynPointsByDir(direction));
                    attPoint1 = attPoints.FirstOrDefault();
                    attPoint2 = attPoints.LastOrDefault();
                }
            }

            if (attPoint1 == null || attPoint2 == null)
            {
                var zValue = attachmentLocation == AttachmentLocation.Bottom
                                 ? vertices.Max(x => x.Z)
                                 : vertices.Min(x => x.Z);

                var points = vertices.Where(x => MathComparisonUtils.IsAlmostEqual(x.Z, zValue)).ToList();

                // With only one vertex at that Z, the pair becomes the two vertices with the
                // highest Z overall, ordered along direction; this needs at least two vertices.
                if (points.Count == 1)
                {
                    vertices = (vertices.OrderByDescending(x => x.Z)).ToList();
                    List<Point> attPoints = new List<Point> { vertices[0], vertices[1] };

                    attPoints.Sort(new SortDynPointsByDir(direction));

                    attPoint1 = attPoints[0];
                    attPoint2 = attPoints[1];
                }
                else
                {
                    points.Sort(new SortDynPointsByDir(direction));
                    attPoint1 = points[0];
                    attPoint2 = points[points.Count - 1];
                }
            }

            return Tuple.Create(attPoint1, attPoint2);
        }

        /// <summary>
        /// Returns the surface's vertices, in the order Vertices lists them, rotated to start at
        /// startPoint, and reversed first when the surface normal opposes actualNormal so faces are
        /// walked in the same sense. Example: [P0,P1,P2,P3] starting at P2 gives [P2,P3,P0,P1].
        /// Null inputs give an empty list, and an unmatched startPoint gives the unrotated list.
        /// </summary>
        private List<Point> GetSortedPoints(Surface surface, Vector actualNormal, Point startPoint)
        {
            var sortedList = new List<Point>();

            if (surface == null || actualNormal == null || startPoint == null)
            {
                return sortedList;
            }

            var pointsList = surface.Vertices.Select(x => x.PointGeometry).ToList();

            if (actualNormal.Dot(surface.GetDefaultNormal()) < 0.0)
            {
                pointsList.Reverse();
            }

            var startIndex = pointsList.FindIndex(x => x.IsAlmostEqualTo(startPoint));

            if (startIndex < 0)
            {
                return pointsList;
            }

            do
            {
                // The modulo wraps the index past the end; the loop stops once every vertex has
                // been taken once.
                sortedList.Add(pointsList[startIndex++ % (pointsList.Count)]);
            }
            while (sortedList.Count != pointsList.Count);

            return sortedList;
        }

        /// <summary>
        /// Treats vertices as a closed loop and trims the run between bottomPoint and topPoint.
        /// Each corner is replaced by ProjectOnPlane onto extPlane, using the edge from its outer
        /// neighbor as direction, and the vertices strictly between the corners are removed.
        /// Example: 6 vertices, bottomIndex 1, topIndex 4, so neighbors 0 and 5 give the directions
        /// and indices 2 and 3 are removed, leaving 4 points.
        /// </summary>
        private void RemovePoints(ref List<Point> vertices, Plane extPlane, Point bottomPoint, Point topPoint)
        {
            if (vertices.Count == 0 || bottomPoint == null || topPoint == null)
            {
                return;
            }

            int bottomIndex = vertices.FindIndex(x => x.IsAlmostEqualTo(bottomPoint));
            int topIndex = vertices.FindIndex(x => x.IsAlmostEqualTo(topPoint));

            if (bottomIndex == -1 || topIndex == -1)
            {
                return;
            }

            // Adding Count before subtracting keeps the index non-negative, e.g. bottomIndex 0
            // with 5 vertices gives 4.
            int beforeBottomIndex = (bottomIndex + vertices.Count - 1) % vertices.Count;
            int afterTopIndex = (topIndex + 1) % vertices.Count;

            var A = vertices[beforeBottomIndex];
            var B = vertices[bottomIndex]; // bottomPoint;
            // B minus A turned into a vector, i.e. the direction from the previous vertex into the
            // bottom corner.
            var AB = B.Subtract(A.AsVector()).AsVector();
            var Bnew = bottomPoint.ProjectOnPlane(extPlane, AB);

            A = vertices[afterTopIndex];
            var T = vertices[topIndex]; // topPoint;
            var TA = T.Subtract(A.AsVector()).AsVector();
            var Tnew = topPoint.ProjectOnPlane(extPlane, TA);

            vertices[bottomIndex] = Bnew;
            vertices[topIndex] = Tnew;

            // If topIndex is not past bottomIndex + 1 the length is zero or negative and nothing
            // is removed, so wrap-around runs are not trimmed.
            var length = topIndex - bottomIndex - 1;
            if (length > 0)
            {
                vertices.RemoveRange((bottomIndex + 1) % vertices.Count, length);
            }
        }

        /// <summary>
        /// Reshapes an attached wall's surface by trimming its two ends against planes through the
        /// start and end points of the location curve. If not all four corners are found, or a step
        /// fails, the input surface or face is kept. Variable names aside, corners[0] and
        /// corners[1] are the first top and first bottom extreme points, trimmed against the start
        /// plane, and corners[3] and corners[2] are the last ones, trimmed against the end plane.
        /// </summary>
        private Surface ProcessSurface(Surface surface, Plane centerPlane, Curve curve)
        {
            var processedSurface = surface;

            var direction = Vector.ZAxis().ProjectVec(centerPlane);

            var curveNormal = curve.GetDefaultNormal();

            // Reference normal from the in-plane up direction and the curve normal;
            // GetSortedPoints uses it to give every face the same vertex orientation.
            var actualNormal = direction.Cross(curveNormal);

            var halfExtrusionStartPlane = Plane.ByOriginNormal(curve.GetDefaultPoint(0), curve.GetDefaultNormal(0));
            var halfExtrusionEndPlane = Plane.ByOriginNormal(curve.GetDefaultPoint(1), curve.GetDefaultNormal(1));

            var surfaceVertices = surface.Vertices.Select(x => x.PointGeometry).ToList();
            // Sorting along curveNormal orders the vertices from one end of the wall to the other
            // before the corner search.
            surfaceVertices.Sort(new SortDynPointsByDir(curveNormal));

            var topAttachmentPoints = GetExtremePoints(AttachmentLocation.Top, centerPlane, surfaceVertices, curveNormal);
            var bottomAttachmentPoints = GetExtremePoints(AttachmentLocation.Bottom, centerPlane, surfaceVertices, curveNormal);

            List<Point> corners = new List<Point>();

            if (topAttachmentPoints != null && topAttachmentPoints.Item1 != null)
            {
                corners.Add(topAttachmentPoints.Item1);
            }

            if (bottomAttachmentPoints != null && bottomAttachmentPoints.Item1 != null)
            {
                corners.Add(bottomAttachmentPoints.Item1);
            }

            if (bottomAttachmentPoints != null && bottomAttachmentPoints.Item2 != null)
            {
                corners.Add(bottomAttachmentPoints.Item2);
            }

            if (topAttachmentPoints != null && topAttachmentPoints.Item2 != null)
            {
                corners.Add(topAttachmentPoints.Item2);
            }

            // A missing corner makes the index-based pairing below impossible, so the surface is
            // returned untouched.
            if (corners.Count != 4)
            {
                return processedSurface;
            }

            if (surface.Faces.Length > 1)
            {
                // Faces are keyed by index so each rebuilt face replaces its original slot before
                // the faces are joined again.
                var dictionary = surface.Faces.Select((item, i) => new { Surface = item.SurfaceGeometry(), Index = i }).ToDictionary(x => x.Index, y => y.Surface);
                // Picks the first face containing corners[0]; the face for corners[3] is found the
                // same way and may be the same face.
                var bottomFace = dictionary.FirstOrDefault(x => x.Value.Vertices.Any(y => y.PointGeometry.IsAlmostEqualTo(corners[0])));
                var topFace = dictionary.FirstOrDefault(x => x.Value.Vertices.Any(y => y.PointGeometry.IsAlmostEqualTo(corners[3])));

                if (bottomFace.Value == null || topFace.Value == null)
                {
                    return processedSurface;
                }

                // Each end is rebuilt in its own try, so a failure at one end keeps the original
                // face there without affecting the other.
                try
                {
                    var bottomPoints = GetSortedPoints(bottomFace.Value, actualNormal, corners[0]);
                    RemovePoints(ref bottomPoints, halfExtrusionStartPlane, corners[0], corners[1]);
                    var s = Surface.ByPerimeterPoints(bottomPoints.RemoveCollinearPoints());

                    if (s != null)
                    {
                        dictionary[bottomFace.Key] = s;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    var topPoints = GetSortedPoints(topFace.Value, actualNormal, corners[3]);
                    RemovePoints(ref topPoints, halfExtrusionEndPlane, corners[3], corners[2]);
                    var s = Surface.ByPerimeterPoints(topPoints.RemoveCollinearPoints());

                    if (s != null)
                    {
                        dictionary[topFace.Key] = s;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // If joining fails or gives something other than a PolySurface, the input
                    // surface is returned even though faces were replaced.
                    if (PolySurface.ByJoinedSurfaces(dictionary.Values.ToList()) is PolySurface polySurface)
                    {
                        processedSurface = polySurface;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            else
            {
                // Single face: both ends are trimmed on one loop, and the second RemovePoints call
                // looks its corners up again, because the first removal shifts indices.
                try
                {
                    var list = GetSortedPoints(surface, actualNormal, corners[0]);
                    RemovePoints(ref list, halfExtrusionStartPlane, corners[0], corners[1]);
                    RemovePoints(ref list, halfExtrusionEndPlane, corners[2], corners[3]);
                    // Collinear vertices left on straight runs are dropped before
                    // ByPerimeterPoints builds the new surface.
                    var s = Surface.ByPerimeterPoints(list.RemoveCollinearPoints());

                    if (s != null)
                    {
                        processedSurface = s;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return processedSurface;
        }
    }
}
