/*
 * Shows a single-column, headerless list of named ListObject items through Cocoa bindings: the
 * items array is the content of an NSArrayController, the table binds its rows and selection to
 * that controller, and the delegate builds each row as a text field bound to the item's name.
 * SetContent refills the array and reassigns it as content; GetSelectedSearchedItem maps the
 * table's selected row back to an item in arranged order.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;


namespace Daldevel.UIGrid
{
	public class UIListCell : UIControlCell
	{

		#region Member Variables
		private readonly float height;
		/// <summary>
		/// Created once in Initialize and never replaced, so the bindings made there stay valid
		/// across SetContent calls.
		/// </summary>
		NSArrayController itemsArray;
		private readonly NSMutableArray<ListObject> items = new NSMutableArray<ListObject>();
		#endregion

		#region Constructors
		public UIListCell(float width, float height)
			: base(width)
		{
			this.height = height;
			this.Initialize(width, height);
		}
		#endregion

		#region Properties
		public override float Height { get { return this.height; } }
		#endregion

		#region Public methods
		public ListObject GetSelectedSearchedItem()
		{
			// SelectedRow is -1 when nothing is selected; both that and an out-of-range row give
			// null.
			if (NativeTable.SelectedRow == -1 || NativeTable.SelectedRow >= NativeTable.RowCount)
			{
				return null;
			}

			// Indexes the controller's arranged objects, which are the rows the table shows
			// through its content binding.
			return itemsArray.ArrangedObjects().Cast<ListObject>().ToArray()[NativeTable.SelectedRow];
		}

		public void SetContent(ListObject[] items)
		{
			this.items.RemoveAllObjects();
			// An empty array just clears the list; the controller still gets the emptied array as
			// content below.
			if (items.Length > 0)
			{
				this.items.AddObjects(items);
				if (NativeTable.RowCount > 0)
				{
					NativeTable.SelectRow(0, false);
				}
			}

			itemsArray.Content = this.items;
		}
		#endregion

		#region Private methods
		private void Initialize(float width, float height)
		{
			NativeScroll = new NSScrollView(new CGRect(0, 0, width, height))
			{
				BorderType = NSBorderType.BezelBorder,
				HasVerticalScroller = true,
				AutohidesScrollers = true,
			};

			NativeTable = new NSTableView(new CGRect(0, 0, width, height))
			{
				HeaderView = null,
				AllowsMultipleSelection = false,
				UsesAlternatingRowBackgroundColors = true,
				Delegate = new TableViewDelegate(this),
			};

			// The column is 12 points narrower than the table, e.g. a width of 200 gives a
			// 188-point column.
			var singleColumn = new NSTableColumn("SingleColumn")
			{
				Width = width - 12
			};
			// This identifier must stay "name": the delegate appends it to "objectValue." for its
			// binding, and ListObject exports its Name under that key.
			singleColumn.HeaderCell.Identifier = "name";
			singleColumn.Editable = false;
			NativeTable.AddColumn(singleColumn);

			itemsArray = new NSArrayController
			{
				AvoidsEmptySelection = true
			};

			itemsArray.Content = items;
			NativeTable.Bind(new NSString("content"), itemsArray, "arrangedObjects", new NSDictionary());
			NativeTable.Bind(new NSString("selectionIndexes"), itemsArray, "selectionIndexes", new NSDictionary());

			NativeScroll.DocumentView = NativeTable;
			NativeScroll.TranslatesAutoresizingMaskIntoConstraints = false;
		}

		#endregion

		#region Inner classes
		public class ListObject : NSObject
		{
			string name;
			[Export("name")]
			public string Name
			{
				get { return this.name; }
				set
				{
					// Key-value change notifications let bound text fields redraw when Name
					// changes after the row is shown.
					this.WillChangeValue("name");
					this.name = value;
					this.DidChangeValue("name");
				}
			}

			public object Tag { get; set; }

			public ListObject(string name)
			{
				this.Name = name;
			}
			public ListObject(string name, object tag)
			{
				this.Name = name;
				this.Tag = tag;
			}
		}

		public class TableViewDelegate : NSTableViewDelegate
		{
			UIListCell container;

			public TableViewDelegate(UIListCell container)
			{
				this.container = container;
			}

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var view = new NSTableCellView(new CGRect(0, 0, 40, 24));
				view.TextField = new NSTextField(new CGRect(2, 4, 36, 16))
				{
					AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
					DrawsBackground = false,
					Editable = false,
					Bordered = false
				};

				// Binds the text to the row object's property named by the column header
				// identifier, here objectValue.name.
				view.TextField.Bind(new NSString("value"), view, "objectValue." + tableColumn.HeaderCell.Identifier, new NSDictionary());
				view.AddSubview(view.TextField);

				return view;
			}
		}
		#endregion

		#region Native UI Elements
		public NSScrollView NativeScroll { get; private set; }
		public NSTableView NativeTable { get; set; }

		public NSArrayController NativeArrayController
        {
			get
            {
				return this.itemsArray;
            }
        }

		public override NSView NativeView { get { return this.NativeScroll; } }
		public override NSControl NativeControl { get { return this.NativeTable; } }
		#endregion
	}
}
