using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar;

// @interface MMTabBarViewDelegate : NSObject
[BaseType(typeof(NSObject), Name = "MMTabBarViewDelegate")]
[Model]
interface MMTabBarViewDelegate
{
	// @optional -(NSArray *)allowedDraggedTypesForTabView:(NSTabView *)aTabView;
	[Export("allowedDraggedTypesForTabView:")]
	NSArray AllowedDraggedTypesForTabView(NSTabView aTabView);

	// @optional -(void)addNewTabToTabView:(NSTabView *)aTabView;
	[Export("addNewTabToTabView:")]
	void AddNewTabToTabView(NSTabView aTabView);

	// @optional -(void)tabView:(NSTabView *)aTabView closeWindowForLastTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:closeWindowForLastTabViewItem:")]
	void CloseWindowForLastTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(void)tabView:(NSTabView *)aTabView didCloseTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:didCloseTabViewItem:")]
	void DidCloseTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(void)tabView:(NSTabView *)aTabView didDetachTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:didDetachTabViewItem:")]
	void DidDetachTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(void)tabView:(NSTabView *)aTabView didDropTabViewItem:(NSTabViewItem *)tabViewItem inTabBarView:(MMTabBarView *)tabBarView;
	[Export("tabView:didDropTabViewItem:inTabBarView:")]
	void DidDropTabViewIteminTabBarView(NSTabView aTabView, NSTabViewItem tabViewItem, MMTabBarView tabBarView);

	// @optional -(BOOL)tabView:(NSTabView *)aTabView disableTabCloseForTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:disableTabCloseForTabViewItem:")]
	bool DisableTabCloseForTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(void)tabView:(NSTabView *)aTabView draggingEndedForTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:draggingEndedForTabViewItem:")]
	void DraggingEnded(NSTabView aTabView, NSTabViewItem tabViewItem);

	// -(NSString *)accessibilityStringForTabView:(NSTabView *)aTabView objectCount:(NSInteger)objectCount;
	[Export("accessibilityStringForTabView:objectCount:")]
	string AccessibilityStringForTabViewObjectCount(NSTabView aTabView, nint objectCount);

	// @optional -(NSImage *)tabView:(NSTabView *)aTabView imageForTabViewItem:(NSTabViewItem *)tabViewItem offset:(NSSize *)offset styleMask:(NSUInteger *)styleMask;
	[Export("tabView:imageForTabViewItem:offset:styleMask:")]
	NSImage ImageForTabViewItemOffsetStyleMask(NSTabView aTabView, NSTabViewItem tabViewItem, ref CGSize offset, ref nuint styleMask);

	// @optional -(void)tabView:(NSTabView *)aTabView tabViewItem:(NSTabViewItem *)tabViewItem isInOverflowMenu:(BOOL)inOverflowMenu;
	[Export("tabView:tabViewItem:isInOverflowMenu:")]
	void ItemIsInOverflowMenu(NSTabView aTabView, NSTabViewItem tabViewItem, bool inOverflowMenu);

	// @optional -(NSMenu *)tabView:(NSTabView *)aTabView menuForTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:menuForTabViewItem:")]
	NSMenu MenuForTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(MMTabBarView *)tabView:(NSTabView *)aTabView newTabBarViewForDraggedTabViewItem:(NSTabViewItem *)tabViewItem atPoint:(CGPoint)point;
	[Export("tabView:newTabBarViewForDraggedTabViewItem:atPoint:")]
	MMTabBarView NewTabBarViewForDraggedTabViewItemAtPoint(NSTabView aTabView, NSTabViewItem tabViewItem, CGPoint point);

	// @optional -(BOOL)tabView:(NSTabView *)aTabView shouldAllowTabViewItem:(NSTabViewItem *)tabViewItem toLeaveTabBarView:(MMTabBarView *)tabBarView;
	[Export("tabView:shouldAllowTabViewItem:toLeaveTabBarView:")]
	bool ShouldAllowTabViewItemtoLeaveTabBarView(NSTabView aTabView, NSTabViewItem tabViewItem, MMTabBarView tabBarView);

	// @optional -(BOOL)tabView:(NSTabView *)aTabView shouldCloseTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:shouldCloseTabViewItem:")]
	bool ShouldCloseTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(BOOL)tabView:(NSTabView *)aTabView shouldDragTabViewItem:(NSTabViewItem *)tabViewItem inTabBarView:(MMTabBarView *)tabBarView;
	[Export("tabView:shouldDragTabViewItem:inTabBarView:")]
	bool ShouldDragTabViewIteminTabBarView(NSTabView aTabView, NSTabViewItem tabViewItem, MMTabBarView tabBarView);

