// Builds a small Revit model on the stand-ins in stubs/ (feet) and prints the actual location of a beam, a column,
// a floor and a wall as a Dynamo-for-Revit caller of the library gets it (metres).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using Revit.Elements;
using RevitServices.Persistence;
using DS = Autodesk.DesignScript.Geometry;

var document = new Document();
// The location helpers read the document through DocumentManager, so it must be set before any
// location is requested.
DocumentManager.Instance.CurrentDBDocument = document;
XYZ P(double x, double y, double z) => new XYZ(x, y, z);
// Each corner is joined to the next and the last back to the first, so four corners give a closed
// loop of four lines.
CurveLoop Loop(params XYZ[] corners) => CurveLoop.Create(corners.Select((c, i) => (Curve)Line.CreateBound(c, corners[(i + 1) % corners.Length])).ToList());
Solid OneFace(params CurveLoop[] loops) => new Solid(new[] { new Face(loops) });

// A beam on the line (0,0,0)-(20,0,0), its instance moved to (10,0,-1).
var beam = document.Add(new Autodesk.Revit.DB.FamilyInstance
{
    Category = new Category { BuiltInCategory = BuiltInCategory.OST_StructuralFraming },
    Location = new LocationCurve { Curve = Line.CreateBound(P(0, 0, 0), P(20, 0, 0)) },
});
beam.Transform.Origin = P(10, 0, -1);

// A column at (5,5,0) between a level at 0 ft (offset 1 ft) and a level at 12 ft (offset -1 ft).
var column = document.Add(new Autodesk.Revit.DB.FamilyInstance
{
    Category = new Category { BuiltInCategory = BuiltInCategory.OST_StructuralColumns },
    Location = new LocationPoint { Point = P(5, 5, 0) },
});
// If the column takes the level path, its line runs at (5,5) from z 0 + 1 = 1 ft to 12 - 1 = 11
// ft, printed in metres.
column.Parameters[BuiltInParameter.FAMILY_BASE_LEVEL_PARAM] = new Parameter(document.Add(new Level { ProjectElevation = 0 }).Id);
column.Parameters[BuiltInParameter.FAMILY_TOP_LEVEL_PARAM] = new Parameter(document.Add(new Level { ProjectElevation = 12 }).Id);
column.Parameters[BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM] = new Parameter(1);
column.Parameters[BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM] = new Parameter(-1);

// A structural floor whose top face, 10 x 8 ft at z 0, has a 2 x 2 ft opening.
var floor = document.Add(new Autodesk.Revit.DB.Floor());
// The floor helper throws NotSupportedException unless this parameter reads 1.
floor.Parameters[BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL] = new Parameter(1);
// The floor helper uses only the first face that HostObjectUtils.GetTopFaces reports.
floor.Solids.Add(OneFace(Loop(P(0, 0, 0), P(10, 0, 0), P(10, 8, 0), P(0, 8, 0)), Loop(P(4, 3, 0), P(4, 5, 0), P(6, 5, 0), P(6, 3, 0))));

// A wall on (0,0,0)-(20,0,0), 10 ft high, with its exterior face at y 0.5 ft.
var wall = document.Add(new Autodesk.Revit.DB.Wall { Location = new LocationCurve { Curve = Line.CreateBound(P(0, 0, 0), P(20, 0, 0)) } });
wall.Parameters[BuiltInParameter.WALL_HEIGHT_TYPE_OFFSET] = new Parameter(10);
wall.Solids.Add(OneFace(Loop(P(0, 0.5, 0), P(0, 0.5, 10), P(20, 0.5, 10), P(20, 0.5, 0))));

void Print<T, Q>(string name, DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit.ElementDynSuppsDynRvt<T, Q> element)
    where T : Revit.Elements.Element where Q : Autodesk.Revit.DB.Element
{
    // The error stays NoError when no helper is set, and several helper paths throw instead of
    // returning, so this call can throw.
    DS.Geometry location = element.GetActualLocation(out var error, out _);
    IEnumerable<DS.Point> points = location switch
    {
        DS.Curve curve => new[] { curve.StartPoint, curve.EndPoint },
        DS.Surface surface => surface.Vertices.Select(v => v.PointGeometry),
        _ => Enumerable.Empty<DS.Point>(),
    };
    // Adding 0.0 turns a rounded -0 into +0, so "-0" never prints.
    string F(double value) => (Math.Round(value, 4) + 0.0).ToString();
    string area = location is DS.Surface s ? $", area {s.Area:0.###} m2" : "";
    Console.WriteLine(location == null ? $"{name}: no location ({error})"
        : $"{name}: {location.GetType().Name} {string.Join(" ", points.Select(p => $"({F(p.X)}, {F(p.Y)}, {F(p.Z)})"))}{area}");
}

// Beam and column are both wrapped as StructuralFraming. The SuppsDynRvt call checks the category
// and throws ArgumentException on a mismatch.
Print("Beam", ((StructuralFraming)beam.ToDSType(true)).SuppsDynRvtBeam());
Print("Column", ((StructuralFraming)column.ToDSType(true)).SuppsDynRvtColumn());
Print("Floor", ((Revit.Elements.Floor)floor.ToDSType(true)).SuppsDynRvt());
Print("Wall", ((Revit.Elements.Wall)wall.ToDSType(true)).SuppsDynRvt());
