/*
 * Shows rows of dictionary data in a multi-column, optionally sortable table. Each column tuple
 * gives a key used as the column identifier, a header title and a width; SetContent wraps each
 * dictionary in a ListObject, puts the rows in a fresh NSArrayController and binds the table's
 * content, selection and sort descriptors to it. The delegate then builds each cell from the value
 * stored under the column's key, choosing a button, an image or a bound text field by its type.
 * The array controller exists only after SetContent, so SetSortDescriptor and
 * NativeArrayController need SetContent first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;


namespace Daldevel.UIGrid
{
    public class UIMultiColumnListCell : UIControlCell
    {
        //======================================================================
        #region Variables

        readonly (string, string, float)[] columns;
        readonly float height;
        /// <summary>
        /// Null until SetContent runs, and replaced by a new controller on every SetContent call.
        /// </summary>
        NSArrayController nsArrayController;

        readonly NSMutableArray<ListObject> rows = new NSMutableArray<ListObject>();
        #endregion
        //======================================================================
        #region Constructors

        public UIMultiColumnListCell(float height, (string, string, float)[] columns, bool sort = true)
        {
            this.height = height;
            // Each tuple is (key, header title, width); a width of zero or less makes Initialize
            // compute one.
            this.columns = columns;
            // Without a width, Initialize gets 0, so every computed column width falls to the
            // 30-point minimum.
            this.Initialize(sort: sort);
        }
        public UIMultiColumnListCell(float width, float height, (string, string, float)[] columns, bool sort = true)
            : base(width)
        {
            this.height = height;
            this.columns = columns;
            this.Initialize(width, sort);
        }
        #endregion
        //======================================================================
        #region Properties

        public override float Height
        {
            get
            {
                return this.height;
            }
        }
        #endregion
        //======================================================================
        #region Public Methods

        public ListObject GetSelectedItem()
        {
            if (this.NativeTable.SelectedRow != -1 && this.NativeTable.SelectedRow < this.NativeTable.RowCount)
            {
                // Indexes arranged objects so the item matches what the user sees after a
                // header-click sort.
                return (ListObject)this.nsArrayController.ArrangedObjects()[(nuint)this.NativeTable.SelectedRow];
            }

            return null;
        }

        public void SetContent(Dictionary<string, NSObject>[] items)
        {
            this.rows.RemoveAllObjects();
            foreach (var item in items)
            {
                // Keys become NSString so key paths such as rowData.<key> resolve; values are
                // stored as given.
                var dict = new NSMutableDictionary();
                foreach (var prop in item)
                {
                    dict.Add(new NSString(prop.Key), prop.Value);
                }

                var row = new ListObject(dict);
                this.rows.Add(row);
            }

            if (this.NativeTable.RowCount > 0)
            {
                this.NativeTable.SelectRow(0, false);
            }

            // A new controller is made on each call, and the table is bound to it below.
            this.nsArrayController = new NSArrayController();
            this.nsArrayController.AvoidsEmptySelection = true;

            this.nsArrayController.Content = this.rows;
            this.NativeTable.Bind(new NSString("content"), this.nsArrayController, "arrangedObjects", new NSDictionary());
            this.NativeTable.Bind(new NSString("selectionIndexes"), this.nsArrayController, "selectionIndexes", new NSDictionary());
            // Binding sortDescriptors lets clicks on sortable column headers reorder the
            // controller's arranged objects.
            this.NativeTable.Bind(new NSString("sortDescriptors"), this.nsArrayController, "sortDescriptors", new NSDictionary());

        }

        public void SetSortDescriptor(NSSortDescriptor sortDescriptor, bool selectTop = true)
        {
            // Replaces any existing descriptors with this single one; throws if SetContent has not
            // yet created the controller.
            this.nsArrayController.SortDescriptors = new NSSortDescriptor[] { sortDescriptor };

            // Selecting row 0 after re-sorting puts the selection on the new first row.
            if (selectTop && this.NativeTable.RowCount > 0)
            {
                this.NativeTable.SelectRow(0, false);
            }
        }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initialize(float width = 0, bool sort = true)
        {
            this.NativeScroll = new NSScrollView()
            {
                BorderType = NSBorderType.BezelBorder,
                HasVerticalScroller = true,
                AutohidesScrollers = true,
            };

            this.NativeTable = new NSTableView()
            {
                HeaderView = new NSTableHeaderView(),
                AllowsMultipleSelection = false,
                UsesAlternatingRowBackgroundColors = true,
                Delegate = new TableViewDelegate(this)
            };

            for (int i = 0; i < this.columns.Length; i++)
            {
                // An explicit positive width is used as given; otherwise the available width is
                // shared, e.g. width 400 over 4 columns gives (400 - 32) / 4 = 92, while width 150
                // gives 29.5, raised to the 30 minimum.
                var column = new NSTableColumn(this.columns[i].Item1)
                {
                    Width = this.columns[i].Item3 > 0
                        ? this.columns[i].Item3
                        : Math.Max((width - 32) / this.columns.Length, 30),
                    //will show column name in headers
                    Title = this.columns[i].Item2,
                    Editable = false
                };

                if (sort)
                {
                    // The prototype's key path rowData.<key> reaches into each row's dictionary
                    // through the exported RowData, so sorting compares the values stored under
                    // the column's key.
                    column.SortDescriptorPrototype = new NSSortDescriptor("rowData." + this.columns[i].Item1, true);
                }

                this.NativeTable.AddColumn(column);
            }

            this.NativeScroll.DocumentView = this.NativeTable;
            this.NativeScroll.TranslatesAutoresizingMaskIntoConstraints = false;
        }
        #endregion
        //======================================================================
        #region Inner Classes

        public class ListObject : NSObject
        {
            private readonly NSMutableDictionary rowData;

            /// <summary>
            /// Exported so key paths beginning with rowData work for sorting and for the cell
            /// bindings in the delegate.
            /// </summary>
            [Export("rowData")]
            public NSDictionary RowData
            {
                get { return this.rowData; }
            }

            public ListObject(NSMutableDictionary data)
            {
                this.rowData = data;
            }
        }

        public class TableViewDelegate : NSTableViewDelegate
        {
            private readonly UIMultiColumnListCell container;

            public TableViewDelegate(UIMultiColumnListCell container)
            {
                this.container = container;
            }

            /// <summary>
            /// Builds a fresh 40x24 cell view on each call and fills it according to the type of
            /// the value under this column's key in the row's dictionary.
            /// </summary>
            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                var view = new NSTableCellView(new CGRect(0, 0, 40, 24));

                // Rows are taken from the arranged objects so the cell matches its binding after
                // sorting.
                var dataObject = (ListObject)this.container.nsArrayController.ArrangedObjects()[(nuint)row];

                // A button value is placed directly in the cell view with a fixed 36x16 frame, 4
                // points up.
                if (dataObject.RowData[tableColumn.Identifier] is NSButton)
                {
                    var button = dataObject.RowData[tableColumn.Identifier] as NSButton;
                    button.SetFrameSize(new CGSize(36, 16));
                    button.SetFrameOrigin(new CGPoint(0, 4));
                    view.AddSubview(button);
                }
                else if (dataObject.RowData[tableColumn.Identifier] is NSImage)
                {
                    view.ImageView = new NSImageView();
                    // The image is bound rather than assigned, so the view follows the row's value
                    // through objectValue.
                    view.ImageView.Bind(new NSString("image"), view, "objectValue.rowData." + tableColumn.Identifier, new NSDictionary());
                    view.ImageView.SetFrameSize(new CGSize(36, 16));
                    view.ImageView.SetFrameOrigin(new CGPoint(0, 4));
                    view.AddSubview(view.ImageView);
                }
                else
                {
                    view.TextField = new NSTextField(new CGRect(2, 4, 36, 16))
                    {
                        AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                        DrawsBackground = false,
                        Editable = false,
                        Bordered = false
                    };

                    // Binding only when the key exists leaves the field empty for rows that lack
                    // this column.
                    if (dataObject.RowData.ContainsKey(new NSString(tableColumn.Identifier)))
                    {
                        view.TextField.Bind(new NSString("value"), view, "objectValue.rowData." + tableColumn.Identifier, new NSDictionary());
                    }

                    view.AddSubview(view.TextField);
                }

                return view;
            }
        }
        #endregion
        //======================================================================
        #region NativeElements

        public NSScrollView NativeScroll { get; private set; }
        public NSTableView NativeTable { get; set; }
        public override NSView NativeView { get { return this.NativeScroll; } }
        public override NSControl NativeControl { get { return this.NativeTable; } }
        public NSArrayController NativeArrayController { get { return this.nsArrayController; } }

        #endregion
    }
}
