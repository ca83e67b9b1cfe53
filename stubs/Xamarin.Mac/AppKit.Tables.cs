// Stand-in for macOS's AppKit table, outline and collection views and the cell classes. Rows come from
// the data source the code sets; nothing is drawn.
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSTableView : NSControl
	{
		readonly List<NSTableColumn> columns = new();
		NSIndexSet selection = new NSIndexSet();
		public NSTableView() { }
		public NSTableView(IntPtr handle) : base(handle) { }
		public NSTableView(NativeHandle handle) : base(handle) { }
		public NSTableView(NSCoder coder) : base(coder) { }
		protected NSTableView(NSObjectFlag t) : base(t) { }
		public NSTableView(CGRect frameRect) : base(frameRect) { }
		public static readonly NSString SelectionDidChangeNotification = new NSString("NSTableViewSelectionDidChangeNotification");
		public event EventHandler DoubleClick;
		public event EventHandler SelectionDidChange;
		public event EventHandler SelectionIsChanging;
		public virtual INSTableViewDelegate Delegate { get; set; }
		public virtual INSTableViewDataSource DataSource { get; set; }
		public virtual NSObject WeakDelegate { get; set; }
		public virtual nint RowCount => (DataSource as NSTableViewDataSource)?.GetRowCount(this) ?? 0;
		public virtual nint ColumnCount => columns.Count;
		public virtual NSTableColumn[] TableColumns() => columns.ToArray();
		public virtual void AddColumn(NSTableColumn tableColumn) { tableColumn.TableView = this; columns.Add(tableColumn); }
		public virtual void RemoveColumn(NSTableColumn tableColumn) => columns.Remove(tableColumn);
		public virtual nint FindColumn(NSString identifier) => columns.FindIndex(c => c.Identifier == identifier);
		public virtual NSTableColumn FindTableColumn(NSString identifier) => columns.FirstOrDefault(c => c.Identifier == identifier);
		public virtual nint SelectedRow => selection.Count == 0 ? -1 : (nint)selection.FirstIndex;
		public virtual nint SelectedRowCount => (nint)selection.Count;
		public virtual NSIndexSet SelectedRows => selection;
		public virtual nint ClickedRow { get; set; } = -1;
		public virtual void SelectRow(nint row, bool byExtendingSelection) => SelectRows(NSIndexSet.FromIndex(row), byExtendingSelection);
		public virtual void SelectRows(NSIndexSet indexes, bool byExtendingSelection)
		{
			var set = new NSMutableIndexSet();
			if (byExtendingSelection) foreach (var i in selection) set.Add(i);
			foreach (var i in indexes ?? new NSIndexSet()) set.Add(i);
			selection = set;
			SelectionDidChange?.Invoke(this, EventArgs.Empty);
		}
		public virtual void DeselectRow(nint row) { var set = new NSMutableIndexSet(); foreach (var i in selection) if ((nint)i != row) set.Add(i); selection = set; }
		public virtual bool AllowsMultipleSelection { get; set; }
		public virtual bool AllowsEmptySelection { get; set; } = true;
		public virtual bool AllowsColumnResizing { get; set; } = true;
		public virtual bool UsesAlternatingRowBackgroundColors { get; set; }
		public virtual nfloat RowHeight { get; set; } = 17;
		public virtual CGSize IntercellSpacing { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSTableHeaderView HeaderView { get; set; } = new NSTableHeaderView();
		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public virtual NSTableViewRowSizeStyle RowSizeStyle { get; set; }
		public virtual NSTableViewDraggingDestinationFeedbackStyle DraggingDestinationFeedbackStyle { get; set; }
		public virtual NSTableViewStyle Style { get; set; }
		public virtual NSObject[] SortDescriptors { get; set; } = Array.Empty<NSObject>();
		public virtual string AutosaveName { get; set; }
		public virtual void ReloadData() { }
		public virtual void ReloadData(NSIndexSet rowIndexes, NSIndexSet columnIndexes) { }
		public virtual void ScrollRowToVisible(nint row) { }
		public virtual void EditColumn(nint column, nint row, NSEvent theEvent, bool select) { }
		public virtual CGRect RectForRow(nint row) => new CGRect(0, row * RowHeight, Frame.Width, RowHeight);
		public virtual CGRect GetCellFrame(nint column, nint row) => RectForRow(row);
		public virtual nint GetRow(CGPoint point) => RowHeight > 0 ? (nint)(point.Y / RowHeight) : -1;
		public virtual nint RowForView(NSView view) => -1;
		public virtual NSView MakeView(string identifier, NSObject owner) => null;
		public virtual NSView GetView(nint column, nint row, bool makeIfNecessary) => null;
		public virtual NSTableRowView GetRowView(nint row, bool makeIfNecessary) => null;
	}

	public enum NSTableViewStyle : long { Automatic, FullWidth, Inset, SourceList, Plain }
	[Flags] public enum NSTableViewAnimation : ulong { None = 0, Fade = 1, Gap = 2, SlideUp = 0x10, SlideDown = 0x20, SlideLeft = 0x30, SlideRight = 0x40 }

	public class NSOutlineView : NSTableView
	{
		readonly HashSet<NSObject> expanded = new();
		public NSOutlineView() { }
		public NSOutlineView(IntPtr handle) : base(handle) { }
		public NSOutlineView(NativeHandle handle) : base(handle) { }
		public NSOutlineView(NSCoder coder) : base(coder) { }
		protected NSOutlineView(NSObjectFlag t) : base(t) { }
		public NSOutlineView(CGRect frameRect) : base(frameRect) { }
		public new virtual INSOutlineViewDelegate Delegate { get; set; }
		public new virtual INSOutlineViewDataSource DataSource { get; set; }
		public virtual NSTableColumn OutlineTableColumn { get; set; }
		public virtual bool FloatsGroupRows { get; set; }
		// Bound to a tree controller ("content" to its arrangedObjects, as a nib binds it), the rows are its nodes and
		// the selection is its selectionIndexPaths; else the rows come from the data source.
		NSTreeController content;
		public override void Bind(NSString binding, NSObject observable, string keyPath, NSDictionary options)
		{
			if ((string)binding == "content" && observable is NSTreeController controller) content = controller;
		}
		List<NSObject> Children(NSObject item)
		{
			if (content != null) return ((item as NSTreeNode) ?? content.ArrangedObjects).Children.Cast<NSObject>().ToList();
			var ds = DataSource as NSOutlineViewDataSource;
			var children = new List<NSObject>();
			nint n = ds?.GetChildrenCount(this, item) ?? 0;
			for (nint i = 0; i < n; i++) children.Add(ds.GetChild(this, i, item));
			return children;
		}
		List<NSObject> Rows()
		{
			var rows = new List<NSObject>();
			void Walk(NSObject item)
			{
				foreach (var child in Children(item))
				{
					rows.Add(child);
					if (child != null && expanded.Contains(child)) Walk(child);
				}
			}
			Walk(null);
			return rows;
		}
		public override void SelectRows(NSIndexSet indexes, bool byExtendingSelection)
		{
			base.SelectRows(indexes, byExtendingSelection);
			if (content != null) content.SelectionIndexPaths = SelectedRows.Select(i => (ItemAtRow((nint)i) as NSTreeNode)?.IndexPath).Where(p => p != null).ToArray();
		}
		public override nint RowCount => Rows().Count;
		public virtual NSObject ItemAtRow(nint row) { var rows = Rows(); return row >= 0 && row < rows.Count ? rows[(int)row] : null; }
		public virtual nint RowForItem(NSObject item) => Rows().IndexOf(item);
		public virtual NSObject GetParent(NSObject item) => (item as NSTreeNode)?.ParentNode;
		public virtual bool IsExpandable(NSObject item) => content != null ? item is NSTreeNode { IsLeaf: false } : (DataSource as NSOutlineViewDataSource)?.ItemExpandable(this, item) ?? false;
		public virtual bool IsItemExpanded(NSObject item) => item != null && expanded.Contains(item);
		public virtual void ExpandItem(NSObject item) => ExpandItem(item, false);
		public virtual void ExpandItem(NSObject item, bool expandChildren)
		{
			// The delegate is asked first and may refuse, as AppKit asks it (outlineView:shouldExpandItem:).
			if (item != null && (Delegate as NSOutlineViewDelegate)?.ShouldExpandItem(this, item) != false) expanded.Add(item);
			if (!expandChildren) return;
			foreach (var c in Children(item)) if (c != null && IsExpandable(c)) ExpandItem(c, true);
		}
		public virtual void CollapseItem(NSObject item) => CollapseItem(item, false);
		public virtual void CollapseItem(NSObject item, bool collapseChildren) { if (item == null) expanded.Clear(); else expanded.Remove(item); }
		public virtual void ExpandAll() => ExpandItem(null, true);
		public virtual void CollapseAll() => expanded.Clear();
		public virtual void ReloadItem(NSObject item) { }
		public virtual void ReloadItem(NSObject item, bool reloadChildren) { }
		public virtual void SelectNext() => SelectNext(false, false);
		public virtual void SelectNext(bool extend, bool wrap) { var r = SelectedRow + 1; if (r < RowCount) SelectRow(r, extend); else if (wrap && RowCount > 0) SelectRow(0, extend); }
		public virtual void SelectPrevious() => SelectPrevious(false, false);
		public virtual void SelectPrevious(bool extend, bool wrap) { var r = SelectedRow - 1; if (r >= 0) SelectRow(r, extend); else if (wrap && RowCount > 0) SelectRow(RowCount - 1, extend); }
	}

	public class NSTableColumn : NSObject
	{
		public NSTableColumn() { }
		public NSTableColumn(IntPtr handle) : base(handle) { }
		public NSTableColumn(NativeHandle handle) : base(handle) { }
		public NSTableColumn(NSCoder coder) : base(coder) { }
		protected NSTableColumn(NSObjectFlag t) : base(t) { }
		public NSTableColumn(string identifier) { Identifier = identifier; }
		public virtual string Identifier { get; set; }
		public virtual string Title { get => HeaderCell.Title; set => HeaderCell.Title = value; }
		public virtual nfloat Width { get; set; } = 100;
		public virtual nfloat MinWidth { get; set; } = 10;
		public virtual nfloat MaxWidth { get; set; } = 1000;
		public virtual bool Hidden { get; set; }
		public virtual bool Editable { get; set; } = true;
		public virtual NSTableColumnResizing ResizingMask { get; set; }
		public virtual NSSortDescriptor SortDescriptorPrototype { get; set; }
		public virtual NSTableHeaderCell HeaderCell { get; set; } = new NSTableHeaderCell();
		public virtual NSCell DataCell { get; set; } = new NSTextFieldCell();
		public virtual NSTableView TableView { get; set; }
		public virtual void SizeToFit() { }
	}

	public class NSTableHeaderView : NSView
	{
		public NSTableHeaderView() { }
		public NSTableHeaderView(IntPtr handle) : base(handle) { }
		public NSTableHeaderView(NativeHandle handle) : base(handle) { }
		public NSTableHeaderView(NSCoder coder) : base(coder) { }
		protected NSTableHeaderView(NSObjectFlag t) : base(t) { }
		public NSTableHeaderView(CGRect frameRect) : base(frameRect) { }
		public virtual NSTableView TableView { get; set; }
	}

	public class NSTableRowView : NSView
	{
		public NSTableRowView() { }
		public NSTableRowView(IntPtr handle) : base(handle) { }
		public NSTableRowView(NativeHandle handle) : base(handle) { }
		public NSTableRowView(NSCoder coder) : base(coder) { }
		protected NSTableRowView(NSObjectFlag t) : base(t) { }
		public NSTableRowView(CGRect frameRect) : base(frameRect) { }
		public virtual bool Selected { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public virtual NSView ViewAtColumn(nint column) => column >= 0 && column < Subviews.Length ? Subviews[column] : null;
		public virtual void DrawSelection(CGRect dirtyRect) { }
		public virtual void DrawBackground(CGRect dirtyRect) { }
	}

	public class NSTableCellView : NSView
	{
		public NSTableCellView() { }
		public NSTableCellView(IntPtr handle) : base(handle) { }
		public NSTableCellView(NativeHandle handle) : base(handle) { }
		public NSTableCellView(NSCoder coder) : base(coder) { }
		protected NSTableCellView(NSObjectFlag t) : base(t) { }
		public NSTableCellView(CGRect frameRect) : base(frameRect) { }
		public virtual NSTextField TextField { get; set; }
		public virtual NSImageView ImageView { get; set; }
		public virtual NSObject ObjectValue { get; set; }
		public virtual NSTableViewRowSizeStyle RowSizeStyle { get; set; }
	}

	public enum NSBackgroundStyle : long { Normal = 0, Emphasized = 1, Raised = 2, Lowered = 3 }

	public class NSCollectionView : NSView
	{
		readonly Dictionary<string, Type> itemClasses = new();
		readonly Dictionary<string, Type> supplementaryClasses = new();
		public NSCollectionView() { }
		public NSCollectionView(IntPtr handle) : base(handle) { }
		public NSCollectionView(NativeHandle handle) : base(handle) { }
		public NSCollectionView(NSCoder coder) : base(coder) { }
		protected NSCollectionView(NSObjectFlag t) : base(t) { }
		public NSCollectionView(CGRect frameRect) : base(frameRect) { }
		public virtual INSCollectionViewDataSource DataSource { get; set; }
		public virtual INSCollectionViewDelegate Delegate { get; set; }
		public virtual NSObject[] Content { get; set; } = Array.Empty<NSObject>();
		public virtual NSCollectionViewItem ItemPrototype { get; set; }
		public virtual NSIndexSet SelectionIndexes { get; set; } = new NSIndexSet();
		public virtual NSSet<NSIndexPath> SelectionIndexPaths { get; set; } = new NSSet<NSIndexPath>();
		public virtual bool Selectable { get; set; }
		public virtual bool AllowsMultipleSelection { get; set; }
		public virtual CGSize MinItemSize { get; set; }
		public virtual CGSize MaxItemSize { get; set; }
		public virtual void ReloadData() { }
		public virtual void RegisterClassForItem(Type itemClass, string identifier) => itemClasses[identifier] = itemClass;
		public virtual void RegisterClassForSupplementaryView(Type viewClass, NSString kind, string identifier) => supplementaryClasses[kind + "/" + identifier] = viewClass;
		public void RegisterClassForSupplementaryView(Type viewClass, NSCollectionElementKind kind, string identifier) => supplementaryClasses[kind + "/" + identifier] = viewClass;
		// An item of a registered class is made as AppKit makes it: a new object (wrapped from its handle where the class
		// has no bare constructor) with its view loaded.
		public virtual NSCollectionViewItem MakeItem(string identifier, NSIndexPath indexPath)
		{
			if (!itemClasses.TryGetValue(identifier, out var t)) return null;
			var item = (NSCollectionViewItem)(t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : Activator.CreateInstance(t, NSObject.NewHandle()));
			_ = item.View;
			return item;
		}
		public virtual NSView MakeSupplementaryView(NSString elementKind, string identifier, NSIndexPath indexPath) => supplementaryClasses.TryGetValue(elementKind + "/" + identifier, out var t) ? (NSView)Activator.CreateInstance(t) : null;
		public NSView MakeSupplementaryView(NSCollectionElementKind elementKind, string identifier, NSIndexPath indexPath) => supplementaryClasses.TryGetValue(elementKind + "/" + identifier, out var t) ? (NSView)Activator.CreateInstance(t) : null;
		public virtual NSCollectionViewItem GetItem(NSIndexPath indexPath) => (DataSource as NSCollectionViewDataSource)?.GetItem(this, indexPath);
		public virtual NSCollectionViewItem GetItem(nint index) => null;
		readonly Dictionary<nint, NSCollectionViewItem> items = new();
		/// <summary>The item shown for Content[index], made once (the stand-in lays items out in one column).</summary>
		public virtual NSCollectionViewItem ItemAtIndex(nint index) => index < 0 || index >= Content.Length ? null : items.TryGetValue(index, out var i) && i.RepresentedObject == Content[index] ? i : items[index] = NewItemForRepresentedObject(Content[index]);
		public virtual CGRect FrameForItemAtIndex(nint index) => new CGRect(0, index * MinItemSize.Height, MinItemSize.Width, MinItemSize.Height);
		public virtual NSCollectionViewItem NewItemForRepresentedObject(NSObject obj) => ItemPrototype == null ? null : new NSCollectionViewItem { RepresentedObject = obj };
	}

	public class NSCollectionViewLayout : NSObject
	{
		public NSCollectionViewLayout() { }
		public NSCollectionViewLayout(IntPtr handle) : base(handle) { }
		public NSCollectionViewLayout(NativeHandle handle) : base(handle) { }
		public NSCollectionViewLayout(NSCoder coder) : base(coder) { }
		protected NSCollectionViewLayout(NSObjectFlag t) : base(t) { }
		public virtual void InvalidateLayout() { }
	}

	public class NSCollectionViewFlowLayout : NSCollectionViewLayout
	{
		public virtual nfloat MinimumLineSpacing { get; set; }
	}

	public class NSCollectionViewItem : NSViewController
	{
		public NSCollectionViewItem() { }
		public NSCollectionViewItem(IntPtr handle) : base(handle) { }
		public NSCollectionViewItem(NativeHandle handle) : base(handle) { }
		public NSCollectionViewItem(NSCoder coder) : base(coder) { }
		protected NSCollectionViewItem(NSObjectFlag t) : base(t) { }
		public NSCollectionViewItem(string nibNameOrNull, NSBundle nibBundleOrNull) : base(nibNameOrNull, nibBundleOrNull) { }
		public virtual bool Selected { get; set; }
		public virtual NSImageView ImageView { get; set; }
		public virtual NSTextField TextField { get; set; }
		public virtual string Identifier { get; set; }
	}

	public enum NSCollectionViewItemHighlightState : long { None, ForSelection, ForDeselection, AsDropTarget }

	public class NSCell : NSObject
	{
		public NSCell() { }
		public NSCell(IntPtr handle) : base(handle) { }
		public NSCell(NativeHandle handle) : base(handle) { }
		public NSCell(NSCoder coder) : base(coder) { }
		protected NSCell(NSObjectFlag t) : base(t) { }
		public NSCell(string aString) { StringValue = aString; }
		public NSCell(NSImage image) { Image = image; }
		public virtual string StringValue { get; set; } = "";
		public virtual string Title { get => StringValue; set => StringValue = value; }
		public virtual NSAttributedString AttributedStringValue { get => new NSAttributedString(StringValue); set => StringValue = value?.Value; }
		public virtual NSObject ObjectValue { get; set; }
		public virtual NSObject RepresentedObject { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual NSFont Font { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Editable { get; set; }
		public virtual bool Selectable { get; set; }
		public virtual bool Bordered { get; set; }
		public virtual bool Bezeled { get; set; }
		public virtual bool Highlighted { get; set; }
		public virtual bool Wraps { get; set; }
		public virtual bool Scrollable { get; set; }
		public virtual bool Truncates { get; set; }
		public virtual bool UsesSingleLineMode { get; set; }
		public virtual NSCellStateValue State { get; set; }
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual NSControlSize ControlSize { get; set; }
		public virtual string Identifier { get; set; }
		public virtual NSView ControlView { get; set; }
		public virtual nint Tag { get; set; }
		public virtual nint NextState => State == NSCellStateValue.On ? 0 : 1;
		public virtual CGSize CellSize => CGSize.Empty;
		public virtual CGSize CellSizeForBounds(CGRect bounds) => bounds.Size;
		public NSString[] ExposedBindings() => Array.Empty<NSString>();
		public virtual void DrawWithFrame(CGRect cellFrame, NSView inView) { }
		public virtual void DrawInteriorWithFrame(CGRect cellFrame, NSView inView) { }
		public virtual CGRect DrawingRectForBounds(CGRect theRect) => theRect;
	}

	public class NSActionCell : NSCell
	{
		public NSActionCell() { }
		public NSActionCell(IntPtr handle) : base(handle) { }
		public NSActionCell(NativeHandle handle) : base(handle) { }
		public NSActionCell(NSCoder coder) : base(coder) { }
		protected NSActionCell(NSObjectFlag t) : base(t) { }
		public NSActionCell(string aString) : base(aString) { }
		public NSActionCell(NSImage image) : base(image) { }
		public event EventHandler Activated;
		public virtual Selector Action { get; set; }
		public virtual NSObject Target { get; set; }
	}

	public class NSButtonCell : NSActionCell
	{
		public NSButtonCell() { }
		public NSButtonCell(IntPtr handle) : base(handle) { }
		public NSButtonCell(NativeHandle handle) : base(handle) { }
		public NSButtonCell(NSCoder coder) : base(coder) { }
		protected NSButtonCell(NSObjectFlag t) : base(t) { }
		public NSButtonCell(string aString) : base(aString) { }
		public virtual NSBezelStyle BezelStyle { get; set; }
		public virtual NSCellStyleMask HighlightsBy { get; set; }
		public virtual NSCellStyleMask ShowsStateBy { get; set; }
		public virtual NSImageScale ImageScale { get; set; }
		public virtual NSImage AlternateImage { get; set; }
		public virtual NSCellImagePosition ImagePosition { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSAttributedString AttributedTitle { get => new NSAttributedString(Title ?? ""); set => Title = value?.Value; }
		public virtual void SetButtonType(NSButtonType aType) { }
		public virtual void DrawBezelWithFrame(CGRect frame, NSView controlView) { }
		public virtual void DrawImage(NSImage image, CGRect frame, NSView controlView) { }
		public virtual CGRect DrawTitle(NSAttributedString title, CGRect frame, NSView controlView) => frame;
	}

	[Flags] public enum NSCellStyleMask : ulong { NoCell = 0, ContentsCell = 1, PushInCell = 2, ChangeGrayCell = 4, ChangeBackgroundCell = 8 }

	public class NSPopUpButtonCell : NSButtonCell
	{
		public virtual NSPopUpArrowPosition ArrowPosition { get; set; }
		public virtual bool PullsDown { get; set; }
	}

	public class NSTextFieldCell : NSActionCell
	{
		public NSTextFieldCell() { }
		public NSTextFieldCell(IntPtr handle) : base(handle) { }
		public NSTextFieldCell(NativeHandle handle) : base(handle) { }
		public NSTextFieldCell(NSCoder coder) : base(coder) { }
		protected NSTextFieldCell(NSObjectFlag t) : base(t) { }
		public NSTextFieldCell(string aString) : base(aString) { }
		public NSTextFieldCell(NSImage image) : base(image) { }
		public virtual NSColor TextColor { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual string PlaceholderString { get; set; }
		public virtual NSTextFieldBezelStyle BezelStyle { get; set; }
	}

	public class NSTableHeaderCell : NSTextFieldCell { }

	public class NSSearchFieldCell : NSTextFieldCell
	{
		public virtual NSButtonCell CancelButtonCell { get; set; } = new NSButtonCell();
		public virtual NSMenu SearchMenuTemplate { get; set; }
	}

	public class NSSecureTextFieldCell : NSTextFieldCell
	{
		public NSSecureTextFieldCell() { }
		public NSSecureTextFieldCell(IntPtr handle) : base(handle) { }
		public NSSecureTextFieldCell(NativeHandle handle) : base(handle) { }
		public NSSecureTextFieldCell(NSCoder coder) : base(coder) { }
		protected NSSecureTextFieldCell(NSObjectFlag t) : base(t) { }
	}

	public class NSSegmentedCell : NSActionCell
	{
		public NSSegmentedCell() { }
		public NSSegmentedCell(IntPtr handle) : base(handle) { }
		public NSSegmentedCell(NativeHandle handle) : base(handle) { }
		public NSSegmentedCell(NSCoder coder) : base(coder) { }
		protected NSSegmentedCell(NSObjectFlag t) : base(t) { }
		public virtual nint SegmentCount { get; set; }
		public virtual NSSegmentSwitchTracking TrackingMode { get; set; }
	}
}
