/*
 * Abstract list model for Cocoa bindings that exposes a backing array under the "content" key and
 * a selection under "selectionIndexes". Each mutation method passes the backing array, the content
 * key and this object to an Extensions helper. The model observes its own selection key from the
 * constructor until Dispose and forwards each change to SelectionIndexDidChange, which subclasses
 * override to react to selection.
 */
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BaseArrayModel")]
    public abstract class BaseArrayModel : NSObject
    {
        private const string CONTENT = "content";

        private NSMutableArray _arrangedObjects = new NSMutableArray();
        private NSIndexSet _selectionIndexes = new NSIndexSet();

        public const string KEY_SELECTION_INDEXES = "selectionIndexes";

        public string Key { get { return CONTENT; } }

        /// <summary>
        /// Observing itself here is what makes SelectionIndexDidChange fire; Dispose removes the
        /// same observation.
        /// </summary>
        protected BaseArrayModel()
        {
            var fieldInfo = GetType().GetProperty(nameof(ContentArray)).GetCustomAttributes(typeof(ExportAttribute), true).FirstOrDefault() as ExportAttribute;

            this.AddObserver(this, KEY_SELECTION_INDEXES, NSKeyValueObservingOptions.None, IntPtr.Zero);
        }

        [Export(CONTENT)]
        public virtual NSMutableArray ContentArray
        {
            get
            {
                return _arrangedObjects;
            }
            // Replacing the whole array raises one change notification for "content".
            set
            {
                WillChangeValue(CONTENT);
                this._arrangedObjects = value;
                DidChangeValue(CONTENT);
            }
        }

        [Export(KEY_SELECTION_INDEXES)]
        public NSIndexSet SelectionIndexes
        {
            get
            {
                return _selectionIndexes;
            }
            set
            {
                WillChangeValue(KEY_SELECTION_INDEXES);
                this._selectionIndexes = value;
                DidChangeValue(KEY_SELECTION_INDEXES);
            }
        }

        /// <summary>
        /// Uses only the first selected index. It returns null for an empty selection, for an index
        /// equal to int.MaxValue, or for an index past the end: with 3 items and a selection of
        /// {5}, the result is null.
        /// </summary>
        public virtual NSObject SelectedObject
        {
            get
            {
                if (this.SelectionIndexes.Count == 0)
                    return null;

                var nsarray = this.ContentArray;

                var index = this.SelectionIndexes.First<nuint>();

                if (index == (nuint)int.MaxValue || index >= nsarray.Count)
                    return null;

                return Runtime.GetNSObject(nsarray.ValueAt(index));
            }
        }

        /// <summary>
        /// Handles only the selection key and does not call the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == KEY_SELECTION_INDEXES)
            {
                this.SelectionIndexDidChange();
            }
        }

        public virtual uint InsertObject(NSObject obj)
        {
            return Extensions.InsertObject(_arrangedObjects, Key, this, obj);
        }

        public virtual void InsertObjects(NSObject[] source)
        {
            Extensions.InsertObjects(_arrangedObjects, Key, this, source);
        }

        public virtual void RemoveAllObjects()
        {
            Extensions.RemoveAllObjects(_arrangedObjects, Key, this);
        }

        public virtual void RemoveObject(uint atIndex)
        {
            Extensions.RemoveObject(_arrangedObjects, Key, this, atIndex);
        }

        public virtual void ReplaceObject(uint atIndex, NSObject withNode)
        {
            Extensions.ReplaceObject(_arrangedObjects, Key, this, atIndex, withNode);
        }

        protected override void Dispose(bool disposing)
        {
            this.RemoveObserver(this, KEY_SELECTION_INDEXES);
            base.Dispose(disposing);
        }

        protected virtual void SelectionIndexDidChange()
        {
        }
    }
}
