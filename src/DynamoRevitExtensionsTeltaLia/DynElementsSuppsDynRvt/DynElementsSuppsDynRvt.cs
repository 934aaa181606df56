/*
 * Extension methods wrap a Dynamo Revit element in a wrapper typed by both the Dynamo element and
 * the Revit DB element underneath. The column and beam entry points take the same
 * StructuralFraming input and check its Revit category first, throwing ArgumentException on a
 * mismatch. Each specialised wrapper's constructor builds a matching location helper from the
 * wrapped Item, and the location queries delegate to that helper. The generic wrapper sets no
 * helper, so its queries fall back to false and null.
 */
using System;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt;
using DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit;

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt {
    public static class DynElementsSuppsDynRvtApplier {
        #region Methods

        /// <summary>
        /// Plain Element entry point: the generic wrapper it returns never gets a location helper,
        /// so HasActualLocation is false and GetActualLocation returns null with NoError.
        /// </summary>
        public static ElementDynSuppsDynRvt<global::Revit.Elements.Element, Autodesk.Revit.DB.Element> SuppsDynRvt(this global::Revit.Elements.Element ele) {
            return new ElementDynSuppsDynRvt<global::Revit.Elements.Element, Autodesk.Revit.DB.Element>(ele);
        }

        public static ColumnDynSuppsDynRvt SuppsDynRvtColumn(this global::Revit.Elements.StructuralFraming ele) {
            // Columns and beams both reach here as StructuralFraming, so the Revit built-in
            // category is what tells them apart; a beam passed here throws.
            if (ele.InternalElement.Category.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns) {
                throw new ArgumentException("Element is not a Structural Column.");
            }
            return new ColumnDynSuppsDynRvt(ele);
        }

        public static StructuralFramingDynSuppsDynRvt SuppsDynRvtBeam(this global::Revit.Elements.StructuralFraming ele) {
            if (ele.InternalElement.Category.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming) {
                throw new ArgumentException("Element is not a Structural Framing.");
            }
            return new StructuralFramingDynSuppsDynRvt(ele);
        }

        public static FloorDynSuppsDynRvt SuppsDynRvt(this global::Revit.Elements.Floor ele) {
            return new FloorDynSuppsDynRvt(ele);
        }

        public static WallDynSuppsDynRvt SuppsDynRvt(this global::Revit.Elements.Wall ele) {
            return new WallDynSuppsDynRvt(ele);
        }
        #endregion
    }
}

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit {
    public class ColumnDynSuppsDynRvt : ElementDynSuppsDynRvt<global::Revit.Elements.StructuralFraming, Autodesk.Revit.DB.FamilyInstance> {
        public ColumnDynSuppsDynRvt(global::Revit.Elements.StructuralFraming structuralFraming) : base(structuralFraming) {
            // Item is usable here because the base constructor has already null-checked and stored
            // the element.
            LocationHelper = new DynHelpers.ActualLocationHelpers.ColumnActualLocationHelper(Item);
        }

    }
}

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit {
    /// <summary>
    /// T is the Dynamo element being wrapped and Q is the Revit DB element type the location helper
    /// works on; subclasses pick both and assign the helper through the protected setter.
    /// </summary>
    public class ElementDynSuppsDynRvt<T, Q> : BaseDynSuppsDynRvt<T> where T : global::Revit.Elements.Element where Q : Autodesk.Revit.DB.Element{
        // 가시부재 위치
        private DynHelpers.ActualLocationHelpers.ActualLocationHelper<Q> _locationHelper;
        public ElementDynSuppsDynRvt(T item) : base(item) {
        }
        public DynHelpers.ActualLocationHelpers.ActualLocationHelper<Q> LocationHelper {
            get { return _locationHelper; }
            protected set { _locationHelper = value; }
        }

        // 포함 모델 여부
        public bool IsInPlaceModel() {
            // Items that are not Dynamo FamilyInstances fail the pattern match and give false;
            // otherwise the owning family's IsInPlace flag decides.
            if (this.Item is global::Revit.Elements.FamilyInstance i &&
                (i.GetFamily.InternalElement as Autodesk.Revit.DB.Family).IsInPlace) {
                return true;
            } else {
                return false;
            }
        }

        // 가시부재 위치 여부
        public bool HasActualLocation() {
            // A missing helper short-circuits to false without calling into it.
            return _locationHelper != null && _locationHelper.HasActualLocation();
        }

        // 가시부재 위치
        public Autodesk.DesignScript.Geometry.Geometry GetActualLocation(out DynamoRevitExtensionsTeltaLia.DynHelpers.ActualLocationHelpers.LocationError error,
            out string exceptionMessage) {
            // Both out values are set before the branch so that, with no helper, callers still get
            // NoError and an empty message alongside the null result.
            error = DynHelpers.ActualLocationHelpers.LocationError.NoError;
            exceptionMessage = "";
            if (_locationHelper != null)
                return _locationHelper.GetActualLocation(out error, out exceptionMessage);
            else
                return null;
        }
    }
}

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit {
    public class FloorDynSuppsDynRvt : ElementDynSuppsDynRvt<global::Revit.Elements.Floor, Autodesk.Revit.DB.Floor> {
        public FloorDynSuppsDynRvt(global::Revit.Elements.Floor floor) : base(floor) {
            LocationHelper = new DynHelpers.ActualLocationHelpers.FloorActualLocationHelper(Item);
        }

    }
}

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit {
    public class StructuralFramingDynSuppsDynRvt : ElementDynSuppsDynRvt<global::Revit.Elements.StructuralFraming, Autodesk.Revit.DB.FamilyInstance> {
        public StructuralFramingDynSuppsDynRvt(global::Revit.Elements.StructuralFraming structuralFraming) : base(structuralFraming) {
            LocationHelper = new DynHelpers.ActualLocationHelpers.StructuralFramingActualLocationHelper(Item);
        }

    }
}

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt.Revit {
    public class WallDynSuppsDynRvt : ElementDynSuppsDynRvt<global::Revit.Elements.Wall, Autodesk.Revit.DB.Wall> {
        public WallDynSuppsDynRvt(global::Revit.Elements.Wall wall) : base(wall) {
            LocationHelper = new DynHelpers.ActualLocationHelpers.WallActualLocationHelper(Item);
        }

    }
}
