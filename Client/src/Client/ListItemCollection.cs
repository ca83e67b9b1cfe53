/*
 * Holds ListItem objects in a native mutable array exported as items for Cocoa bindings. It relays
 * each item's rename event through ListItemRenamed, with the collection as the sender. Add and
 * AddRange subscribe to each item before storing it, and the indexer wraps a stored native object
 * back into a ListItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("ListItemCollection")]
	public partial class ListItemCollection : NSObject, IListItemCollection, IEnumerable
	{
        private const string NSStringItems = "items";
        private readonly NSMutableArray items = new NSMutableArray();
        private RenameListItemEventHandler removeHandlers;
        public event RenameListItemEventHandler ListItemRenamed
        {
            // Handlers are kept in removeHandlers, which the per-item lambdas read only when a
            // rename fires, so subscribers added after an item was stored are still reached.
            add { removeHandlers += value; }
            remove { removeHandlers -= value; }
        }

        public ListItemCollection()
		{
		}

		#region Public Methods
		public void Add(IListItem item)
		{
			var listItem = item as ListItem;

			if (listItem == null)
			{
				return;
			}

			listItem.OnChangedName += (sender, e) =>
                {
                    if (removeHandlers != null)
                    {
                        removeHandlers(this, e);
                    }
                };

            var x = items.InsertObject(NSStringItems, this, listItem);
		}

		public void AddRange(IEnumerable<IListItem> items)
		{
			// Add skips values that are not ListItem, but Cast here throws InvalidCastException if
			// any element is of another type.
			var listItems = items.Cast<ListItem>().ToArray();
			NSObject[] nsObjects = listItems;
			items.ForEach(i => i.OnChangedName += (sender, e) =>
				{
					if (removeHandlers != null)
					{
						removeHandlers(this, e);
					}
				});

			// The parameter shadows the field, so this.items is needed to reach the stored array.
			this.items.InsertObjects(NSStringItems, this, nsObjects);
		}

		public void Clear()
		{
			this.items.RemoveAllObjects(NSStringItems, this);
		}
		#endregion

		#region Properties
		public int Count
		{
			get { return (int)items.Count; }
		}

		[Export(NSStringItems)]
		public NSMutableArray Items
		{
			get { return items; }
		}

		public IListItem this[int index]
		{
			get { return (ListItem) Runtime.GetNSObject(Items.ValueAt((uint) index)); }
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion
	}
}
