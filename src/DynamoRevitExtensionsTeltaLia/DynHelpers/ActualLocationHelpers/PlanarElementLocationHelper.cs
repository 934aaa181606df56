/*
 * Generic base for planar element helpers, adding only a constructor.
 */
namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    internal abstract class PlanarElementLocationHelper<T> : ActualLocationHelper<T> where T : Autodesk.Revit.DB.Element
    {
        public PlanarElementLocationHelper(Revit.Elements.Element element) : base(element) { }
    }
}
