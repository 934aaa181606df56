/*
 * Provides the common base for helpers that work out where a Revit element really sits. It wraps a
 * Dynamo element and keeps its underlying Revit element cast to the type each subclass needs.
 * Subclasses supply the geometry lookup and the check for whether such geometry exists. The Revit
 * document they query is always the active one.
 */
namespace DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers
{
    using Autodesk.DesignScript.Geometry;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure.StructuralSections;
    using Revit.Elements;
    using RevitServices.Persistence;
    using Element = Revit.Elements.Element;

    public abstract class ActualLocationHelper<T> where T: Autodesk.Revit.DB.Element
    {
        #region fields
        private readonly Element _element;

        private T _elementRvt;

        #endregion

        #region static fields
        public static Document Document => DocumentManager.Instance.CurrentDBDocument;
        #endregion

        #region properties
        public Element Element => _element;

        public T RVTElement => _elementRvt;
        #endregion

        #region constructors
        protected ActualLocationHelper(Element element)
        {
            _element = element;
            // The cast uses `as`, so if the wrapped Revit element is not a T, RVTElement is null
            // rather than throwing. Subclasses must allow for that.
            _elementRvt = element.InternalElement as T;
        }
        #endregion

        #region methods
        // MUST BE IMPLEMENTED BY A DERIVED CLASS
        public abstract Geometry GetActualLocation(out LocationError error, out string exceptionMessage);

        public abstract bool HasActualLocation();

        #endregion
    }
}