	// @optional -(void)tabView:(NSTabView *)aTabView tabBarViewDidHide:(MMTabBarView *)tabBarView;
	[Export("tabView:tabBarViewDidHide:")]
	void TabBarDidHide(NSTabView aTabView, MMTabBarView tabBarView);

	// @optional -(void)tabView:(NSTabView *)aTabView tabBarViewDidUnhide:(MMTabBarView *)tabBarView;
	[Export("tabView:tabBarViewDidUnhide:")]
	void TabBarViewDidShow(NSTabView aTabView, MMTabBarView tabBarView);

	// @optional -(void)tabView:(NSTabView *)aTabView tabBarViewWillHide:(MMTabBarView *)tabBarView;
	[Export("tabView:tabBarViewWillHide:")]
	void TabBarWillHide(NSTabView aTabView, MMTabBarView tabBarView);

	// @optional -(void)tabView:(NSTabView *)aTabView tabBarViewWillUnhide:(MMTabBarView *)tabBarView;
	[Export("tabView:tabBarViewWillUnhide:")]
	void TabBarWillUnhide(NSTabView aTabView, MMTabBarView tabBarView);

	// @optional -(NSString *)tabView:(NSTabView *)aTabView toolTipForTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:toolTipForTabViewItem:")]
	string ToolTipForTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);

	// @optional -(BOOL)tabView:(NSTabView *)aTabView validateOverflowMenuItem:(NSMenuItem *)menuItem forTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:validateOverflowMenuItem:forTabViewItem:")]
	bool ValidateOverflowMenuItem(NSTabView aTabView, NSMenuItem menuItem, NSTabViewItem tabViewItem);

	// @optional -(NSDragOperation)tabView:(NSTabView *)aTabView validateSlideOfProposedItem:(NSTabViewItem *)tabViewItem proposedIndex:(NSUInteger)proposedIndex inTabBarView:(MMTabBarView *)tabBarView;
	[Export("tabView:validateSlideOfProposedItem:proposedIndex:inTabBarView:")]
	NSDragOperation ValidateSlideOfProposedItemProposedIndexInTabBarView(NSTabView aTabView, NSTabViewItem tabViewItem, nuint proposedIndex, MMTabBarView tabBarView);

	// @optional -(void)tabView:(NSTabView *)aTabView willCloseTabViewItem:(NSTabViewItem *)tabViewItem;
	[Export("tabView:willCloseTabViewItem:")]
	void WillCloseTabViewItem(NSTabView aTabView, NSTabViewItem tabViewItem);
}

/// <summary>
/// Plain C# enum declared beside the binding interfaces; no member shown here takes or returns it.
/// Its members carry no explicit values, so they are numbered by position from zero, and that
/// numbering is what any code converting to or from an integer will see. The underlying type is the
/// C# default, int.
/// </summary>
public enum MMTabBarTearOffStyle
{
	/// <summary>
	/// Implicitly 0, as the first member. It is also the value of default(MMTabBarTearOffStyle) and
	/// of an uninitialised field of this type. Reordering, inserting a member above it, or giving
	/// it an explicit value changes that number, and stored or marshalled values would then map to
	/// a different style.
	/// </summary>
	MMTabBarTearOffAlphaWindow,
	/// <summary>
	/// Implicitly 1, one more than the member before it. Keep the existing order and add new
	/// members after this one, unless every member is first given an explicit value, so that values
	/// already in use keep their meaning.
	/// </summary>
	MMTabBarTearOffMiniwindow,
}

// @interface MMTabDragAssistant : NSObject
[BaseType(typeof(NSObject), Name = "MMTabDragAssistant")]
interface MMTabDragAssistant
{
	// @property (readonly, nonatomic) MMTabBarView * sourceTabBar;
	[Export("sourceTabBar")]
	MMTabBarView SourceTabBar { get; }

	// @property (nonatomic) BOOL isDragging;
	[Export("isDragging")]
	bool IsDragging { get; set; }

	// @property (readonly, nonatomic) MMTabBarView * destinationTabBar;
	[Export("destinationTabBar")]
	MMTabBarView DestinationTabBar { get; }

	// +(id)sharedDragAssistant;
	[Static]
	[Export("sharedDragAssistant")]
	MMTabDragAssistant SharedDragAssistant { get; }

	// -(void)finishDragOfPasteboardItem:(MMTabPasteboardItem *)pasteboardItem;
	[Export("finishDragOfPasteboardItem:")]
	void FinishDragOfPasteboardItem(MMTabPasteboardItem pasteboardItem);
}

// @interface MMTabPasteboardItem : NSPasteboardItem
[BaseType(typeof(NSPasteboardItem), Name = "MMTabPasteboardItem")]
interface MMTabPasteboardItem
{
	// @property (nonatomic) NSInteger sourceIndex;
	[Export("sourceIndex")]
	nint SourceIndex { get; set; }
}
