/*
 * Abstract holder for one non-null wrapped item, set once at construction and exposed read-only
 * through Item; a null argument throws ArgumentNullException.
 */
using Autodesk.Revit.DB;
using System;

namespace DynamoRevitExtensionsTeltaLia.DynElementsSuppsDynRvt {
    public abstract class BaseDynSuppsDynRvt<T> where T : class {
        private T _item;
        protected BaseDynSuppsDynRvt(T item) {
            if (item == null) {
                throw new ArgumentNullException("item", "Input item is null");
            }
            _item = item;
        }

        public T Item {
            get { return _item; }
        }



    }
}
