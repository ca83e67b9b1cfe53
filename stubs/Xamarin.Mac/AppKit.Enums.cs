// Stand-in for macOS's AppKit framework: the enumerations the macOS code names.
namespace AppKit
{
	public enum NSAlertStyle : long { Informational = 1, Warning = 2, Critical = 3 }
	[Flags] public enum NSApplicationActivationOptions : ulong { ActivateAllWindows = 1, ActivateIgnoringOtherApps = 2 }
	public enum NSApplicationActivationPolicy : long { Accessory = 1, Regular = 0 }
	[Flags] public enum NSApplicationPresentationOptions : ulong { AutoHideMenuBar = 1, HideDock = 2, FullScreen = 4, AutoHideDock = 8 }
	public enum NSBackingStore : ulong { Buffered = 1 }
	public enum NSBezelStyle : ulong { Rounded = 1, SmallSquare = 2, RoundRect = 3, RegularSquare = 4, TexturedRounded = 5, HelpButton = 6, Circular = 7, RecessedHelpButton = 8 }
	public enum NSBitmapImageFileType : ulong { Jpeg = 1, Bmp = 2 }
	public enum NSBorderType : ulong { NoBorder = 0, None = NoBorder, LineBorder = 1, BezelBorder = 2, GrooveBorder = 3 }
	public enum NSBoxType : ulong { NSBoxPrimary = 0, NSBoxSeparator = 2, NSBoxCustom = 4, Custom = NSBoxCustom }
	public enum NSButtonType : ulong { MomentaryPushIn = 1, Switch = 2, MomentaryChange = 3, Toggle = 4, OnOff = 5, MomentaryLight = 6, PushOnPushOff = 7 }
	public enum NSCellImagePosition : ulong { ImageLeft = 1, ImageOnly = 2, ImageRight = 3, ImageAbove = 4, ImageOverlaps = 5, ImageBelow = 6 }
	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
	public enum NSCollectionElementKind : long { SectionHeader = 1 }
	public enum NSCompositingOperation : ulong { SourceOver = 1, SourceIn = 2, SourceAtop = 3 }
	public enum NSControlSize : ulong { Small = 1, Regular = 0 }
	public enum NSControlTint : ulong { DefaultControlTint = 1 }
	[Flags] public enum NSDatePickerElementFlags : ulong { YearMonthDateDay = 1, HourMinute = 2, HourMinuteSecond = 4, YearMonthDay = 8, YearMonthDate = 16 }
	[Flags] public enum NSDragOperation : ulong { None = 0, Move = 1, Copy = 2 }
	[Flags] public enum NSEventMask : ulong { AnyEvent = 1, LeftMouseDown = 2, RightMouseDown = 4 }
	[Flags] public enum NSEventModifierMask : ulong { AlphaShiftKeyMask = 1 << 16, ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20, NumericPadKeyMask = 1 << 21, HelpKeyMask = 1 << 22, FunctionKeyMask = 1 << 23, DeviceIndependentModifierFlagsMask = 0xffff0000, NSEventModifierFlagShift = ShiftKeyMask, NSEventModifierFlagControl = ControlKeyMask, NSEventModifierFlagOption = AlternateKeyMask, NSEventModifierFlagCommand = CommandKeyMask }
	public enum NSEventType : ulong { RightMouseUp = 1, RightMouseDown = 2, KeyDown = 3, LeftMouseDown = 4, OtherMouseDown = 5, KeyUp = 6, FlagsChanged = 7 }
	public enum NSFindPanelAction : ulong { ShowFindPanel = 1 }
	public enum NSFocusRingType : ulong { None = 0, Default = 1 }
	[Flags] public enum NSFontSymbolicTraits : uint { ItalicTrait = 1, BoldTrait = 2, MonoSpaceTrait = 1024 }
	[Flags] public enum NSFontTraitMask : ulong { Bold = 1 }
	public enum NSFunctionKey : ulong { UpArrow = 0xF700, DownArrow = 0xF701, LeftArrow = 0xF702, RightArrow = 0xF703, F1 = 0xF704, F2 = 0xF705, F3 = 0xF706, F4 = 0xF707, F5 = 0xF708, F6 = 0xF709, F7 = 0xF70A, F8 = 0xF70B, F9 = 0xF70C, F10 = 0xF70D, F11 = 0xF70E, F12 = 0xF70F, Delete = 0xF728, Home = 0xF729, End = 0xF72B, PageUp = 0xF72C, PageDown = 0xF72D }
	public enum NSImageAlignment : ulong { Center = 1 }
	public enum NSImageFrameStyle : ulong { None = 0 }
	public enum NSImageName : long { ActionTemplate = 1, AddTemplate = 2, RemoveTemplate = 3, RefreshTemplate = 4, Folder = 5, StatusAvailable = 6, StopProgressFreestandingTemplate = 7, Network = 8, StatusNone = 9, StatusUnavailable = 10, StopProgressTemplate = 11, FolderSmart = 12, InvalidDataFreestandingTemplate = 13, RefreshFreestandingTemplate = 14, Refresh = 15, Go = 16, BookmarksTemplate = 17, QuickLookTemplate = 18, TouchBarTagIcon = 19, StatusPartiallyAvailable = 20, GoUpTemplate = 21, GoDownTemplate = 22, Path = 23, GoRightTemplate = 24, Everyone = 25, LeftFacingTriangleTemplate = 26, RightFacingTriangleTemplate = 27, ListViewTemplate = 28 }
	public enum NSImageScale : ulong { ProportionallyUpOrDown = 1, ProportionallyDown = 2, AxesIndependently = 3 }
	public enum NSLayoutAttribute : long { NoAttribute = 0, Top = 1, Left = 11, Right = 2, Bottom = 3, Height = 4, Width = 5, Leading = 6, Trailing = 7, CenterY = 8, CenterX = 9 }
	[Flags] public enum NSLayoutFormatOptions : ulong { None = 0 }
	public enum NSLayoutRelation : long { Equal = 0, GreaterThanOrEqual = 1, LessThanOrEqual = 2 }
	public enum NSLineBreakMode : ulong { TruncatingTail = 1, TruncatingMiddle = 2, ByWordWrapping = 3, CharWrapping = 4, Clipping = 5 }
	public enum NSPopUpArrowPosition : ulong { ArrowAtBottom = 1 }
	public enum NSPopoverBehavior : long { Semitransient = 1, Transient = 2 }
	public enum NSProgressIndicatorStyle : ulong { Spinning = 1 }
	public enum NSRectEdge : ulong { MaxYEdge = 1, MinYEdge = 2 }
	public enum NSScrollerPart : ulong { Knob = 1, DecrementPage = 2, IncrementPage = 3 }
	public enum NSScrollerStyle : long { Legacy = 1 }
	public enum NSSegmentStyle : long { TexturedRounded = 1, Automatic = 0 }
	public enum NSSegmentSwitchTracking : ulong { Momentary = 1, SelectOne = 2, SelectAny = 3 }
	public enum NSSplitViewDividerStyle : long { Thin = 1 }
	public enum NSStatusItemLength : long { Variable = -1, Square = -2 }
	public enum NSTabState : ulong { Selected = 0, Background = 1, Pressed = 2 }
	public enum NSTabViewBorderType : ulong { None = 0 }
	public enum NSTabViewType : ulong { NSNoTabsNoBorder = 1, NSTopTabsBezelBorder = 2 }
	[Flags] public enum NSTableColumnResizing : ulong { UserResizingMask = 1 }
	public enum NSTableViewDraggingDestinationFeedbackStyle : long { None = 0 }
	public enum NSTableViewDropOperation : ulong { Above = 1 }
	public enum NSTableViewRowSizeStyle : long { Default = 0 }
	public enum NSTableViewSelectionHighlightStyle : long { None = 0, Regular = 1 }
	public enum NSTextAlignment : ulong { Left = 0, Center = 1, Right = 2, Justified = 3 }
	public enum NSTextFieldBezelStyle : ulong { Rounded = 1, Square = 2 }
	public enum NSTitlePosition : ulong { NoTitle = 0, NSNoTitle = NoTitle, AboveTop = 1, AtTop = 2 }
	public enum NSToolbarDisplayMode : ulong { Icon = 1, IconOnly = 2 }
	public enum NSToolbarItemVisibilityPriority : long { High = 1 }
	[Flags] public enum NSTrackingAreaOptions : ulong { MouseEnteredAndExited = 1, MouseMoved = 2, InVisibleRect = 4, ActiveInActiveApp = 8, ActiveAlways = 16, CursorUpdate = 32, ActiveWhenFirstResponder = 64, EnabledDuringMouseDrag = 128, ActiveInKeyWindow = 256 }
	[Flags] public enum NSViewResizingMask : ulong { WidthSizable = 1, HeightSizable = 2, MaxYMargin = 4, MinYMargin = 8, MaxXMargin = 16, MinXMargin = 32, NotSizable = 0 }
	public enum NSWindowButton : ulong { FullScreenButton = 1, MiniaturizeButton = 2, CloseButton = 3, ZoomButton = 4 }
	[Flags] public enum NSWindowCollectionBehavior : ulong { FullScreenPrimary = 1, FullScreenNone = 2 }
	public enum NSWindowLevel : long { ModalPanel = 1, Status = 2, Floating = 3, Normal = 0 }
	public enum NSWindowOrderingMode : long { Above = 1, Out = 2 }
	[Flags] public enum NSWindowStyle : ulong { FullScreenWindow = 1, Titled = 2, Closable = 4, Resizable = 8, Miniaturizable = 16, Borderless = 32, FullSizeContentView = 64, NonactivatingPanel = 128, TexturedBackground = 256 }
	public enum NSWindowTitleVisibility : long { Hidden = 1 }
	public enum NSPasteboardType : long { String = 1, Rtf = 2 }
	public enum NSPanelButtonType : long { Cancel = 0, Ok = 1 }
	public enum NSDatePickerStyle : ulong { TextFieldAndStepper, ClockAndCalendar, TextField }
}
