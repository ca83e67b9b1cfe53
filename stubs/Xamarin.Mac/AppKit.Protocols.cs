// Stand-in for macOS's AppKit delegate and data-source protocols: each protocol is an interface and a
// base class whose methods the code overrides; the base answers with AppKit's documented defaults.
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public interface INSApplicationDelegate : INativeObject { }
	public interface INSTableViewDelegate : INativeObject { }
	public interface INSTableViewDataSource : INativeObject { }
	public interface INSOutlineViewDelegate : INativeObject { }
	public interface INSOutlineViewDataSource : INativeObject { }
	public interface INSMenuDelegate : INativeObject { }
	public interface INSSplitViewDelegate : INativeObject { }
	public interface INSWindowDelegate : INativeObject { }
	public interface INSControlTextEditingDelegate : INativeObject { }
	public interface INSTextFieldDelegate : INSControlTextEditingDelegate { }
	public interface INSSearchFieldDelegate : INSTextFieldDelegate { }
	public interface INSComboBoxDelegate : INSTextFieldDelegate { }
	public interface INSTextViewDelegate : INativeObject { }
	public interface INSPopoverDelegate : INativeObject { }
	public interface INSToolbarDelegate : INativeObject { }
	public interface INSTabViewDelegate : INativeObject { }
	public interface INSCollectionViewDataSource : INativeObject { }
	public interface INSCollectionViewDelegate : INativeObject { }
	public interface INSCollectionViewDelegateFlowLayout : INSCollectionViewDelegate { }
	public interface INSSharingServicePickerDelegate : INativeObject { }
	public interface INSOpenSavePanelDelegate : INativeObject { }
	public interface INSTextInput : INativeObject { }

	public class NSApplicationDelegate : NSObject, INSApplicationDelegate
	{
		public NSApplicationDelegate() { }
		public NSApplicationDelegate(IntPtr handle) : base(handle) { }
		public NSApplicationDelegate(NativeHandle handle) : base(handle) { }
		protected NSApplicationDelegate(NSObjectFlag t) : base(t) { }
		public virtual void WillFinishLaunching(NSNotification notification) { }
		public virtual void DidFinishLaunching(NSNotification notification) { }
		public virtual void WillTerminate(NSNotification notification) { }
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
		public virtual bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows) => true;
		public virtual bool OpenFile(NSApplication sender, string filename) => false;
	}

	public class NSTableViewDelegate : NSObject, INSTableViewDelegate
	{
		public NSTableViewDelegate() { }
		public NSTableViewDelegate(IntPtr handle) : base(handle) { }
		public NSTableViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSTableViewDelegate(NSObjectFlag t) : base(t) { }
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		public virtual void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row) { }
		public virtual void DidRemoveRowView(NSTableView tableView, NSTableRowView rowView, nint row) { }
		public virtual nfloat GetRowHeight(NSTableView tableView, nint row) => tableView.RowHeight;
		public virtual bool ShouldSelectRow(NSTableView tableView, nint row) => true;
		public virtual void SelectionDidChange(NSNotification notification) { }
		public virtual void SelectionIsChanging(NSNotification notification) { }
		public virtual void ColumnDidMove(NSNotification notification) { }
		public virtual void ColumnDidResize(NSNotification notification) { }
	}

	public class NSTableViewDataSource : NSObject, INSTableViewDataSource
	{
		public NSTableViewDataSource() { }
		public NSTableViewDataSource(IntPtr handle) : base(handle) { }
		public NSTableViewDataSource(NativeHandle handle) : base(handle) { }
		protected NSTableViewDataSource(NSObjectFlag t) : base(t) { }
		public virtual nint GetRowCount(NSTableView tableView) => 0;
		public virtual NSObject GetObjectValue(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		public virtual void SetObjectValue(NSTableView tableView, NSObject theObject, NSTableColumn tableColumn, nint row) { }
		public virtual bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard) => false;
		public virtual NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => NSDragOperation.None;
		public virtual bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => false;
		public virtual NSDragOperation ValidateDrop(NSTableView tableView, INSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => NSDragOperation.None;
		public virtual bool AcceptDrop(NSTableView tableView, INSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation) => false;
	}

	public class NSOutlineViewDelegate : NSObject, INSOutlineViewDelegate
	{
		public NSOutlineViewDelegate() { }
		public NSOutlineViewDelegate(IntPtr handle) : base(handle) { }
		public NSOutlineViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSOutlineViewDelegate(NSObjectFlag t) : base(t) { }
		public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		public virtual NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item) => null;
		public virtual nfloat GetRowHeight(NSOutlineView outlineView, NSObject item) => outlineView.RowHeight;
		public virtual bool ShouldSelectItem(NSOutlineView outlineView, NSObject item) => true;
		public virtual bool ShouldExpandItem(NSOutlineView outlineView, NSObject item) => true;
		public virtual bool ShouldShowOutlineCell(NSOutlineView outlineView, NSObject item) => true;
		public virtual void SelectionDidChange(NSNotification notification) { }
		public virtual void SelectionIsChanging(NSNotification notification) { }
		public virtual void ItemWillExpand(NSNotification notification) { }
		public virtual void ItemDidExpand(NSNotification notification) { }
		public virtual void ItemWillCollapse(NSNotification notification) { }
		public virtual void ItemDidCollapse(NSNotification notification) { }
		public virtual void ColumnDidMove(NSNotification notification) { }
		public virtual void ColumnDidResize(NSNotification notification) { }
		public virtual void DidAddRowView(NSOutlineView outlineView, NSTableRowView rowView, nint row) { }
	}

	public class NSOutlineViewDataSource : NSObject, INSOutlineViewDataSource
	{
		public NSOutlineViewDataSource() { }
		public NSOutlineViewDataSource(IntPtr handle) : base(handle) { }
		public NSOutlineViewDataSource(NativeHandle handle) : base(handle) { }
		protected NSOutlineViewDataSource(NSObjectFlag t) : base(t) { }
		public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;
		public virtual NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		public virtual void SetObjectValue(NSOutlineView outlineView, NSObject theObject, NSTableColumn tableColumn, NSObject item) { }
		public virtual bool OutlineViewwriteItemstoPasteboard(NSOutlineView outlineView, NSArray items, NSPasteboard pboard) => false;
		public virtual NSDragOperation ValidateDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index) => NSDragOperation.None;
		public virtual bool AcceptDrop(NSOutlineView outlineView, NSDraggingInfo info, NSObject item, nint index) => false;
	}

	public class NSMenuDelegate : NSObject, INSMenuDelegate
	{
		public NSMenuDelegate() { }
		public NSMenuDelegate(IntPtr handle) : base(handle) { }
		public NSMenuDelegate(NativeHandle handle) : base(handle) { }
		protected NSMenuDelegate(NSObjectFlag t) : base(t) { }
		public virtual void MenuWillOpen(NSMenu menu) { }
		public virtual void MenuDidClose(NSMenu menu) { }
		public virtual void MenuWillHighlightItem(NSMenu menu, NSMenuItem item) { }
		public virtual void NeedsUpdate(NSMenu menu) { }
		public virtual bool UpdateItem(NSMenu menu, NSMenuItem item, nint atIndex, bool shouldCancel) => true;
	}

	public class NSSplitViewDelegate : NSObject, INSSplitViewDelegate
	{
		public NSSplitViewDelegate() { }
		public NSSplitViewDelegate(IntPtr handle) : base(handle) { }
		public NSSplitViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSSplitViewDelegate(NSObjectFlag t) : base(t) { }
		public virtual bool CanCollapse(NSSplitView splitView, NSView subview) => false;
		public virtual bool ShouldCollapseForDoubleClick(NSSplitView splitView, NSView subview, nint doubleClickAtDividerIndex) => false;
		public virtual bool ShouldAdjustSize(NSSplitView splitView, NSView view) => true;
		public virtual bool ShouldHideDivider(NSSplitView splitView, nint dividerIndex) => false;
		public virtual nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex) => proposedPosition;
		public virtual nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex) => proposedMaximumPosition;
		public virtual nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex) => proposedMinimumPosition;
		public virtual CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex) => proposedEffectiveRect;
		public virtual void Resize(NSSplitView splitView, CGSize oldSize) => splitView.AdjustSubviews();
		public virtual void DidResizeSubviews(NSNotification notification) { }
	}

	public class NSWindowDelegate : NSObject, INSWindowDelegate
	{
		public NSWindowDelegate() { }
		public NSWindowDelegate(IntPtr handle) : base(handle) { }
		public NSWindowDelegate(NativeHandle handle) : base(handle) { }
		protected NSWindowDelegate(NSObjectFlag t) : base(t) { }
		public virtual bool WindowShouldClose(NSObject sender) => true;
		public virtual void WillClose(NSNotification notification) { }
		public virtual void DidBecomeKey(NSNotification notification) { }
		public virtual void DidResignKey(NSNotification notification) { }
		public virtual void DidBecomeMain(NSNotification notification) { }
		public virtual void DidResize(NSNotification notification) { }
		public virtual void DidUpdate(NSNotification notification) { }
		public virtual void DidMiniaturize(NSNotification notification) { }
		public virtual void WillMiniaturize(NSNotification notification) { }
		public virtual void WillEnterFullScreen(NSNotification notification) { }
		public virtual void DidEnterFullScreen(NSNotification notification) { }
		public virtual void WillExitFullScreen(NSNotification notification) { }
		public virtual void DidExitFullScreen(NSNotification notification) { }
		public virtual CGSize WillResize(NSWindow sender, CGSize toFrameSize) => toFrameSize;
		public virtual CGRect WillPositionSheet(NSWindow window, NSWindow sheet, CGRect usingRect) => usingRect;
		public virtual CGSize WillUseFullScreenContentSize(NSWindow window, CGSize proposedSize) => proposedSize;
		public virtual NSApplicationPresentationOptions WillUseFullScreenPresentationOptions(NSWindow window, NSApplicationPresentationOptions proposedOptions) => proposedOptions;
	}

	public class NSControlTextEditingDelegate : NSObject, INSControlTextEditingDelegate
	{
		public NSControlTextEditingDelegate() { }
		public NSControlTextEditingDelegate(IntPtr handle) : base(handle) { }
		public NSControlTextEditingDelegate(NativeHandle handle) : base(handle) { }
		protected NSControlTextEditingDelegate(NSObjectFlag t) : base(t) { }
		public virtual void Changed(NSNotification notification) { }
		public virtual void EditingEnded(NSNotification notification) { }
		public virtual bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector) => false;
	}

	public class NSTextFieldDelegate : NSControlTextEditingDelegate, INSTextFieldDelegate
	{
		public NSTextFieldDelegate() { }
		public NSTextFieldDelegate(IntPtr handle) : base(handle) { }
		public NSTextFieldDelegate(NativeHandle handle) : base(handle) { }
		protected NSTextFieldDelegate(NSObjectFlag t) : base(t) { }
	}

	public class NSSearchFieldDelegate : NSTextFieldDelegate, INSSearchFieldDelegate
	{
		public NSSearchFieldDelegate() { }
		public NSSearchFieldDelegate(IntPtr handle) : base(handle) { }
		public NSSearchFieldDelegate(NativeHandle handle) : base(handle) { }
		protected NSSearchFieldDelegate(NSObjectFlag t) : base(t) { }
	}

	public class NSComboBoxDelegate : NSTextFieldDelegate, INSComboBoxDelegate
	{
		public virtual void SelectionChanged(NSNotification notification) { }
		public virtual void WillPopUp(NSNotification notification) { }
	}

	public class NSTextViewDelegate : NSObject, INSTextViewDelegate
	{
		public NSTextViewDelegate() { }
		public NSTextViewDelegate(IntPtr handle) : base(handle) { }
		public NSTextViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSTextViewDelegate(NSObjectFlag t) : base(t) { }
		public virtual bool ShouldChangeTextInRange(NSTextView textView, NSRange affectedCharRange, string replacementString) => true;
		public virtual bool ShouldChangeTextInRanges(NSTextView textView, NSValue[] affectedRanges, string[] replacementStrings) => true;
		public virtual void TextDidChange(NSNotification notification) { }
		public virtual bool DoCommandBySelector(NSTextView textView, Selector commandSelector) => false;
		public virtual bool LinkClicked(NSTextView textView, NSObject link, nuint charIndex) => false;
	}

	public class NSPopoverDelegate : NSObject, INSPopoverDelegate
	{
		public NSPopoverDelegate() { }
		public NSPopoverDelegate(IntPtr handle) : base(handle) { }
		public NSPopoverDelegate(NativeHandle handle) : base(handle) { }
		protected NSPopoverDelegate(NSObjectFlag t) : base(t) { }
		public virtual void DidShow(NSNotification notification) { }
		public virtual void WillClose(NSNotification notification) { }
		public virtual void DidClose(NSNotification notification) { }
		public virtual bool ShouldClose(NSPopover popover) => true;
	}

	public class NSToolbarDelegate : NSObject, INSToolbarDelegate
	{
		public NSToolbarDelegate() { }
		public NSToolbarDelegate(IntPtr handle) : base(handle) { }
		public NSToolbarDelegate(NativeHandle handle) : base(handle) { }
		protected NSToolbarDelegate(NSObjectFlag t) : base(t) { }
		public virtual NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted) => null;
		public virtual string[] AllowedItemIdentifiers(NSToolbar toolbar) => Array.Empty<string>();
		public virtual string[] DefaultItemIdentifiers(NSToolbar toolbar) => Array.Empty<string>();
		public virtual string[] SelectableItemIdentifiers(NSToolbar toolbar) => Array.Empty<string>();
		public virtual void WillAddItem(NSNotification notification) { }
		public virtual void DidRemoveItem(NSNotification notification) { }
	}

	public class NSTabViewDelegate : NSObject, INSTabViewDelegate
	{
		public NSTabViewDelegate() { }
		public NSTabViewDelegate(IntPtr handle) : base(handle) { }
		public NSTabViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSTabViewDelegate(NSObjectFlag t) : base(t) { }
		public virtual void WillSelect(NSTabView tabView, NSTabViewItem item) { }
		public virtual void DidSelect(NSTabView tabView, NSTabViewItem item) { }
	}

	public class NSCollectionViewDataSource : NSObject, INSCollectionViewDataSource
	{
		public NSCollectionViewDataSource() { }
		public NSCollectionViewDataSource(IntPtr handle) : base(handle) { }
		public NSCollectionViewDataSource(NativeHandle handle) : base(handle) { }
		protected NSCollectionViewDataSource(NSObjectFlag t) : base(t) { }
		public virtual nint GetNumberOfSections(NSCollectionView collectionView) => 1;
		public virtual nint GetNumberofItems(NSCollectionView collectionView, nint section) => 0;
		public virtual NSCollectionViewItem GetItem(NSCollectionView collectionView, NSIndexPath indexPath) => null;
		public virtual NSView GetView(NSCollectionView collectionView, NSString kind, NSIndexPath indexPath) => null;
	}

	public class NSCollectionViewDelegate : NSObject, INSCollectionViewDelegate
	{
		public NSCollectionViewDelegate() { }
		public NSCollectionViewDelegate(IntPtr handle) : base(handle) { }
		public NSCollectionViewDelegate(NativeHandle handle) : base(handle) { }
		protected NSCollectionViewDelegate(NSObjectFlag t) : base(t) { }
	}

	public class NSCollectionViewDelegateFlowLayout : NSCollectionViewDelegate, INSCollectionViewDelegateFlowLayout
	{
		public NSCollectionViewDelegateFlowLayout() { }
		public NSCollectionViewDelegateFlowLayout(IntPtr handle) : base(handle) { }
		public NSCollectionViewDelegateFlowLayout(NativeHandle handle) : base(handle) { }
		protected NSCollectionViewDelegateFlowLayout(NSObjectFlag t) : base(t) { }
		public virtual CGSize SizeForItem(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, NSIndexPath indexPath) => CGSize.Empty;
		public virtual NSEdgeInsets InsetForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) => default;
		public virtual nfloat MinimumLineSpacing(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) => 0;
		public virtual nfloat MinimumInteritemSpacingForSection(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) => 0;
		public virtual CGSize ReferenceSizeForHeader(NSCollectionView collectionView, NSCollectionViewLayout collectionViewLayout, nint section) => CGSize.Empty;
	}

	public class NSSharingServicePickerDelegate : NSObject, INSSharingServicePickerDelegate
	{
		public NSSharingServicePickerDelegate() { }
		public NSSharingServicePickerDelegate(IntPtr handle) : base(handle) { }
		public NSSharingServicePickerDelegate(NativeHandle handle) : base(handle) { }
		protected NSSharingServicePickerDelegate(NSObjectFlag t) : base(t) { }
		public virtual NSSharingService[] SharingServicesForItems(NSSharingServicePicker sharingServicePicker, NSObject[] items, NSSharingService[] proposedServices) => proposedServices;
	}

	public class NSOpenSavePanelDelegate : NSObject, INSOpenSavePanelDelegate
	{
		public NSOpenSavePanelDelegate() { }
		public NSOpenSavePanelDelegate(IntPtr handle) : base(handle) { }
		public NSOpenSavePanelDelegate(NativeHandle handle) : base(handle) { }
		protected NSOpenSavePanelDelegate(NSObjectFlag t) : base(t) { }
		public virtual string UserEnteredFilename(NSSavePanel panel, string filename, bool confirmed) => filename;
		public virtual void SelectionDidChange(NSSavePanel panel) { }
	}
}
