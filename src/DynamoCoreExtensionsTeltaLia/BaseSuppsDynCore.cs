using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;

namespace DynamoCoreExtensionsTeltaLia
{
    /// <summary>
    /// Base of the wrappers that add members to Dynamo core and Revit API objects.
    /// </summary>
    public abstract class BaseSuppsDynCore<T> : BaseDynSuppsDynRvt<T> where T : class
    {
        protected BaseSuppsDynCore(T item) : base(item)
        {
        }
    }
}
