// Plain stand-in for the Revit API (RevitAPI.dll: Autodesk.Revit.DB, its Structure and Analysis namespaces and
// Autodesk.Revit.Exceptions). Revit is a CAD host that no registry serves; this holds only the members that the library,
// its tests and its example call. An element keeps its document, category, location, parameters and solids, which the
// model's builder sets; lengths are Revit's internal feet.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure.StructuralSections;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<long, Element> _elements = new Dictionary<long, Element>();

        // Stands in for Revit's element creation: the element joins the document and gets its id.
        public T Add<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(_elements.Count + 1);
            _elements.Add(element.Id.Value, element);
            return element;
        }

        public Element GetElement(ElementId id)
        {
            return id != null && _elements.TryGetValue(id.Value, out Element element) ? element : null;
        }
    }

    public class ElementId
    {
        internal ElementId(long value)
        {
            Value = value;
        }

        internal long Value { get; }
    }

    public enum BuiltInCategory
    {
        OST_StructuralColumns,
        OST_StructuralFraming
    }

    public class Category
    {
        public BuiltInCategory BuiltInCategory { get; set; }
    }

    public enum BuiltInParameter
    {
        END_EXTENSION,
        FAMILY_BASE_LEVEL_OFFSET_PARAM,
        FAMILY_BASE_LEVEL_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM,
        FAMILY_TOP_LEVEL_PARAM,
        FLOOR_PARAM_IS_STRUCTURAL,
        INSTANCE_BASE_LEVEL_PARAM,
        INSTANCE_FREE_HOST_OFFSET_PARAM,
        INSTANCE_LENGTH_PARAM,
        INSTANCE_SCHEDULED_BASE_LEVEL_OFFSET_PARAM,
        START_EXTENSION,
        STRUCTURAL_FRAME_CUT_LENGTH,
        STRUCTURAL_SECTION_END_SETBACK,
        STRUCTURAL_SECTION_START_SETBACK,
        WALL_BASE_ADJUSTMENT,
        WALL_BASE_OFFSET,
        WALL_HEIGHT_TYPE_OFFSET
    }

    // A number (a length in feet, or an integer flag) or an element id.
    public class Parameter
    {
        private readonly double _value;

        private readonly ElementId _elementId;

        public Parameter(double value)
        {
            _value = value;
        }

        public Parameter(ElementId value)
        {
            _elementId = value;
        }

        /// <summary>
        /// HasValue is true for every parameter here, whereas Revit reports false for a parameter
        /// that has no value set.
        /// </summary>
        public bool HasValue => true;

        public double AsDouble()
        {
            return _value;
        }

        public int AsInteger()
        {
            return (int)_value;
        }

        public ElementId AsElementId()
        {
            return _elementId;
        }
    }

    public class Element
    {
        public Document Document { get; internal set; }

        public ElementId Id { get; internal set; }

        public Category Category { get; set; }

        public Location Location { get; set; }

        public Dictionary<BuiltInParameter, Parameter> Parameters { get; } = new Dictionary<BuiltInParameter, Parameter>();

        public List<Solid> Solids { get; } = new List<Solid>();

        internal StructuralElementDefinitionData DefinitionData { get; set; }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return Parameters.TryGetValue(parameterId, out Parameter parameter) ? parameter : null;
        }

        /// <summary>
        /// The options are ignored and only the element's own solids come back, whereas Revit uses
        /// them, for instance to choose the detail level, and returns a GeometryElement.
        /// </summary>
        public IEnumerable<GeometryObject> get_Geometry(Options options)
        {
            return Solids;
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            return reference.GeometryObject;
        }
    }

    public class Family : Element
    {
        public bool IsInPlace { get; set; }
    }

    public class FamilyInstance : Element
    {
        public Family Family { get; set; }

        public Transform Transform { get; set; } = Transform.Identity;

        public SweptProfile SweptProfile { get; set; }

        public Transform GetTransform()
        {
            return Transform;
        }

        public SweptProfile GetSweptProfile()
        {
            return SweptProfile ?? throw new Exceptions.InapplicableDataException("The family instance has no swept profile.");
        }
    }

    public class SweptProfile
    {
        private readonly Curve _drivingCurve;

        public SweptProfile(Curve drivingCurve)
        {
            _drivingCurve = drivingCurve;
        }

        public Curve GetDrivingCurve()
        {
            return _drivingCurve;
        }
    }

    public class HostObject : Element
    {
    }

    public class Floor : HostObject
    {
    }

    public enum WallCrossSection
    {
        Vertical,
        SingleSlanted,
        Tapered
    }

    public enum AttachmentLocation
    {
        Top,
        Bottom
    }

    public class Wall : HostObject
    {
        private readonly List<(ElementId Id, AttachmentLocation Location)> _attachments = new List<(ElementId, AttachmentLocation)>();

        public ElementId SketchId { get; set; }

        public WallCrossSection CrossSection { get; set; }

        public void AddAttachment(ElementId targetId, AttachmentLocation attachmentLocation)
        {
            _attachments.Add((targetId, attachmentLocation));
        }

        public IList<ElementId> GetAttachmentIds(AttachmentLocation attachmentLocation)
        {
            return _attachments.Where(a => a.Location == attachmentLocation).Select(a => a.Id).ToList();
        }
    }

    public class Sketch : Element
    {
        public CurveArrArray Profile { get; set; }
    }

    public class Level : Element
    {
        public double ProjectElevation { get; set; }
    }

    public class Location
    {
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }

    public class LocationPoint : Location
    {
        public XYZ Point { get; set; }
    }

    public enum ViewDetailLevel
    {
        Fine
    }

    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public class Reference
    {
        internal Reference(GeometryObject geometryObject)
        {
            GeometryObject = geometryObject;
        }

        internal GeometryObject GeometryObject { get; }
    }

    public enum ShellLayerType
    {
        Exterior
    }

    // Picks the faces of the host's solids by their normals: up, down, or level and to the left of the location line.
    public static class HostObjectUtils
    {
        public static IList<Reference> GetTopFaces(HostObject hostObject)
        {
            return FacesWhere(hostObject, normal => MathComparisonUtils.IsGreaterThan(normal.Z, 0));
        }

        public static IList<Reference> GetBottomFaces(HostObject hostObject)
        {
            return FacesWhere(hostObject, normal => MathComparisonUtils.IsLessThan(normal.Z, 0));
        }

        /// <summary>
        /// The side argument is ignored: faces with a level normal that points left of the location
        /// line come back for any value, whereas Revit chooses the faces by the side asked for. An
        /// element without a location curve gives an empty list.
        /// </summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            Curve line = (hostObject.Location as LocationCurve)?.Curve;
            if (line == null)
            {
                return new List<Reference>();
            }
            XYZ along = line.GetEndPoint(1).Subtract(line.GetEndPoint(0));
            XYZ left = new XYZ(-along.Y, along.X, 0);
            return FacesWhere(hostObject, normal => MathComparisonUtils.IsAlmostZero(normal.Z) && MathComparisonUtils.IsGreaterThan(normal.DotProduct(left), 0));
        }

        private static IList<Reference> FacesWhere(HostObject hostObject, Func<XYZ, bool> normalTest)
        {
            return hostObject.Solids.SelectMany(solid => solid.Faces).Where(face => normalTest(face.Normal)).Select(face => new Reference(face)).ToList();
        }
    }

    public static class MathComparisonUtils
    {
        private const double Tolerance = 1e-9;

        public static bool IsAlmostEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < Tolerance;
        }

        public static bool IsAlmostZero(double value)
        {
            return IsAlmostEqual(value, 0);
        }

        public static bool IsGreaterThan(double value1, double value2)
        {
            return value1 > value2 && !IsAlmostEqual(value1, value2);
        }

        public static bool IsLessThan(double value1, double value2)
        {
            return value1 < value2 && !IsAlmostEqual(value1, value2);
        }
    }
}

namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public class StructuralElementDefinitionData
    {
        public Curve CenterCurve { get; set; }
    }

    public enum StructuralSectionErrorCode
    {
        Success
    }

    public static class StructuralSectionUtils
    {
        /// <summary>
        /// Success comes back in every case here, with data set to null when the element is absent,
        /// whereas Revit reports failures through the returned code.
        /// </summary>
        public static StructuralSectionErrorCode GetStructuralElementDefinitionData(Document document, ElementId elementId, ref StructuralElementDefinitionData data)
        {
            data = document.GetElement(elementId)?.DefinitionData;
            return StructuralSectionErrorCode.Success;
        }

        public static StructuralSectionErrorCode SetStructuralElementDefinitionData(Document document, ElementId elementId, StructuralElementDefinitionData data)
        {
            document.GetElement(elementId).DefinitionData = data;
            return StructuralSectionErrorCode.Success;
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    // The library imports this namespace and uses nothing from it.
    internal static class AnalysisNamespace
    {
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InapplicableDataException : Exception
    {
        public InapplicableDataException(string message) : base(message)
        {
        }
    }
}
